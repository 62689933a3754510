/*
 * ScoreProperties parses a scoring configuration node as soon as it is constructed. Battle bonus
 * ranges are expanded into one BattleBonus per battle number, and level bonuses are collected as a
 * list. Enemy tiers are keyed by id, and TiLiXiaoHao entries are read alongside a single endless
 * delta value. The nested classes are plain records filled by FromXML, and the getters hand out
 * the internal lists and dictionary themselves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

public class ScoreProperties {
	public class BattleBonus
	{
		public int battleNum;
		public int crystalsBonus;
		public int goldBonus;
		public float enemiesGoldMultiplier;
		/// <summary>
		/// enemiesGoldMultiplier defaults to 1, and FromXML also uses 1 when the attribute is
		/// absent.
		/// </summary>
		public BattleBonus(int battleNum,int crystalsBonus,int goldBonus,float enemiesGoldMultiplier=1)
		{
			this.battleNum=battleNum;
			this.crystalsBonus=crystalsBonus;
			this.goldBonus=goldBonus;
			this.enemiesGoldMultiplier=enemiesGoldMultiplier;
		}
	}
	public class LevelBonus
	{
		public int levelIndex;
		public int crystalsBonus;
		public int goldBonus;
		public LevelBonus(int levelIndex,int crystalsBonus,int goldBonus)
		{
			this.levelIndex=levelIndex;
			this.crystalsBonus=crystalsBonus;
			this.goldBonus=goldBonus;
		}
	}
	public class EnemyTier
	{
		public string tierId;
		public int mana;
		public int score;
		public int gold;
		public int xp;
		public EnemyTier(string tierId,int mana,int score,int gold,int xp)
		{
			this.tierId=tierId;
			this.mana=mana;
			this.score=score;
			this.gold=gold;
			this.xp=xp;
		}
	}
	public class TiLiXiaoHao
	{
		public int guanQiaID;
		public int tiLi;
		public TiLiXiaoHao(int guanQiaID,int tiLi)
		{
			this.guanQiaID=guanQiaID;
			this.tiLi=tiLi;
		}
	}

	public ScoreProperties(XElement node)
	{
		FromXML(node);
	}

	List<BattleBonus> m_battleBonuses;
	List<LevelBonus> m_levelBonuses;
	Dictionary<string,EnemyTier> m_enemyTiers;
	private int m_levelEndlessDelta;
	List<TiLiXiaoHao> m_guanQiaXiaoHao;
	/// <summary>
	/// Every collection is recreated at the start of its section, so calling FromXML again replaces
	/// earlier data.
	/// </summary>
	public void FromXML(XElement node)
	{
		//battle bonuses
		m_battleBonuses=new List<BattleBonus>();
		IEnumerable<XElement> bonusBattleList=XMLHelper.GetElements("battle_bonus/battle",node);
		foreach(XElement battleNode in bonusBattleList)
		{
			int rangeMIN,rangeMAX;
			// The range attribute must hold two integers joined by a hyphen; a missing attribute
			// or a value without a hyphen makes the conversion or the [1] index throw.
			string[] rangeMINMAX=XMLHelper.GetAttributeString(battleNode,"range",string.Empty).Split('-');
			rangeMIN=System.Convert.ToInt32(rangeMINMAX[0]);
			rangeMAX=System.Convert.ToInt32(rangeMINMAX[1]);
			int crystals=XMLHelper.GetAttributeInt(battleNode,"crystals",0);
			int gold=XMLHelper.GetAttributeInt(battleNode,"gold",0);
			float enemiesGoldMultiplier=XMLHelper.GetAttributeFloat(battleNode,"enemies_gold_multiplier",1);
			// Range "3-5" adds three entries for battles 3, 4 and 5, each with the same bonuses; a
			// range whose first number exceeds the second adds nothing.
			for(int i=rangeMIN;i<=rangeMAX;i++)
			{
				m_battleBonuses.Add(new BattleBonus(i,crystals,gold,enemiesGoldMultiplier));
			}
		}
		//===================================================================================
		//level bonuses
		m_levelBonuses=new List<LevelBonus>();
		IEnumerable<XElement> levelList=XMLHelper.GetElements("level_bonus/level",node);
		foreach(XElement levelNode in levelList)
		{
			int crystals=XMLHelper.GetAttributeInt(levelNode,"crystals",0);
			int gold=XMLHelper.GetAttributeInt(levelNode,"gold",0);
			int index=XMLHelper.GetAttributeInt(levelNode,"index",0);
			m_levelBonuses.Add(new LevelBonus(index,crystals,gold));
		}
		// Read from an attribute of the root node passed in, not from a child element.
		m_levelEndlessDelta=XMLHelper.GetAttributeInt(node,"endless_delta",0);
		//===================================================================================
		//tiers
		m_enemyTiers=new Dictionary<string, EnemyTier>();
		IEnumerable<XElement> tierList=XMLHelper.GetElements("enemies_score/tier",node);
		foreach(XElement tierNode in tierList)
		{
			string id=XMLHelper.GetAttributeString(tierNode,"id",string.Empty);
			int mana=XMLHelper.GetAttributeInt(tierNode,"mana",0);
			int score=XMLHelper.GetAttributeInt(tierNode,"score",0);
			int gold=XMLHelper.GetAttributeInt(tierNode,"gold",0);
			int xp=XMLHelper.GetAttributeInt(tierNode,"xp",0);
			// Dictionary.Add throws ArgumentException on a repeated tier id, and tiers without an
			// id attribute all share the empty-string key.
			m_enemyTiers.Add(id,new EnemyTier(id,mana,score,gold,xp));
		}

		//===================================================================================
		//闯关体力消耗
		m_guanQiaXiaoHao=new List<TiLiXiaoHao>();
		IEnumerable<XElement> tiliList=XMLHelper.GetElements("GuanQiaXiaoHao/battle",node);
		foreach(XElement battleNode in tiliList)
		{
			// Here range is read as a single integer per entry, unlike the hyphenated ranges in
			// battle_bonus.
			int ID=XMLHelper.GetAttributeInt(battleNode,"range",0);
			int tiLi=XMLHelper.GetAttributeInt(battleNode,"TiLiXiaoHao",0);
			m_guanQiaXiaoHao.Add(new TiLiXiaoHao(ID,tiLi));
		}
	}
	public List<BattleBonus> battleBonuses { get { return m_battleBonuses; } }
	public Dictionary<string,EnemyTier> enemyTiers { get { return m_enemyTiers; } }
	public List<LevelBonus> levelBonuses { get { return m_levelBonuses; } }
	public List<TiLiXiaoHao> GuanQiaXiaoHao { get {return m_guanQiaXiaoHao;}}
	public int levelEndlessDelta {
		get { return m_levelEndlessDelta; }
	}
}
