/*
 * Load reads the "Game/Game" file from FileManager and copies each setting into a public static
 * field. When an element is missing or does not parse, the field falls back to a built-in default.
 * Floats are parsed with the invariant culture, so a dot decimal separator is expected whatever
 * the device locale. Some settings have no fallback: gravity changes MathEx.fGravity only when
 * present and valid, the battle settings keep their earlier values without their element, and the
 * rate-us battle list uses int.Parse, which throws on a non-numeric entry.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Globalization;

public class GameSettings
{
    /// <summary>
    /// Fallbacks that Load uses when a killstreak element is missing or unparsable.
    /// </summary>
    private const float DEFAULT_KILLSTREAK_GAIN = 0.1f;
    private const float DEFAULT_KILLSTREAK_DIMNISH = 0.01f;
    private const float DEFAULT_KILLSTREAK_TIME = 2.0f;
    private const int DEFAULT_KILLSTREAK_MIN = 5;

    /// <summary>
    /// Public, and also the fallback for m_arenaChangingDays.
    /// </summary>
    public const int DEFAULT_CHANGING_DAYS = 20;

    public static float m_killstreak_gain;
    public static float m_killstreak_diminish;
    public static float m_killstreak_time;
    public static int m_showKillStreakMin;
    public static float m_battleDuration;
    public static float m_finalWaveTime;

    public static float[] m_gold_gain;
    public static int m_facebookBonus;
    public static int m_twitterBonus;
    public static int m_googleBonus;
    public static float m_crystal_gain;
    public static int m_startBattle = 0;
    public static bool m_playHavenEnabled = true;

    public static int m_arenaChangingDays;

    public static int[] m_rateusBattles;
    public static bool m_rateusWinOnly;

    /// <summary>
    /// Per-index fallbacks for the gold list; they cover only indices 0 to 3.
    /// </summary>
    private static float[] default_gold_gain = {0.1f, 0.2f, 0.3f, 0.4f};
    private static float default_crystal_gain = 0.01f;

    /// <summary>
    /// Keyed by lower-cased notification name and filled by Load, which only adds entries.
    /// </summary>
    public static Dictionary<string, LocalNotificationProperty> NOTIFICATIONS 
      = new Dictionary<string, LocalNotificationProperty>();

    public static bool m_ageGatingEnabled = true;

    public GameSettings()
    {
    }

    /// <summary>
    /// Meant to run once: NOTIFICATIONS.Add throws on a key that is already present, so a second
    /// call with the same notifications fails partway through.
    /// </summary>
    public static void Load()
    {
        XDocument doc = FileManager.m_instance.GetFile("Game/Game");

        XElement node = XMLHelper.GetElement("game/killstreak/time", doc);
        if(node != null)
        {
            float value;
            if (float.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                m_killstreak_time = value;
            }
            else
            {
                m_killstreak_time = DEFAULT_KILLSTREAK_TIME;
            }
        }
        else
        {
            m_killstreak_time = DEFAULT_KILLSTREAK_TIME;
        }

        node = XMLHelper.GetElement("game/killstreak/gain", doc);
        if (node != null)
        {
            float value;
            if (float.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                m_killstreak_gain = value;
            }
            else
            {
                m_killstreak_gain = DEFAULT_KILLSTREAK_GAIN;
            }
        }
        else
        {
            m_killstreak_gain = DEFAULT_KILLSTREAK_GAIN;
        }

        node = XMLHelper.GetElement("game/killstreak/diminish", doc);
        if (node != null)
        {
            float value;
            if (float.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                m_killstreak_diminish = value;
            }
            else
            {
                m_killstreak_diminish = DEFAULT_KILLSTREAK_DIMNISH;
            }
        }
        else
        {
            m_killstreak_diminish = DEFAULT_KILLSTREAK_DIMNISH;
        }

        node = XMLHelper.GetElement("game/killstreak/min_display", doc);
        if (node != null)
        {
            int value;
            if (int.TryParse(node.Value, out value))
            {
                m_showKillStreakMin = value;
            }
            else
            {
                m_showKillStreakMin = DEFAULT_KILLSTREAK_MIN;
            }
        }
        else
        {
            m_showKillStreakMin = DEFAULT_KILLSTREAK_MIN;
        }

        //CRYSTAL GAIN
        node = XMLHelper.GetElement("game/awards/crystals", doc);
        if (node != null)
        { 
            // Parses straight into the field. A failed TryParse leaves it at 0, and the fallback
            // then overwrites it.
            if(!float.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out m_crystal_gain))
            {
                m_crystal_gain = default_crystal_gain;
            }
        }
        else
        {
            m_crystal_gain = default_crystal_gain;
        }

        //FB, TEWEET, GL
        node = XMLHelper.GetElement("game/awards/facebook_login", doc);
        if (node != null)
        { 
            // Each social login bonus falls back to 500 when it is missing or not an integer.
            if (!int.TryParse(node.Value, out m_facebookBonus))
            {
                m_facebookBonus = 500;
            }
        }
        else
        {
            m_facebookBonus = 500;
        }

        node = XMLHelper.GetElement("game/awards/twitter_login", doc);
        if (node != null)
        {
            if (!int.TryParse(node.Value, out m_twitterBonus))
            {
                m_twitterBonus = 500;
            }
        }
        else
        {
            m_twitterBonus = 500;
        }

        node = XMLHelper.GetElement("game/awards/google_login", doc);
        if (node != null)
        {
            if (!int.TryParse(node.Value, out m_googleBonus))
            {
                m_googleBonus = 500;
            }
        }
        else
        {
            m_googleBonus = 500;
        }

        node = XMLHelper.GetElement("game/awards/gold", doc);
        if (node != null)
        {
            // The array length follows the number of comma-separated entries, and a bad entry at
            // index i takes default_gold_gain[i]; for example "0.1,x,0.3" gives [0.1, 0.2, 0.3].
            string[] items = node.Value.Split(',');
            m_gold_gain = new float[items.Length];
            for (int i = 0; i < items.Length; i++)
            { 
                if(!float.TryParse(items[i], NumberStyles.Float, CultureInfo.InvariantCulture, out m_gold_gain[i]))
                {
                    m_gold_gain[i] = default_gold_gain[i];
                }
            }
        }
        else
        {
            // Assigns the default array itself, so both fields refer to the same array and any
            // write through m_gold_gain also changes the defaults.
            m_gold_gain = default_gold_gain;
        }

        //GRAVITY
        node = XMLHelper.GetElement("game/constants/gravity", doc);
        if (node != null)
        {
            float value;
            if (float.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                MathEx.fGravity = value;
            }
        }

        //ARENA CHANGING DAYS
        node = XMLHelper.GetElement("game/arenas/change_days", doc);
        if (node != null)
        {
            int value;
            if (int.TryParse(node.Value, out value))
            {
                m_arenaChangingDays = value;
            }
            else
            {
                m_arenaChangingDays = DEFAULT_CHANGING_DAYS;
            }
        }
        else
        {
            m_arenaChangingDays = DEFAULT_CHANGING_DAYS;
        }

        //BATTLE SETTINGS
        node = XMLHelper.GetElement("game/battle_settings", doc);
        if (node != null)
        {
            // Defaults: 90 for duration, 75 for the final wave and 0 for the start battle, used
            // when an attribute is missing.
            m_battleDuration = XMLHelper.GetAttributeFloat(node, "duration", 90.0f);
            m_finalWaveTime = XMLHelper.GetAttributeFloat(node, "final_wave", 75.0f);
            m_startBattle = XMLHelper.GetAttributeInt(node, "start_battle", 0);
        }

        //NOTIFICATIONS
        IEnumerable<XElement> notifications = XMLHelper.GetElements("game/notifications/notification", doc);
        foreach (XElement item in notifications)
        {
            // A missing name attribute gives string.Empty. The name is lower-cased both for the
            // key and inside the property, and show_time is passed on as the raw string.
            string name = XMLHelper.GetAttributeString(item, "name", string.Empty);
            NOTIFICATIONS.Add(name.ToLower(), new LocalNotificationProperty(name.ToLower(), 
                XMLHelper.GetAttributeBool(item, "repeat", false),
                XMLHelper.GetAttributeInt(item, "delay", 0),
                XMLHelper.GetAttributeString(item, "show_time", "8-10")));
        }

        //AGE GATING
        node = XMLHelper.GetElement("game/age_gating", doc);
        m_ageGatingEnabled = XMLHelper.GetAttributeBool(node, "enabled", true);

        //PLAY HAVEN
        node = XMLHelper.GetElement("game/playhaven", doc);
        m_playHavenEnabled = XMLHelper.GetAttributeBool(node, "enabled", true);

        //RATE US
        node = XMLHelper.GetElement("game/rateus", doc);
        if (node != null)
        {
            m_rateusWinOnly = XMLHelper.GetAttributeBool(node, "only_win", true);
            // RemoveEmptyEntries drops blank items, so "5,,10" gives [5, 10]. A non-numeric item
            // such as "x" makes int.Parse throw.
            string[] items = XMLHelper.GetAttributeString(node, "battles", string.Empty).Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            m_rateusBattles = new int[items.Length];
            for(int i=0; i<items.Length; i++)
            {
                m_rateusBattles[i] = int.Parse(items[i]);
            }
        }
        else
        {
            m_rateusWinOnly = true;
            // Both branches assign an array, so m_rateusBattles is never null once Load has run.
            m_rateusBattles = new int[0];
        }
    }
}
