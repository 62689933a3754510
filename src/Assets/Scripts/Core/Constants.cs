// Fixed values shared across the game
public static class Constants
{
	// The game's version, written into new profiles, play-session reports and screenshot names
	private const string VERSION = "1.0.0";

	// Param of MenuManager.SetScreen/Back meaning "opened from the in-battle pause screen"
	// (the same "pause" ScreenPause and ScreenGame use)
	public static string gamePauseState = "pause";

	// Raycast mask of the battlefield input colliders: physics layer 8, "ClickableArea"
	public static int physicsLayerClickableArea = 1 << 8;

	// Tag of the battlefield collider that taps, swipes and long presses aim at
	public static string tagClickableField = "ClickableField";

	// Blasts on the ground hit an ellipse, not a circle: its depth (z) radius is the blast radius
	// times this, since the camera looks at the field at a slant and depth appears shortened
	public static float zDepthCompensation = 1.5f;

	public static string VersionString()
	{
		return VERSION;
	}
}
