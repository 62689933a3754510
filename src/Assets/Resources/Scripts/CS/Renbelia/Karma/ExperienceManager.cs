/*
 * Converts between total experience and player level using the per-level XP costs from the
 * "player/experience" config, which Init loads and which must be in place before any other call.
 * Levels beyond the configured list keep growing, each cost being the previous one plus
 * endlessFactor percent of it, truncated to an int.
 */
using UnityEngine;
using System.Xml.Linq;

public class ExperienceManager
{
    private static ExperienceProperties m_properties;

	public ExperienceManager()
	{
	}

    public static void Init(XDocument doc)
    {
        XElement node = XMLHelper.GetElement("player/experience", doc);
        m_properties = new ExperienceProperties(node);
    }

    /// <summary>
    /// Level 0 costs nothing, and any other level is the cumulative cost of all levels below it;
    /// with costs [100,200], level 2 needs 300.
    /// </summary>
    public static int GetXpForLevel(int level)
    {
        return (level == 0) ? 0 : SumXpForLevel(level);
    }

    /// <summary>
    /// Counts how many cumulative level costs xp covers. With costs [100,200] and endlessFactor 50:
    /// the sums are 100, 300, then 600 (third cost 200+100), so xp 350 passes two sums and returns
    /// 2.
    /// </summary>
    public static int GetLevelForXp(int xp)
    {
        bool stop = false;
        int index = 0;
        int sum = 0;
        int levelXp = 0;

        while (!stop)
        {
            if (index < m_properties.levels.Count)
            {
                sum += m_properties.levels[index];
                levelXp = m_properties.levels[index];
            }
            else
            {
                levelXp = (int)((float)levelXp + (float)levelXp * (float)m_properties.endlessFactor / 100.0f);
                sum += levelXp;
            }

            if (xp >= sum)
            {
                stop = false;
                ++index;
            }
            else
            {
                stop = true;
            }
        }

        return index;
    }

    private static int SumXpForLevel(int level)
    {
        int sum = 0;
        int levelXp = 0;
        for (int i = 0; i < level; i++)
        {
            if (i < m_properties.levels.Count)
            {
                sum += m_properties.levels[i];
                levelXp = m_properties.levels[i];
            }
            else
            {
                levelXp = (int)((float)levelXp + (float)levelXp * (float)m_properties.endlessFactor  / 100.0f);
                sum += levelXp;
            }
        }

        return sum;
    }
}
