using UnityEngine;

// Tweening: the value between from and to at time (0..duration) along an easing curve.
// Time outside 0..duration is held at the ends, so a timer that runs past the end gives to.
public static class Easing
{
	// How far IN_BACK_SMALL pulls back before it moves (Penner's usual back is 1.70158)
	private const float BACK_SMALL_OVERSHOOT = 0.8f;

	public static float Apply(float from, float to, float time, float duration, EasingType type)
	{
		float k = Curve(Progress(time, duration), type);
		return from + (to - from) * k;
	}

	public static Vector3 Apply(Vector3 from, Vector3 to, float time, float duration, EasingType type)
	{
		float k = Curve(Progress(time, duration), type);
		return new Vector3(from.x + (to.x - from.x) * k, from.y + (to.y - from.y) * k, from.z + (to.z - from.z) * k);
	}

	public static Color Apply(Color from, Color to, float time, float duration, EasingType type)
	{
		float k = Curve(Progress(time, duration), type);
		return new Color(from.r + (to.r - from.r) * k, from.g + (to.g - from.g) * k, from.b + (to.b - from.b) * k, from.a + (to.a - from.a) * k);
	}

	// time as a fraction of duration, 0..1
	private static float Progress(float time, float duration)
	{
		if (duration <= 0.0f)
		{
			return 1.0f;
		}
		float t = time / duration;
		if (t < 0.0f)
		{
			return 0.0f;
		}
		if (t > 1.0f)
		{
			return 1.0f;
		}
		return t;
	}

	// The eased fraction for t in 0..1: 0 at t = 0, 1 at t = 1
	private static float Curve(float t, EasingType type)
	{
		// exact ends, whatever rounding the curve does in between
		if (t <= 0.0f)
		{
			return 0.0f;
		}
		if (t >= 1.0f)
		{
			return 1.0f;
		}
		switch (type)
		{
			case EasingType.IN_QUADRATIC:
				return t * t;
			case EasingType.OUT_QUADRATIC:
				return t * (2.0f - t);
			case EasingType.IN_OUT_QUADRATIC:
				if (t < 0.5f)
				{
					return 2.0f * t * t;
				}
				return -1.0f + (4.0f - 2.0f * t) * t;
			case EasingType.IN_CUBIC:
				return t * t * t;
			case EasingType.OUT_CUBIC:
				{
					float u = t - 1.0f;
					return u * u * u + 1.0f;
				}
			case EasingType.IN_OUT_CUBIC:
				if (t < 0.5f)
				{
					return 4.0f * t * t * t;
				}
				else
				{
					float u = 2.0f * t - 2.0f;
					return 0.5f * u * u * u + 1.0f;
				}
			case EasingType.IN_OUT_SINE:
				return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1.0f);
			case EasingType.IN_BACK_SMALL:
				return t * t * ((BACK_SMALL_OVERSHOOT + 1.0f) * t - BACK_SMALL_OVERSHOOT);
			case EasingType.LINEAR:
			default:
				return t;
		}
	}
}
