/*
 * Collects gameplay and loading counters in static fields, filled by handlers that the static
 * constructor hooks onto EventManager events. A battle start resets lightning time and elemental
 * counts, a battle end updates the win and loss streaks, and a session timeout clears the session
 * win count. Loading timings arrive through SetLoadingData. Other code reads the fields directly
 * or through GetElementalUsage. The handlers are attached when the type is first touched, so
 * events raised before any access to AnalyticsData are not counted.
 */
using UnityEngine;

public class AnalyticsData
{
    private static AnalyticsData m_instance;

    public static float m_lightningDuration;
    public static int m_elementalIceUsed;
    public static int m_elementalEarthUsed;
    public static int m_elementalFireUsed;

    public static float m_totalLoadingTime;
    public static float m_totalFilesLoadingTime;
    public static float m_transferTime;
    public static string m_transferError;

    public static int m_battlesWonInRow;
    public static int m_battlesLostInRow;
    public static int m_battlesWonInSession;

    public static bool m_firstTimeMenuShown;
    public static bool m_firstTimePlayClicked;

    public AnalyticsData()
    {
    }

    /// <summary>
    /// Both first-time flags start true, and OnGameLoaded clears them unless PlayerData reports a
    /// first opening. m_transferError reads "none" until SetLoadingData overwrites it.
    /// </summary>
    static AnalyticsData()
    {
        m_firstTimeMenuShown = true;
        m_firstTimePlayClicked = true;

        m_totalLoadingTime = 0.0f;
        m_transferTime = 0.0f;
        m_transferError = "none";

        m_battlesWonInRow = 0;
        m_battlesLostInRow = 0;
        m_battlesWonInSession = 0;

        EventManager.OnGameLoaded += OnGameLoaded;
        EventManager.OnBattleStarted += OnBattleStarted;
        EventManager.OnPlayerElementalFired += OnPlayerElementalFired;
        EventManager.OnLightningUsed += OnLightningUsed;
        EventManager.OnBattleOver += OnBattleOver;
        EventManager.OnSessionTimeout += OnSessionTimeout;
    }

    ~AnalyticsData()
    {
        EventManager.OnGameLoaded -= OnGameLoaded;
        EventManager.OnBattleStarted -= OnBattleStarted;
        EventManager.OnPlayerElementalFired -= OnPlayerElementalFired;
        EventManager.OnLightningUsed -= OnLightningUsed;
        EventManager.OnBattleOver -= OnBattleOver;
        EventManager.OnSessionTimeout -= OnSessionTimeout;
    }

    static void OnGameLoaded()
    {
        if (!PlayerData.m_firstOpening)
        {
            m_firstTimeMenuShown = false;
            m_firstTimePlayClicked = false;
        }
    }

    /// <summary>
    /// Adds the time of each use, so the value is the total lightning time since the last
    /// OnBattleStarted; the ammo argument is ignored.
    /// </summary>
    static void OnLightningUsed(float ammo, float time)
    {
        m_lightningDuration += time;
    }

    /// <summary>
    /// WATER is counted in the ice counter. Any type other than WATER, FIRE or EARTH leaves every
    /// counter unchanged.
    /// </summary>
    static void OnPlayerElementalFired(float ammo, GROUND_POWER_TYPE gpt)
    {
        switch (gpt)
        {
            //add elemental
            case GROUND_POWER_TYPE.WATER: m_elementalIceUsed++;
                break;

            case GROUND_POWER_TYPE.FIRE: m_elementalFireUsed++;
                break;

            case GROUND_POWER_TYPE.EARTH: m_elementalEarthUsed++;
                break;

        }
    }

    /// <summary>
    /// Clears only the per-battle counters; streaks and session wins carry over from battle to
    /// battle.
    /// </summary>
    static void OnBattleStarted(BattleManager battle)
    {
        m_lightningDuration = 0.0f;
        m_elementalIceUsed = 0;
        m_elementalFireUsed = 0;
        m_elementalEarthUsed = 0;
    }

    /// <summary>
    /// Each result resets the opposite streak. For example, win, win, loss gives m_battlesWonInRow
    /// 2, then 0 with m_battlesLostInRow 1, while m_battlesWonInSession stays 2.
    /// </summary>
    static void OnBattleOver(BattleManager battle)
    {
        if (battle.m_isLost)
        {
            //add lost game
            m_battlesLostInRow++;
            m_battlesWonInRow = 0;
        }
        else
        {
            m_battlesWonInRow++;
            m_battlesWonInSession++;
            m_battlesLostInRow = 0;
        }
    }

    static void OnSessionTimeout()
    {
        m_battlesWonInSession = 0;
    }

    /// <summary>
    /// Returns 0 for any type that has no counter of its own.
    /// </summary>
    public static int GetElementalUsage(GROUND_POWER_TYPE gpt)
    {
        switch(gpt)
        {
            case GROUND_POWER_TYPE.WATER: return m_elementalIceUsed;
            case GROUND_POWER_TYPE.FIRE: return m_elementalFireUsed;
            case GROUND_POWER_TYPE.EARTH: return m_elementalEarthUsed;
            default: return 0;
        }
    }

    /// <summary>
    /// Stores the given values as they are; the transfer time is logged only when
    /// GameManager.DEBUG_ENABLED is set.
    /// </summary>
    public static void SetLoadingData(bool online, float transferTime, float filesLoadingTime, string transferError)
    {
        if (GameManager.DEBUG_ENABLED)
        {
            Debug.LogWarning("AnalyticsData: transferTime = " + transferTime);
        }
        m_transferTime = transferTime;
        m_totalFilesLoadingTime = filesLoadingTime;
        m_transferError = transferError;
    }
}
