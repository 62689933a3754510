// What the player's swipe releases: the elemental ground powers.
// PlayerData.m_selectedElemental keeps it as an int;
// BALLISTA is the value before any elemental is chosen.
public enum GROUND_POWER_TYPE
{
	BALLISTA,
	WATER,
	FIRE,
	EARTH,
	WIND
};
