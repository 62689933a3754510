// What dealt a hit to an enemy (EnemyEntity.TakeDamage): decides what airborne and invincible enemies
// shrug off, how an enemy dies, and whether a kill counts for the player
public enum DamageType
{
	ARROW,
	ARROW_CRITICAL,
	LIGHTNING,
	ELEMENTAL_FIRE,
	ELEMENTAL_ICE,
	ELEMENTAL_GROUND,
	REACH_WALL,
	SUPER
}
