/*
 * Answers score, reward and multiplier lookups from a ScoreProperties object that Init builds from
 * the scores element of a document, so Init must run before any getter. Bonus getters clamp or
 * extend past the end of their tables. Enemy-tier lookups return 0 for an unknown tier id.
 */
using System.Xml.Linq;
using UnityEngine;

public class ScoreManager
{

    public static ScoreProperties m_properties;

    public ScoreManager()
    {

    }

    public static void Init(XDocument doc)
    {
        XElement node = XMLHelper.GetElement("scores", doc);
        m_properties = new ScoreProperties(node);
    }

    /// <summary>
    /// Battle is a 0-based index here. A battle past the table reuses the last entry, so with 5
    /// entries battle 7 gets entry 4.
    /// </summary>
    public static int GetCrystalsBonusForBattle(int battle)
    {
        if (battle < m_properties.battleBonuses.Count)
            return m_properties.battleBonuses[battle].crystalsBonus;
        return m_properties.battleBonuses[m_properties.battleBonuses.Count - 1].crystalsBonus;
    }

    public static int GetGoldBonusForBattle(int battle)
    {
        if (battle < m_properties.battleBonuses.Count)
            return m_properties.battleBonuses[battle].goldBonus;
        return m_properties.battleBonuses[m_properties.battleBonuses.Count - 1].goldBonus;
    }

    /// <summary>
    /// Level is 1-based. From the table length on, the last entry grows by levelEndlessDelta
    /// percent per level and the result is truncated to int. With 10 entries, a last bonus of 200
    /// and a delta of 50, level 12 gives 200 * 1.5^2 = 450, while level 10 gives 200.
    /// </summary>
    public static int GetCrystalsBonusForLevel(int level)
    {
        if (level >= m_properties.levelBonuses.Count)
            return (int) (m_properties.levelBonuses[m_properties.levelBonuses.Count - 1].crystalsBonus * Mathf.Pow(m_properties.levelEndlessDelta / 100.0f + 1, level - m_properties.levelBonuses.Count));
        return m_properties.levelBonuses[level - 1].crystalsBonus;
    }

    public static int GetGoldBonusForLevel(int level)
    {
        if (level >= m_properties.levelBonuses.Count)
            return (int)(m_properties.levelBonuses[m_properties.levelBonuses.Count - 1].goldBonus * Mathf.Pow(m_properties.levelEndlessDelta/100.0f+1, level - m_properties.levelBonuses.Count));
        return m_properties.levelBonuses[level - 1].goldBonus;
    }

    /// <summary>
    /// A missing tier is caught and gives 0. The score, gold and xp lookups below work the same
    /// way.
    /// </summary>
    public static int GetManaForEnemyTier(string tierId)
    {
        try
        {
            return m_properties.enemyTiers[tierId].mana;
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            if(GameManager.DEBUG_ENABLED)Debug.Log("tier doesn't exists");
            return 0;
        }

    }

    public static int GetScoreForEnemyTier(string tierId)
    {
        try
        {
            return m_properties.enemyTiers[tierId].score;
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            if (GameManager.DEBUG_ENABLED) Debug.Log("tier doesn't exists");
            return 0;
        }

    }

    public static int GetGoldForEnemyTier(string tierId)
    {
        try
        {
            return m_properties.enemyTiers[tierId].gold;
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            if (GameManager.DEBUG_ENABLED) Debug.Log("tier doesn't exists");
            return 0;
        }
    }

    public static int GetXpForEnemyTier(string tierId)
    {
        try
        {
            return m_properties.enemyTiers[tierId].xp;
        }
        catch (System.Collections.Generic.KeyNotFoundException)
        {
            if (GameManager.DEBUG_ENABLED) Debug.Log("tier doesn't exists");
            return 0;
        }
    }

    /// <summary>
    /// Treats battle as 1-based, unlike the battle bonus getters. Any failed lookup, including
    /// battle 0 or a battle past the table, returns a neutral 1.
    /// </summary>
    public static float GetGoldMultiplierForBattle(int battle)
    {
        try
        {
            return m_properties.battleBonuses[battle - 1].enemiesGoldMultiplier;
        }
        catch (System.Exception)
        {
            if (GameManager.DEBUG_ENABLED) Debug.Log("battle doesn't exists");
            return 1f;
        }
    }

}
