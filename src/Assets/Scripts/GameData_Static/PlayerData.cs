/*
 * Holds the whole player profile as static fields and persists it to a binary file under
 * Application.persistentDataPath. Load reads a leading format version and then fields in exactly
 * the order Save writes them, upgrading older layouts through ReadOldProfile and UpgradeToVer4 and
 * filling defaults for fields that newer versions appended at the end. When no file exists,
 * CreateDefault resets every field through ResetPersistent, saves at once and raises the
 * reset-profile event. Any change to the field order in Save must be mirrored in Load (and in
 * SavePermanentUpgrades/LoadPermanentUpgrades), or every later value is read from the wrong bytes.
 * LoadFromXML and SaveToXML are debug-only and cover only a subset of the fields.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

using System.Xml.Linq;
 
public static class PlayerData
{
    /// <summary>
    /// Written as the first Int32 of every save. Load branches on the value read back: above 2
    /// reads the full layout, 4 and up adds battle history, 5 and up adds the notification and
    /// Google flags, and 6 and up adds the scratch-card date and bonus days. Raising it only works
    /// if Load gains a guarded read for the new trailing fields.
    /// </summary>
    private const Int32 FORMAT_VERSION = 6;
 
    /// <summary>
    /// Length that the battle history is normalized to on load and on reset, the upper clamp for
    /// m_currentBattle, and the count Save writes before the history entries.
    /// </summary>
    public const Int32 BATTLES_SIZE = 100;
 
    public static string m_userID;
 
    // player facebook
    public static string m_facebookEmail;
    public static string m_facebookFirstName;
    public static string m_facebookLastName;
    public static string m_facebookID;
    public static bool m_receivedFacebookBonus;
 
    // player twitter
    public static string m_twitterUsername;
    public static bool m_receivedTwitterBonus;
 
	public static int m_playerLevel;
	public static int m_playerTotalXp;
	 
    public static int              m_totalScore;   // game score
    public static int              score_killstreak;   // tong ji sha score
    public static int              m_mostDayReached;  // days alive
 
    public static bool              sound;
    public static bool              music;
    public static bool              m_showStory;
 
    public static int m_currencyCrystals;
    public static int m_currencyGold;
	
	public static int m_TongJiGold;
	public static int m_LianShaGold;
	public static int m_DaZhaoGeShu;
 
    public static float m_lightningAmmo;
 
    public static bool m_iceUnlocked;
    public static bool m_fireUnlocked;
    public static bool m_earthUnlocked;
 
    public static int m_iceSlowDurationLevel;
    public static int m_iceFreezeChanceLevel;
 
    public static int m_earthNumOfBouldersLevel;
    public static int m_earthDurationLevel;
 
    public static int m_fireTrapDurationLevel;
    public static int m_fireBurnDurationLevel;
 
    public static int m_manaSizeLevel;
    public static int m_manaRechargeLevel;
 
    public static int m_luckLevel;
    public static int m_scavengeLevel;
    public static int m_pickupHealthLevel;
    public static int m_pickupShieldLevel;
    public static int m_pickupGoldLevel;
    public static int m_pickupManaLevel;
 
    public static int m_ballistaArrowSpeedLevel;
    public static int m_ballistaArrowRadiusLevel;
    public static int m_ballistaCriticalLevel;
    public static int m_ballistaRateOfFireLevel;
    public static int m_wallHealthLevel;
 
    public static int m_currentBattle;
    public static int m_totalBattles;
 
    public static int m_currentSession;
    public static float m_averageSessionDuration;
    public static int m_promotionsHistorySize;
    public static int m_playerSegmentsCount;
    public static int m_localNotificationsCount;
 
    /// <summary>
    /// Reads and writes its own bytes through the same reader and writer, between the show-once
    /// waves and the permanent upgrades, so its position in Load and Save must stay the same.
    /// </summary>
    public static AchievementTracker m_achievements = new AchievementTracker();
 
    /// <summary>
    /// Loaded entries are inserted with Add, so a file holding the same key twice throws inside
    /// Load; the catch there turns this into a false return.
    /// </summary>
    public static Dictionary<string, PromotionHistory> m_promotionsHistory = new Dictionary<string, PromotionHistory>(50);
 
    public static List<string> m_playerSegment = new List<string>();
 
    public static string m_installDate;
    public static string m_installVersion;
 
    public static string m_lastOpeningDate;
 
    public static int m_realMoneyPurchasesCount;
 
    public static float m_realMoneyPurchasesAmount;
 
    public static List<int> m_localNotificationsIds = new List<int>();
 
    public static string m_dataVersion;
 
    /// <summary>
    /// Stays true until Load finds an existing save file; ResetPersistent sets it back to true.
    /// </summary>
    public static bool m_firstOpening = true;
 
    public static bool m_coinDoublerEnabled = true;
 
    public static bool m_ShowStoreCourse = true;
	
	public static bool m_ShowEarthLiBao = true;
	
	public static bool m_ShowFireLiBao = true;
	
	public static bool m_CanUseDaZhao = false;
 
    public static bool m_socialNetworksEnabled = true;
 
    public static string m_language = "English";
 
    /// <summary>
    /// Battles are numbered from 1: Load checks entry m_currentBattle - 1, and UpgradeToVer4
    /// unlocks every index below m_currentBattle, so the entry at index n belongs to battle n + 1.
    /// </summary>
    public static List<BattleHistory> m_battlesHistory = new List<BattleHistory>(BATTLES_SIZE);
 
    public static bool m_notificationsEnabled = true;
 
    public static bool m_receivedGoogleBonus = false;
 
    /// <summary>
    /// This initializer holds only until Load reads the stored value or ResetPermanentUpgrades
    /// runs, and that method sets WATER rather than BALLISTA.
    /// </summary>
    public static int m_selectedElemental = (int)GROUND_POWER_TYPE.BALLISTA;
 
    /// <summary>
    /// Wave ids persisted as a count followed by the ids; being a set, it keeps each id once.
    /// </summary>
    public static HashSet<int> m_showOnceWaves = new HashSet<int>();
	
	public static string m_LastPlayDate;
 
	public static int m_CurrentTiLi;
	
	public static float m_NeedWaitTime;
	
	public static bool m_CanShouChong;
	
    /// <summary>
    /// Receives the full ToString of the exception when Load fails, so callers can report why a
    /// false result came back.
    /// </summary>
    public static string m_exception = string.Empty;
 
    /// <summary>
    /// Starts with a slash because it is appended directly to Application.persistentDataPath
    /// without a separator.
    /// </summary>
    private static string data_filename  = "/user.bin";
    public static string _deviceID = string.Empty;
	
	public static string m_birthDate;
	
	/// <summary>
	/// Holds the entry count read from the file, which can differ from the list length once Load
	/// has padded the history; Load compares it with m_currentBattle.
	/// </summary>
	public static int m_savedBattlesSize;
	
	public static string m_lastScratchCardDate;
 
    public static int m_bonusDays;
 
    /// <summary>
    /// Returns true when the file was read or was absent (defaults are then created and saved) and
    /// false when any exception occurs while reading. On failure the fields read before the error
    /// keep their new values and the rest keep whatever they held.
    /// </summary>
    public static bool Load()
	 {
        // Device id and language are taken before the file is touched, so both are set even when
        // loading fails.
        _deviceID = AndroidAPP.android_ID;
        // The language is not part of the save file; it is re-applied on every load.
        ApplyLanguage();
 
        string filename = Application.persistentDataPath + data_filename;
 
        FileStream fp = null;
        BinaryReader stream = null;
 
        if (File.Exists(filename))
        {
            try
            {
                // Cleared as soon as a file exists, even if reading it fails later.
                m_firstOpening = false;
 
                if (GameManager.DEBUG_ENABLED)
                {
                    EventManager.RaiseOnDebugLog("Trying to load profile at - " + filename);
                }
 
                fp = File.Open(filename, FileMode.Open);
                stream = new BinaryReader(fp);
 
                int version = stream.ReadInt32();
 
                // Versions 3 and up share the layout Save writes; versions 0 to 2 go to
                // ReadOldProfile in the else branch.
                if (version > 2)
                {
                    m_totalScore = stream.ReadInt32();
                    score_killstreak = stream.ReadInt32();
                    m_mostDayReached = stream.ReadInt32();
 
                    m_currencyGold = stream.ReadInt32();
                    m_currencyCrystals = stream.ReadInt32();
 
                    m_lightningAmmo = (float)stream.ReadDecimal();
 
                    sound = stream.ReadBoolean();
                    music = stream.ReadBoolean();
                    m_showStory = stream.ReadBoolean();
 
                    // Count first, then that many ids, matching the order Save writes them; the
                    // set is rebuilt rather than added to.
                    Int32 waveCount = stream.ReadInt32();
                    m_showOnceWaves = new HashSet<int>();
                    for (Int32 wave = 0; wave < waveCount; ++wave)
                    {
                        m_showOnceWaves.Add(stream.ReadInt32());
                    }
 
                    // Must stay between the waves and the upgrades, where Save calls
                    // m_achievements.Save.
                    m_achievements.Load(stream, version);
 
                    LoadPermanentUpgrades(stream, version);
 
                    m_currentBattle = stream.ReadInt32();
                    m_totalBattles = stream.ReadInt32();
 
                    m_userID = stream.ReadString();
 
                    m_facebookEmail = stream.ReadString();
                    m_facebookFirstName = stream.ReadString();
                    m_facebookLastName = stream.ReadString();
                    m_facebookID = stream.ReadString();
                    m_receivedFacebookBonus = stream.ReadBoolean();
                    m_twitterUsername = stream.ReadString();
                    m_receivedTwitterBonus = stream.ReadBoolean();
 
                    m_playerTotalXp = stream.ReadInt32();
                    m_playerLevel = stream.ReadInt32();
 
                    m_currentSession = stream.ReadInt32();
 
                    m_promotionsHistorySize = stream.ReadInt32();
                    for (int p = 0; p < m_promotionsHistorySize; ++p)
                    {
                        string key = stream.ReadString();
                        // C# evaluates arguments left to right, so the Int32 count is read before
                        // the date string, the same order Save writes count and date.
                        PromotionHistory obj = new PromotionHistory(stream.ReadInt32(), stream.ReadString());
                        m_promotionsHistory.Add(key, obj);
                    }
 
                    m_playerSegmentsCount = stream.ReadInt32();
                    for (int i = 0; i < m_playerSegmentsCount; i++)
                    {
                        m_playerSegment.Add(stream.ReadString());
                    }
 
                    m_localNotificationsCount = stream.ReadInt32();
                    for (int g = 0; g < m_localNotificationsCount; g++)
                    {
                        m_localNotificationsIds.Add(stream.ReadInt32());
                    }
 
                    m_averageSessionDuration = (float)stream.ReadDecimal();
                    m_installDate = stream.ReadString();
                    m_installVersion = stream.ReadString();
 
                    m_dataVersion = stream.ReadString();
 
                    m_lastOpeningDate = stream.ReadString();
 
                    m_realMoneyPurchasesCount = stream.ReadInt32();
 
                    m_realMoneyPurchasesAmount = (float)stream.ReadDecimal();
 
                    m_coinDoublerEnabled = stream.ReadBoolean();
 
                    m_ShowStoreCourse = stream.ReadBoolean();
					
					m_ShowEarthLiBao = stream.ReadBoolean();
					m_ShowFireLiBao = stream.ReadBoolean();
					m_CanUseDaZhao = stream.ReadBoolean();
					
					m_LastPlayDate = stream.ReadString();
					m_CurrentTiLi = stream.ReadInt32();
					m_NeedWaitTime = (float)stream.ReadDecimal();
					m_CanShouChong = stream.ReadBoolean();
					
					m_DaZhaoGeShu = stream.ReadInt32();
					
                    m_birthDate = stream.ReadString();
                    // When a stored birth date exists and UnityEx.ValidateYearsDelta rejects it
                    // with 13 as the year delta, social networks are switched off; an empty birth
                    // date leaves the flag untouched.
                    if (m_birthDate != string.Empty && !UnityEx.ValidateYearsDelta(m_birthDate, 13))
                    {
                        m_socialNetworksEnabled = false;
                    }
 
                    // Version 3 files have no battle history on disk, so the else branch rebuilds
                    // it from m_currentBattle.
                    if (version >= 4)
                    {
                        m_savedBattlesSize = stream.ReadInt32();
						
						for (Int32 index = 0; index < m_savedBattlesSize; ++index)
                        {
                            // Left-to-right argument evaluation reads the unlocked flag before the
                            // best score, matching Save's order for each entry.
                            m_battlesHistory.Add(new BattleHistory(stream.ReadBoolean(), stream.ReadInt32()));
                        }
						
						// Normalizes the list to BATTLES_SIZE entries. For example, a file holding
						// 80 entries yields a new list with those 80 copied in order and 20 locked
						// entries with score 0 appended, 100 in all.
						if (m_savedBattlesSize != BATTLES_SIZE)
						{
                            List<BattleHistory> battlesHistory = new List<BattleHistory>(BATTLES_SIZE);
                            for (Int32 index = 0; index < BATTLES_SIZE; ++index)
                            {
                                if (index < m_savedBattlesSize)
                                {
                                    battlesHistory.Add(m_battlesHistory[index]);
                                }
                                else
                                {
                                    battlesHistory.Add(new BattleHistory(false, 0));
                                }
                            }
                            m_battlesHistory = battlesHistory;
                        }
						
                        // Moves the player past the last stored battle once it has a score. For
                        // example, with 100 saved entries, m_currentBattle 100 and entry 99
                        // scored, m_currentBattle becomes 101, and the clamp below brings it back
                        // to 100.
                        if ((m_currentBattle == m_savedBattlesSize) && (m_battlesHistory[m_currentBattle - 1].bestScore > 0))
                        {
                            ++m_currentBattle;
                        }
 
                        if (m_currentBattle > BATTLES_SIZE)
                        {
                            m_currentBattle = BATTLES_SIZE;
                        }
                    }
                    else
                    {
                        // Only version 3 reaches this branch, since versions 0 to 2 take the else
                        // branch of the outer check.
                        UpgradeToVer4();
                    }
 
                    // Fields added by later versions sit at the end of the file, so older files
                    // simply lack them and get the same defaults ResetPersistent uses.
                    if (version >= 5)
                    {
                        m_notificationsEnabled = stream.ReadBoolean();
                        m_receivedGoogleBonus = stream.ReadBoolean();
                    }
                    else if (version < 5)
                    {
                        m_notificationsEnabled = true;
                        m_receivedGoogleBonus = false;
                    }
 
                    if (version >= 6)
                    {
                        m_lastScratchCardDate = stream.ReadString();
                        m_bonusDays = stream.ReadInt32();
                    }
                    else if (version < 6)
                    {
                        // Uses the same date pattern Save applies to the opening date, so a
                        // missing scratch-card date reads as the earliest possible date.
                        m_lastScratchCardDate = DateTime.MinValue.ToString("yyyy-MM-d HH:mm");
                        m_bonusDays = 1;
                    }
 
                    stream.Close();
                    fp.Close();
 
                    if (GameManager.DEBUG_ENABLED)
                    {
                        EventManager.RaiseOnDebugLog("Load successful");
                    }
                }
                else    // old version
                {
                    // ReadOldProfile consumes the pre-version-3 layout; the fields that layout
                    // lacks, namely battle history, last play date, scratch-card date and bonus
                    // days, are then filled in here.
                    ReadOldProfile(fp, stream, version);
 
                    UpgradeToVer4();
 
                    // Uses the culture-dependent default DateTime format, the same form
                    // ResetPersistent stores, rather than the fixed pattern used for the other
                    // dates.
                    m_LastPlayDate = System.DateTime.Now.ToString();
                    m_lastScratchCardDate = DateTime.MinValue.ToString("yyyy-MM-d HH:mm");
                    m_bonusDays = 1;
 
                    stream.Close();
                    fp.Close();
                }
            }
            catch (System.Exception ex)
            {
                // The reader and the file are closed only if they were created before the
                // exception, so a failure inside File.Open closes nothing.
                if (stream != null)
                {
                    stream.Close();
                }
                if (fp != null)
                {
                    fp.Close();
                }
 
                m_exception = ex.ToString();
 
                return false;
            }
        }
        else
        {
            // A missing file is treated as a new player: defaults are written to disk immediately
            // and Load still returns true.
            CreateDefault();
        }
 
        return true;
    }
	
	
	
    /// <summary>
    /// Reads the layout of versions 0 to 2, whose head matches the current layout up to the
    /// real-money purchase amount; after that, the fields present depend on the version.
    /// </summary>
    public static void ReadOldProfile(FileStream fp, BinaryReader reader, int version)
    {
        m_totalScore = reader.ReadInt32();
        score_killstreak = reader.ReadInt32();
        m_mostDayReached = reader.ReadInt32();
 
        m_currencyGold = reader.ReadInt32();
        m_currencyCrystals = reader.ReadInt32();
 
        m_lightningAmmo = (float)reader.ReadDecimal();
 
        sound = reader.ReadBoolean();
        music = reader.ReadBoolean();
        m_showStory = reader.ReadBoolean();
 
        Int32 waveCount = reader.ReadInt32();
        m_showOnceWaves = new HashSet<int>();
        for (Int32 wave = 0; wave < waveCount; ++wave)
        {
            m_showOnceWaves.Add(reader.ReadInt32());
        }
 
        m_achievements.Load(reader, version);
 
        LoadPermanentUpgrades(reader, version);
 
        m_currentBattle = reader.ReadInt32();
        m_totalBattles = reader.ReadInt32();
 
        m_userID = reader.ReadString();
 
        m_facebookEmail = reader.ReadString();
        m_facebookFirstName = reader.ReadString();
        m_facebookLastName = reader.ReadString();
        m_facebookID = reader.ReadString();
        m_receivedFacebookBonus = reader.ReadBoolean();
        m_twitterUsername = reader.ReadString();
        m_receivedTwitterBonus = reader.ReadBoolean();
 
        m_playerTotalXp = reader.ReadInt32();
        m_playerLevel = reader.ReadInt32();
 
        m_currentSession = reader.ReadInt32();
 
        m_promotionsHistorySize = reader.ReadInt32();
        for (int p = 0; p < m_promotionsHistorySize; ++p)
        {
            string key = reader.ReadString();
            PromotionHistory obj = new PromotionHistory(reader.ReadInt32(), reader.ReadString());
            m_promotionsHistory.Add(key, obj);
        }
 
        m_playerSegmentsCount = reader.ReadInt32();
        for (int i = 0; i < m_playerSegmentsCount; i++)
        {
            m_playerSegment.Add(reader.ReadString());
        }
 
        m_localNotificationsCount = reader.ReadInt32();
        for (int g = 0; g < m_localNotificationsCount; g++)
        {
            m_localNotificationsIds.Add(reader.ReadInt32());
        }
 
        m_averageSessionDuration = (float)reader.ReadDecimal();
        m_installDate = reader.ReadString();
        m_installVersion = reader.ReadString();
 
        m_dataVersion = reader.ReadString();
 
        m_lastOpeningDate = reader.ReadString();
 
        m_realMoneyPurchasesCount = reader.ReadInt32();
 
        m_realMoneyPurchasesAmount = (float)reader.ReadDecimal();
 
        // Version 2 stored one record per real-money purchase (a string and an Int32) after the
        // amount; these are read and discarded so the fields after them line up. For example, a
        // count of 3 skips three string/int pairs.
        if (version == 2)
        {
            for (Int32 iap_index = 0; iap_index < m_realMoneyPurchasesCount; ++iap_index)
            {
                reader.ReadString();    // product str
                reader.ReadInt32();     // amount int
            }
        }
 
        // Versions 0 and 1 end after the purchase amount, so they get no coin-doubler value and an
        // empty birth date, which leaves social networks enabled.
        if (version >= 2)
        {
            m_coinDoublerEnabled = reader.ReadBoolean();
 
            m_birthDate = reader.ReadString();
            if (m_birthDate != string.Empty && !UnityEx.ValidateYearsDelta(m_birthDate, 13))
            {
                m_socialNetworksEnabled = false;
            }
        }
        else
        {
            m_birthDate = string.Empty;
        }
 
        if (GameManager.DEBUG_ENABLED)
        {
            EventManager.RaiseOnDebugLog("Load successful old profile");
        }
    }
 
    /// <summary>
    /// Rebuilds the history for files that never stored one, unlocking every battle before the
    /// current one with score 0. For example, m_currentBattle 7 unlocks indices 0 through 6 and
    /// leaves indices 7 through 99 locked.
    /// </summary>
    private static void UpgradeToVer4()
    {
        m_savedBattlesSize = BATTLES_SIZE;
 
        m_battlesHistory.Clear();
        for (Int32 index = 0; index < BATTLES_SIZE; ++index)
        {
            if (index < m_currentBattle)
            {
                m_battlesHistory.Add(new BattleHistory(true, 0));
            }
            else
            {
                m_battlesHistory.Add(new BattleHistory(false, 0));
            }
        }
 
        // Keeps m_currentBattle within the history length when an older file recorded a larger
        // value.
        if (m_currentBattle > BATTLES_SIZE)
        {
            m_currentBattle = BATTLES_SIZE;
        }
    }
 
    /// <summary>
    /// Assigns a fixed value regardless of device settings.
    /// </summary>
    public static void ApplyLanguage()
    {
       m_language = "Simplified Chinese";
    }

    /// <summary>
    /// FileMode.Create replaces any existing file, and FORMAT_VERSION is always written first, so
    /// every save is read back through Load's newest branch. Exceptions are not caught here, so a
    /// failed open or write reaches the caller.
    /// </summary>
    public static void Save()
	{
        string filename = Application.persistentDataPath + data_filename;
 
        FileStream fp = File.Open(filename, FileMode.Create);
        BinaryWriter stream = new BinaryWriter(fp);
 
        stream.Seek(0, SeekOrigin.Begin);
        stream.Write(FORMAT_VERSION);
 
        stream.Write(m_totalScore);
        stream.Write(score_killstreak);
        stream.Write(m_mostDayReached);
 
        stream.Write(m_currencyGold);
        stream.Write(m_currencyCrystals);
 
        stream.Write((decimal)m_lightningAmmo);
 
        stream.Write(sound);
        stream.Write(music);
        stream.Write(m_showStory);
 
        // The count is taken from the set itself and the ids follow in the set's enumeration
        // order; Load reads exactly that many ids back.
        stream.Write(m_showOnceWaves.Count);
        foreach (int id in m_showOnceWaves)
        {
            stream.Write(id);
        }
 
        m_achievements.Save(stream);
 
        SavePermanentUpgrades(stream);
 
        stream.Write(m_currentBattle);
        stream.Write(m_totalBattles);
 
        stream.Write(m_userID);
 
        stream.Write(m_facebookEmail);
        stream.Write(m_facebookFirstName);
        stream.Write(m_facebookLastName);
        stream.Write(m_facebookID);
        stream.Write(m_receivedFacebookBonus);
        stream.Write(m_twitterUsername);
        stream.Write(m_receivedTwitterBonus);
 
        stream.Write(m_playerTotalXp);
        stream.Write(m_playerLevel);
 
        stream.Write(m_currentSession);
 
        // The count comes from the dictionary, and each entry is written as key, count, date, the
        // order Load reads them.
        stream.Write(m_promotionsHistory.Count);
        foreach (KeyValuePair<string, PromotionHistory> elem in m_promotionsHistory)
        {
            stream.Write(elem.Key);
            stream.Write(elem.Value.count);
            stream.Write(elem.Value.date);
        }
 
        // The count written is the m_playerSegmentsCount field while the strings come from the
        // list, and Load reads exactly that many strings back, so the field has to equal the list
        // length for the rest of the file to line up; the notifications below follow the same
        // rule.
        stream.Write(m_playerSegmentsCount);
        foreach (string str in m_playerSegment)
        {
            stream.Write(str);
        }
 
        // notifications
        stream.Write(m_localNotificationsCount);
        foreach (int notif in m_localNotificationsIds)
        {
            stream.Write(notif);
        }
 
        stream.Write((decimal)m_averageSessionDuration);
        stream.Write(m_installDate);
        stream.Write(m_installVersion);
 
        stream.Write(m_dataVersion);
 
        // The current time is written in place of m_lastOpeningDate, so the next Load sees the
        // time of the last save as the last opening date.
        stream.Write(System.DateTime.Now.ToString("yyyy-MM-d HH:mm"));
 
        stream.Write(m_realMoneyPurchasesCount);
 
        stream.Write((decimal)m_realMoneyPurchasesAmount);
 
        stream.Write(m_coinDoublerEnabled);
 
        stream.Write(m_ShowStoreCourse);
		
		stream.Write(m_ShowEarthLiBao);
		stream.Write(m_ShowFireLiBao);
		stream.Write(m_CanUseDaZhao);
		
		stream.Write(m_LastPlayDate);
		stream.Write(m_CurrentTiLi);
		stream.Write((decimal)m_NeedWaitTime);
		stream.Write(m_CanShouChong);

        stream.Write(m_DaZhaoGeShu);
		
        stream.Write(m_birthDate);
		
		// Writes the constant rather than the list count; Load and ResetPersistent keep the list
		// at BATTLES_SIZE entries, which keeps the count and the entries that follow consistent.
		stream.Write(BATTLES_SIZE);
        foreach (BattleHistory elem in m_battlesHistory)
        {
            stream.Write(elem.unlocked); 
            stream.Write(elem.bestScore);
        }
 
        // The version 5 fields come after the battle history, matching the order of Load's version
        // checks.
        stream.Write(m_notificationsEnabled);
        stream.Write(m_receivedGoogleBonus);
 
        // The version 6 fields come last; any new field belongs after them, together with a
        // FORMAT_VERSION increase and a guarded read in Load.
        stream.Write(m_lastScratchCardDate);
        stream.Write(m_bonusDays);
 
 
        // Closing the writer flushes its buffered bytes to the file before the stream is closed.
        stream.Close();
        fp.Close();
    }
	
	
	
	public static void ResetTemporary()
	{
		
	}

    /// <summary>
    /// Puts every persisted field into its new-player state and generates a new random user id, so
    /// a reset profile no longer shares its id with the old one. Nothing is written to disk here;
    /// CreateDefault saves afterwards.
    /// </summary>
    public static void ResetPersistent()
    {
        m_firstOpening = true;
 
        m_userID = System.Guid.NewGuid().ToString();
 
        m_facebookEmail = string.Empty;
        m_facebookFirstName = string.Empty;
        m_facebookLastName = string.Empty;
        m_facebookID = string.Empty;
        m_receivedFacebookBonus = false;
 
        m_twitterUsername = string.Empty;
        m_receivedTwitterBonus = false;
 
        m_playerTotalXp = 0;
        m_playerLevel = 1;
		
		m_currentSession = 0;
		
		m_currentBattle = 1;
		m_totalBattles = 0;
		
		m_wallHealthLevel = 0;
		
		m_totalScore = 0;
		score_killstreak = 0;
		m_mostDayReached = 0;
		
		m_currencyGold = 150;
		m_currencyCrystals = 0;
		
		m_TongJiGold = 0;
		m_LianShaGold = 0;
 
		m_lightningAmmo = 0f;
		
		sound = true;
		music = true;
		m_showStory = true;
		
        // The set can be replaced by Load, so it is cleared when present and created otherwise.
        if (m_showOnceWaves != null)
        {
            m_showOnceWaves.Clear();
        }
        else
        {
            m_showOnceWaves = new HashSet<int>();
        }
		
        m_promotionsHistorySize = 0;
        m_promotionsHistory.Clear();
 
        m_playerSegmentsCount = 0;
        m_playerSegment.Clear();
 
        m_localNotificationsCount = 0;
        m_localNotificationsIds.Clear();
 
        m_averageSessionDuration = 0f;
        m_installDate = System.DateTime.Now.ToString("yyyy-MM-d");
        m_installVersion = Constants.VersionString();
 
        m_dataVersion = 0.ToString();
 
        m_lastOpeningDate = System.DateTime.Now.ToString("yyyy-MM-d HH:mm");
 
        m_realMoneyPurchasesCount = 0;
        m_realMoneyPurchasesAmount = 0f;
 
        // Achievements and permanent upgrades have their own reset routines, kept in step with
        // their own load and save routines.
        m_achievements.Reset();
 
        ResetPermanentUpgrades();
 
        m_coinDoublerEnabled = false;
		
		m_ShowStoreCourse = true;
        m_ShowEarthLiBao = true;
        m_ShowFireLiBao = true;
        m_CanUseDaZhao = false;
		
		m_LastPlayDate = System.DateTime.Now.ToString();
		
		m_CurrentTiLi = 12;
		m_NeedWaitTime = 0f;
		
        m_birthDate = string.Empty;
		
		m_CanShouChong = true;

        m_DaZhaoGeShu = 0;

        // The history is refilled below with BATTLES_SIZE locked entries scored 0, so Save's fixed
        // count matches the list.
        m_savedBattlesSize = BATTLES_SIZE;
        m_battlesHistory.Clear();
 
        m_notificationsEnabled = true;
        m_receivedGoogleBonus = false;
 
        m_lastScratchCardDate = DateTime.MinValue.ToString("yyyy-MM-d HH:mm");
        m_bonusDays = 1;
 
        for (Int32 index = 0; index < BATTLES_SIZE; ++index)
        {
            m_battlesHistory.Add(new BattleHistory(false, 0));
        }
    }
 
    /// <summary>
    /// The order matters: the reset state is written to disk before the reset-profile event is
    /// raised, so listeners see a profile that is already saved.
    /// </summary>
    public static void CreateDefault()
    {
        ResetPersistent();
        Save();
 
        EventManager.RaiseOnResetProfile();
    }
 
    /// <summary>
    /// Returns false without changing anything when PriceData.IsAffordable rejects the price or the
    /// currency is neither crystals nor gold. A crystal payment is saved immediately; a gold
    /// payment changes only the in-memory balance, which reaches disk on the next Save.
    /// </summary>
    public static bool DoTransaction(PriceTag pricetag)
    {
        if (!PriceData.IsAffordable(pricetag))
        {
            return false;
        }
 
        switch (pricetag.m_currency)
        {
            case CurrencyType.CRYSTALS:
            {
                m_currencyCrystals -= pricetag.m_cost;
                Save();
                break;
            }
            case CurrencyType.GOLD:
            {
                m_currencyGold -= pricetag.m_cost;
                break;
            }
            default:
            {
                return false;
            }
        }
 
        return true;
    }
 
    /// <summary>
    /// Returns false when the id is already recorded; otherwise it adds the id and saves at once,
    /// so a shown wave stays recorded even if the game stops right after.
    /// </summary>
    public static bool AddOnceShownWave(Int32 id)
    {
        foreach (Int32 waveID in m_showOnceWaves)
        {
            if (waveID == id)
            {
                return false;
            }
        }
 
        m_showOnceWaves.Add(id);
        Save();
 
        return true;
    }
 
    /// <summary>
    /// The same membership check as AddOnceShownWave, without modifying the set or saving.
    /// </summary>
    public static bool AlreadySpawned(Int32 id)
    {
        foreach (Int32 waveID in m_showOnceWaves)
        {
            if (waveID == id)
            {
                return true;
            }
        }
 
        return false;
    }
 
    /// <summary>
    /// Reads a fixed sequence of 23 values (11 levels, 3 unlock flags, the selected elemental and 8
    /// more levels) whatever the version is; the order must mirror SavePermanentUpgrades.
    /// </summary>
    public static void LoadPermanentUpgrades(BinaryReader stream, int version)
    {
        m_luckLevel = stream.ReadInt32();
        m_scavengeLevel = stream.ReadInt32();
        m_pickupHealthLevel = stream.ReadInt32();
        m_pickupShieldLevel = stream.ReadInt32();
        m_pickupGoldLevel = stream.ReadInt32();
        m_pickupManaLevel = stream.ReadInt32();
 
        m_ballistaArrowSpeedLevel = stream.ReadInt32();
        m_ballistaArrowRadiusLevel = stream.ReadInt32();
        m_ballistaCriticalLevel = stream.ReadInt32();
        m_ballistaRateOfFireLevel = stream.ReadInt32();
        m_wallHealthLevel = stream.ReadInt32();
 
        m_iceUnlocked = stream.ReadBoolean();
        m_fireUnlocked = stream.ReadBoolean();
        m_earthUnlocked = stream.ReadBoolean();
        m_selectedElemental = stream.ReadInt32();
 
        m_iceSlowDurationLevel = stream.ReadInt32();
        m_iceFreezeChanceLevel = stream.ReadInt32();
        m_earthNumOfBouldersLevel = stream.ReadInt32();
        m_earthDurationLevel = stream.ReadInt32();
        m_fireTrapDurationLevel = stream.ReadInt32();
        m_fireBurnDurationLevel = stream.ReadInt32();
        m_manaSizeLevel = stream.ReadInt32();
        m_manaRechargeLevel = stream.ReadInt32();
    }
 
    /// <summary>
    /// Writes the same 23 values in the order LoadPermanentUpgrades reads them.
    /// </summary>
    public static void SavePermanentUpgrades(BinaryWriter stream)
    {
        stream.Write(m_luckLevel);
        stream.Write(m_scavengeLevel);
        stream.Write(m_pickupHealthLevel);
        stream.Write(m_pickupShieldLevel);
        stream.Write(m_pickupGoldLevel);
        stream.Write(m_pickupManaLevel);
 
        stream.Write(m_ballistaArrowSpeedLevel);
        stream.Write(m_ballistaArrowRadiusLevel);
        stream.Write(m_ballistaCriticalLevel);
        stream.Write(m_ballistaRateOfFireLevel);
        stream.Write(m_wallHealthLevel);
 
        stream.Write(m_iceUnlocked);
        stream.Write(m_fireUnlocked);
        stream.Write(m_earthUnlocked);
        stream.Write(m_selectedElemental);
 
        stream.Write(m_iceSlowDurationLevel);
        stream.Write(m_iceFreezeChanceLevel);
        stream.Write(m_earthNumOfBouldersLevel);
        stream.Write(m_earthDurationLevel);
        stream.Write(m_fireTrapDurationLevel);
        stream.Write(m_fireBurnDurationLevel);
        stream.Write(m_manaSizeLevel);
        stream.Write(m_manaRechargeLevel);
    }
 
    /// <summary>
    /// A new profile starts with only ice unlocked and WATER selected; every level starts at 0.
    /// </summary>
    public static void ResetPermanentUpgrades()
    {
        m_luckLevel = 0;
        m_scavengeLevel = 0;
        m_pickupHealthLevel = 0;
        m_pickupShieldLevel = 0;
        m_pickupGoldLevel = 0;
        m_pickupManaLevel = 0;
 
        m_ballistaArrowSpeedLevel = 0;
        m_ballistaArrowRadiusLevel = 0;
        m_ballistaCriticalLevel = 0;
        m_ballistaRateOfFireLevel = 0;
        m_wallHealthLevel = 0;
 
        m_iceUnlocked = true;
        m_fireUnlocked = false;
        m_earthUnlocked = false;
        m_selectedElemental = (int)GROUND_POWER_TYPE.WATER;
 
        m_iceSlowDurationLevel = 0;
        m_iceFreezeChanceLevel = 0;
        m_earthNumOfBouldersLevel = 0;
        m_earthDurationLevel = 0;
        m_fireTrapDurationLevel = 0;
        m_fireBurnDurationLevel = 0;
        m_manaSizeLevel = 0;
        m_manaRechargeLevel = 0;
    }
	
	
    /// <summary>
    /// Runs only when GameManager.DEBUG_ENABLED is set. It reads the "Save" document from
    /// FileManager and overwrites level, xp, current battle, both currencies and most upgrade
    /// levels. Scavenge, the unlock flags and the selected elemental are not touched. Each read
    /// passes 1 or 0 as the third argument of GetAttributeInt.
    /// </summary>
    public static void LoadFromXML()
    {
        if (GameManager.DEBUG_ENABLED)
        {
            XDocument xDoc = FileManager.m_instance.GetFile("Save");
            XElement xSave = XMLHelper.GetElement("save", xDoc);
 
            XElement xElem = XMLHelper.GetElement("player_level", xSave);
            m_playerLevel = XMLHelper.GetAttributeInt(xElem, "level", 1);
 
            xElem = XMLHelper.GetElement("player_xp", xSave);
            m_playerTotalXp = XMLHelper.GetAttributeInt(xElem, "xp", 0);
 
            xElem = XMLHelper.GetElement("current_battle", xSave);
            m_currentBattle = XMLHelper.GetAttributeInt(xElem, "index", 1);
 
            xElem = XMLHelper.GetElement("crystals", xSave);
            m_currencyCrystals = XMLHelper.GetAttributeInt(xElem, "sum", 0);
 
            xElem = XMLHelper.GetElement("gold", xSave);
            m_currencyGold = XMLHelper.GetAttributeInt(xElem, "sum", 0);
 
            xElem = XMLHelper.GetElement("permanent_upgrades", xSave);
 
            m_iceSlowDurationLevel = XMLHelper.GetAttributeInt(xElem, "ice_slow_duration", 0);
            m_iceFreezeChanceLevel = XMLHelper.GetAttributeInt(xElem, "ice_freeze_chance", 0);
            m_fireTrapDurationLevel = XMLHelper.GetAttributeInt(xElem, "fire_trap_duration", 0);
            m_fireBurnDurationLevel = XMLHelper.GetAttributeInt(xElem, "fire_burn_duration", 0);
            m_earthDurationLevel = XMLHelper.GetAttributeInt(xElem, "earth_duration", 0);
            m_earthNumOfBouldersLevel = XMLHelper.GetAttributeInt(xElem, "earth_boulders", 0);
            m_manaSizeLevel = XMLHelper.GetAttributeInt(xElem, "mana_size", 0);
            m_manaRechargeLevel = XMLHelper.GetAttributeInt(xElem, "mana_recharge", 0);
            m_luckLevel = XMLHelper.GetAttributeInt(xElem, "luck", 0);
            m_pickupHealthLevel = XMLHelper.GetAttributeInt(xElem, "pickup_health", 0);
            m_pickupShieldLevel = XMLHelper.GetAttributeInt(xElem, "pickup_shield", 0);
            m_pickupGoldLevel = XMLHelper.GetAttributeInt(xElem, "pickup_gold", 0);
            m_pickupManaLevel = XMLHelper.GetAttributeInt(xElem, "pickup_mana", 0);
            m_ballistaArrowSpeedLevel = XMLHelper.GetAttributeInt(xElem, "ballista_arrow_speed", 0);
            m_ballistaArrowRadiusLevel = XMLHelper.GetAttributeInt(xElem, "ballista_arrow_radius", 0);
            m_ballistaCriticalLevel = XMLHelper.GetAttributeInt(xElem, "ballista_critical", 0);
            m_ballistaRateOfFireLevel = XMLHelper.GetAttributeInt(xElem, "ballista_rate_of_fire", 0);
            m_wallHealthLevel = XMLHelper.GetAttributeInt(xElem, "wall", 0);
        }
    }
 
    /// <summary>
    /// Runs only in debug builds and writes the same element and attribute names that LoadFromXML
    /// reads, so a name changed on one side breaks the round trip.
    /// </summary>
    public static void SaveToXML()
    {
        if (GameManager.DEBUG_ENABLED)
        {
            XDocument xDoc = new XDocument();
            XElement xSave = new XElement("save");
            xDoc.Add(xSave);
 
            XElement xElem = new XElement("player_level");
            XAttribute xAttr = new XAttribute("level", m_playerLevel.ToString());
            xElem.Add(xAttr);
            xSave.Add(xElem);
 
            xElem = new XElement("player_xp");
            xAttr = new XAttribute("xp", m_playerTotalXp.ToString());
            xElem.Add(xAttr);
            xSave.Add(xElem);
 
            xElem = new XElement("current_battle");
            xAttr = new XAttribute("index", m_currentBattle.ToString());
            xElem.Add(xAttr);
            xSave.Add(xElem);
 
            xElem = new XElement("crystals");
            xAttr = new XAttribute("sum", m_currencyCrystals.ToString());
            xElem.Add(xAttr);
            xSave.Add(xElem);
 
            xElem = new XElement("gold");
            xAttr = new XAttribute("sum", m_currencyGold.ToString());
            xElem.Add(xAttr);
            xSave.Add(xElem);
 
            xElem = new XElement("permanent_upgrades");
 
            xAttr = new XAttribute("ice_slow_duration", m_iceSlowDurationLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("ice_freeze_chance", m_iceFreezeChanceLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("fire_trap_duration", m_fireTrapDurationLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("fire_burn_duration", m_fireBurnDurationLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("earth_duration", m_earthDurationLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("earth_boulders", m_earthNumOfBouldersLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("mana_size", m_manaSizeLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("mana_recharge", m_manaRechargeLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("luck", m_luckLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("pickup_health", m_pickupHealthLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("pickup_shield", m_pickupShieldLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("pickup_gold", m_pickupGoldLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("pickup_mana", m_pickupManaLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("ballista_arrow_speed", m_ballistaArrowSpeedLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("ballista_arrow_radius", m_ballistaArrowRadiusLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("ballista_critical", m_ballistaCriticalLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("ballista_rate_of_fire", m_ballistaRateOfFireLevel.ToString());
            xElem.Add(xAttr);
            xAttr = new XAttribute("wall", m_wallHealthLevel.ToString());
            xElem.Add(xAttr);
 
            xSave.Add(xElem);
 
            // Saves under Application.dataPath in Resources/Schemas, not under the persistent data
            // path the binary profile uses.
            xDoc.Save(Application.dataPath + "/Resources/Schemas/Save.xml");
        }
    }
}
