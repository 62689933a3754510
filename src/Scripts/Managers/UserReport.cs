/*
 * Collects one BattleReport per finished battle from the battle-over event. On SendEmail it
 * formats them as CSV rows and opens a mail link with the data as the body. Reports live only in
 * memory, in a list created in Awake, which Unity runs before OnEnable subscribes the handler.
 * They are not cleared after sending.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UserReport : MonoBehaviour 
{
	/// <summary>
	/// The subject includes the build's version string.
	/// </summary>
	private string m_subject = "Romans " + Constants.VersionString() + " play session report";
	private const string m_emailAdress = "reports@studio.example";

	private List<BattleReport> m_battleReports;

	public void Awake()
	{
		m_battleReports = new List<BattleReport>();
	}

	// Use this for initialization
	public void Start () 
	{
	}

	public void OnEnable()
	{
		EventManager.OnBattleOver += OnBattleOver;
	}

	public void OnDisable()
	{
		EventManager.OnBattleOver -= OnBattleOver;
	}
	
	// Update is called once per frame
	public void Update () 
	{
	}

	public void SendEmail()
	{
		// The header's column order must match the concatenation order below; each report becomes
		// one line ending in a newline.
		string csv = "Won/Lost,Battle Index,Gold Earned,Crystals Earned,XP,XP Req,Player Level,Wall Level,Arrow Speed Level,Arrow Blast Level,Critical Hit Level,Rate Of Fire Level,Pickup Health Level,Pickup Shield Level,Pickup Gold Level,Luck Level,Mana Size Level,Mana Recharge Level,Ice Duration Level,Ice Freeze Chance Level,Fire Linger Duration Level,Fire Effect Level,Earth Linger Duration Level,Earth Boulders Count Level\n";

		foreach(BattleReport b in m_battleReports)
		{
			csv += b.won + "," +
					b.battleIndex + "," +
					b.goldEarned + "," +
					b.crystalsEarned + "," +
					b.xp + "," +
					b.xpForNextLevel + "," +
					b.playerLevel + "," +
					b.wallLevel + "," +
					b.arrowSpeedLevel + "," +
					b.arrowBlastRadiusLevel + "," +
					b.criticalHitLevel + "," +
					b.rateOfFireLevel + "," +
					b.pickUpHealthLevel + "," +
					b.pickUpShieldLevel + "," +
					b.pickUpGoldLevel + "," +
					b.luckLevel + "," +
					b.manaSizeLevel + "," +
					b.manaRechargeLevel + "," +
					b.iceEffectDurationLevel + "," +
					b.iceFreezeChanceLevel + "," +
					b.fireLingerDurationLevel + "," +
					b.fireEffectDurationLevel + "," +
					b.earthLingerDurationLevel + "," +
					b.earthNumberOfBouldersLevel + "\n";
		}

		// EscapeURL encodes spaces as '+', which a mail client would show literally, so they are
		// turned into %20. An escaped literal plus is already %2B and is unaffected.
		string to = string.Format ("mailto:{0}?subject={1}&body={2}", m_emailAdress, WWW.EscapeURL(m_subject).Replace("+","%20"), WWW.EscapeURL(csv).Replace("+","%20"));
		Application.OpenURL(to);
	}

	private void OnBattleOver(BattleManager battle)
	{
		BattleReport b = new BattleReport();

		b.won = !battle.m_isLost;
		b.battleIndex = battle.m_currentBattle;

		// Battle bonuses apply only to wins and are looked up with m_currentBattle - 1, so battle
		// 3 reads bonus index 2.
		int goldBonus = (battle.m_isLost) ? 0 : ScoreManager.GetGoldBonusForBattle(battle.m_currentBattle - 1);
		int crystalsBonus = (battle.m_isLost) ? 0 : ScoreManager.GetCrystalsBonusForBattle(battle.m_currentBattle - 1);

		b.goldEarned = battle.m_dayGoldGain + goldBonus;
		b.crystalsEarned = crystalsBonus;

		// The reported XP is the stored total plus this battle's gain, so the level and next-level
		// threshold describe the player after the battle.
		b.xp = PlayerData.m_playerTotalXp + battle.m_battleXp;
		b.playerLevel = ExperienceManager.GetLevelForXp(b.xp);
		b.xpForNextLevel = ExperienceManager.GetXpForLevel(b.playerLevel + 1);

		// Adds the per-level bonuses for each level gained this battle: going from level 4 to
		// level 6 adds the bonuses for levels 4 and 5.
		for(int i = PlayerData.m_playerLevel; i < b.playerLevel; i++)
		{
			b.goldEarned += ScoreManager.GetGoldBonusForLevel(i);
			b.crystalsEarned += ScoreManager.GetCrystalsBonusForLevel(i);
		}

		b.wallLevel = PlayerData.m_wallHealthLevel;
		b.arrowSpeedLevel = PlayerData.m_ballistaArrowSpeedLevel;
		b.arrowBlastRadiusLevel = PlayerData.m_ballistaArrowRadiusLevel;
		b.criticalHitLevel = PlayerData.m_ballistaCriticalLevel;
		b.rateOfFireLevel = PlayerData.m_ballistaRateOfFireLevel;
		b.pickUpHealthLevel = PlayerData.m_pickupHealthLevel;
		b.pickUpShieldLevel = PlayerData.m_pickupShieldLevel;
		b.pickUpGoldLevel = PlayerData.m_pickupGoldLevel;
		b.luckLevel = PlayerData.m_luckLevel;
		b.pickUpManaLevel = PlayerData.m_pickupManaLevel;
		b.manaSizeLevel = PlayerData.m_manaSizeLevel;
		b.manaRechargeLevel = PlayerData.m_manaRechargeLevel;
		b.iceEffectDurationLevel = PlayerData.m_iceSlowDurationLevel;
		b.iceFreezeChanceLevel = PlayerData.m_iceFreezeChanceLevel;
		b.fireLingerDurationLevel = PlayerData.m_fireTrapDurationLevel;
		b.fireEffectDurationLevel = PlayerData.m_fireBurnDurationLevel;
		b.earthLingerDurationLevel = PlayerData.m_earthDurationLevel;
		b.earthNumberOfBouldersLevel = PlayerData.m_earthNumOfBouldersLevel;

		m_battleReports.Add(b);
	}
}
