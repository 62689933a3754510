/*
 * Holds per-level gold multipliers read from "player/gold_multiplier", and Init or FromXML must
 * run before any lookup because m_multipliers is created there. Each level element adds its
 * multiplier attribute, defaulting to 1, in document order. endless_delta is the linear step added
 * for each level past the last entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Linq;

public class GoldMultiplierManager
{
    private static List<float> m_multipliers;
    private static float m_endlessFactor;

    public GoldMultiplierManager()
    {
    }

    public static void Init(XDocument doc)
    {
        XElement node = XMLHelper.GetElement("player/gold_multiplier", doc);
        GoldMultiplierManager.FromXML(node);
    }

    public static void FromXML(XElement node)
    {
        // The list is recreated on every call, so reloading replaces the entries instead of
        // appending. A null node leaves it empty, and lookups then return 1.
        m_multipliers = new List<float>();

        if (node != null)
        {
            m_endlessFactor = XMLHelper.GetAttributeFloat(node, "endless_delta", 0.0f);
            node = XMLHelper.GetElement("levels", node);
            IEnumerable<XElement> levels = XMLHelper.GetElements("level", node);

            foreach (XElement level in levels)
            {
                m_multipliers.Add(XMLHelper.GetAttributeFloat(level, "multiplier", 1));
            }
        }
    }

    public static float GetMultiplierForLevel(int level)
    {
        return SumMultiplierForLevel(level);
    }

    private static float SumMultiplierForLevel(int level)
    {
        if (m_multipliers.Count > 0)
        {
            if (level > m_multipliers.Count - 1)
            {
                // For example, multipliers [1, 1.5, 2] with delta 0.25 at level 5 give
                // 0.25*(5-2)+2 = 2.75.
                return m_endlessFactor * (level - (m_multipliers.Count - 1)) + m_multipliers[m_multipliers.Count - 1];
            }

            return m_multipliers[level];
        }

        return 1;
    }
}
