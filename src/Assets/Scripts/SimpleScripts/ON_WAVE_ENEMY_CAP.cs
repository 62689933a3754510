// What a wave does when the battle already holds as many enemies as allowed
// (wave/onenemycap in a wave file: "spawn", "wait", "partial" or "skip")
public enum ON_WAVE_ENEMY_CAP
{
	SPAWN,
	WAIT,
	PARTIAL,
	SKIP
}
