// The upgradable parts of the player's ballista: the arc (rate of fire), the body (critical hits),
// the arrow (blast radius) and the string (arrow speed)
public enum PLAYER_BALLISTA_PARTS
{
	ARC,
	BODY,
	ARROW,
	STRING
}
