/*
 * Keeps static caches of enemy and wave properties keyed by the name they were loaded with, and
 * hands other property files to the managers that parse them. The static constructor runs on first
 * use of the class. It creates the permanent-upgrade properties and subscribes to
 * OnPlayerStatUpgradeSuccess. A luck upgrade then shifts the pickup probability of each loaded
 * wave that contains an enemy with a pickup.
 */
using System.IO;
using System.Collections.Generic;

using UnityEngine;

using System.Xml.Linq;

public static class PropertiesManager
{
    private static Dictionary<string, EnemyProperties> enemy = new Dictionary<string, EnemyProperties>();
    private static Dictionary<string, WaveProperties> wave = new Dictionary<string, WaveProperties>();

    public static readonly PermanentUpgradesProperties m_permanent;

    static PropertiesManager()
    {
        m_permanent = new PermanentUpgradesProperties();
        EventManager.OnPlayerStatUpgradeSuccess += OnPlayerStatUpgradeSuccess;
    }

    /// <summary>
    /// Throws KeyNotFoundException for an enemy that has not been loaded. GetWaveProperties instead
    /// logs and returns null.
    /// </summary>
    public static EnemyProperties GetEnemyProperties(string enemyID)
    {
        return enemy[enemyID];
    }
    public static WaveProperties GetWaveProperties(string waveID)
    {
        try{
          return wave[waveID];
        }
        catch(System.Exception e)
        {
          if( GameManager.DEBUG_ENABLED ) Debug.Log(e);
        }      
        return null;
    }

    /*
     * Loading from File
     */

    public static void LoadEnemyProperties(string filename)
    {
        EnemyProperties properties;
        if (!enemy.TryGetValue(filename, out properties))
        {
            // The entry is stored before the file is parsed and is never replaced, so a name
            // already present is not read again until ClearProperties. Enemy files come from the
            // Enemies/ folder, while wave files use the name as a full path.
            enemy[filename] = new EnemyProperties();
            enemy[filename].FromXML(FileManager.m_instance.GetFile("Enemies/" + filename));
        }
    }

    public static void LoadWaveProperties(string filename)
    {
        WaveProperties properties;
        if (!wave.TryGetValue(filename, out properties))
        {
            wave[filename] = new WaveProperties();
            wave [filename].FromXML (FileManager.m_instance.GetFile(filename));
        }
    }

    // It is a direct  manipulation over enemies probabilities to spawn items
    public static void ApplyLuckToWaves()
    {
        // Every enemy in a loaded wave must itself be loaded, since GetEnemyProperties throws
        // otherwise.
        foreach (var wave in wave) {
            foreach (var enemy in wave.Value.m_enemies) {
                if (GetEnemyProperties(enemy.m_enemyID).m_has_pickup) {
                    float currentWaveLuck = wave.Value.m_probability;
                    int playerLuck = PlayerData.m_luckLevel;

                    // Swaps the previous luck level's modifier for the current one's. With
                    // modifiers 0.05 at level 1 and 0.08 at level 2, a probability of 0.35 at luck
                    // 2 becomes 0.38. The break below applies the change once per wave even when
                    // several enemies carry pickups.
                    currentWaveLuck -= m_permanent.GetProperty("luck").GetModifier(playerLuck-1);
                    wave.Value.m_probability = currentWaveLuck + m_permanent.GetProperty("luck").GetModifier(PlayerData.m_luckLevel);
                    break;
                }

            }
        }
    }

    public static void LoadPermanentUpgradesProperties(string fileName)
    {
        m_permanent.FromXml(FileManager.m_instance.GetFile(fileName).Root);
    }

    public static void LoadExperienceProperties(string fileName)
    {
        XDocument doc = FileManager.m_instance.GetFile(fileName);
        ExperienceManager.Init(doc);
    }

    public static void LoadGoldMultiplierProperties(string fileName)
    {
        XDocument doc = FileManager.m_instance.GetFile(fileName);
        GoldMultiplierManager.Init(doc);
    }

    public static void LoadScoresProperties(string fileName)
    {
        XDocument doc = FileManager.m_instance.GetFile(fileName);
        ScoreManager.Init(doc);
    }

    public static void LoadTiLiXiaoHaoProperties(string fileName)
    {
        XDocument doc = FileManager.m_instance.GetFile(fileName);
        TiLiManager.Init(doc);
    }


    /*
     * Clearing out memory
     */

    public static void ClearProperties()
    {
        // Empties only the enemy and wave caches; m_permanent and the other managers keep their
        // data.
        enemy.Clear();
        wave.Clear();
    }

    private static void OnPlayerStatUpgradeSuccess(UpgradeStat type)
    {
        if ( type == UpgradeStat.LUCK )
        {
            ApplyLuckToWaves();
        }
    } //OnPlayerStatUpgradeSuccess()

}
