// The easing curves of Easing.Apply (Robert Penner's equations)
public enum EasingType
{
	LINEAR,
	IN_QUADRATIC,
	OUT_QUADRATIC,
	IN_OUT_QUADRATIC,
	IN_CUBIC,
	OUT_CUBIC,
	IN_OUT_CUBIC,
	IN_OUT_SINE,
	IN_BACK_SMALL
}
