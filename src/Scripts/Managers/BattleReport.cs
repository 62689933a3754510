// One row of the play-session report (UserReport): the result of a battle and the player's upgrades at its end.
public class BattleReport
{
	public bool won;
	public int battleIndex;
	public int goldEarned;
	public int crystalsEarned;
	public int xp;
	public int xpForNextLevel;
	public int playerLevel;
	public int wallLevel;
	public int arrowSpeedLevel;
	public int arrowBlastRadiusLevel;
	public int criticalHitLevel;
	public int rateOfFireLevel;
	public int pickUpHealthLevel;
	public int pickUpShieldLevel;
	public int pickUpGoldLevel;
	public int luckLevel;
	public int pickUpManaLevel;
	public int manaSizeLevel;
	public int manaRechargeLevel;
	public int iceEffectDurationLevel;
	public int iceFreezeChanceLevel;
	public int fireLingerDurationLevel;
	public int fireEffectDurationLevel;
	public int earthLingerDurationLevel;
	public int earthNumberOfBouldersLevel;
}
