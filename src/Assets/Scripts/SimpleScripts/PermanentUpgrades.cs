/*
 * Defines per-level modifier tables for permanent player upgrades and a registry that loads them.
 * The five pickup and scavenge classes share the same logic: a comma-separated list of
 * invariant-culture floats becomes one modifier per level, m_levelsNum is set to the count, and
 * GetModifier returns 0 past the last level. PermanentUpgradesProperties fills a static dictionary
 * keyed by tag in its constructor. FromXml then feeds each entry its sub-element from the
 * "Player/Player" file through FileManager. Construction must come before FromXml or any lookup,
 * and lookups with an unknown tag throw KeyNotFoundException.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using UnityEngine;
using System;

public class PlayerPermanentUpgradePickupGoldProperties : BasePermanentUpgradeProperties
{
	float[] m_upgradeModifiers;
	public PlayerPermanentUpgradePickupGoldProperties ()
	{
		m_tag = "pickup_gold";
	}
	
	public override void FromXml(XElement xml)
	{
		// A null element, for example a missing node, leaves the modifier array and level count as
		// they were.
		if( xml != null ) {
			string[] modifierStrings = xml.Value.Split (',');
			m_upgradeModifiers = new float[modifierStrings.Length];
			for( int i = 0; i < modifierStrings.Length; ++i ) {
				// float.Parse with InvariantCulture throws on any malformed entry; "0.1,0.25,0.5"
				// gives three levels with these modifiers.
				m_upgradeModifiers[i] = float.Parse (modifierStrings[i], CultureInfo.InvariantCulture);
			}
			m_levelsNum = m_upgradeModifiers.Length;
		}
	}

	public override float GetModifier (int place)
	{
		// With three levels, places 0 to 2 return the stored modifiers and place 3 or higher
		// returns 0.
		if( place < m_levelsNum ) {
			return m_upgradeModifiers[place];
		} else {
			return 0;
		}
	}
}

public class PlayerPermanentUpgradePickupHealthProperties : BasePermanentUpgradeProperties
{
	float[] m_upgradeModifiers;
	public PlayerPermanentUpgradePickupHealthProperties ()
	{
		m_tag = "pickup_health";
	}
	
	public override void FromXml(XElement xml)
	{
		if( xml != null ) {
			string[] modifierStrings = xml.Value.Split (',');
			m_upgradeModifiers = new float[modifierStrings.Length];
			for( int i = 0; i < modifierStrings.Length; ++i ) {
				m_upgradeModifiers[i] = float.Parse (modifierStrings[i], CultureInfo.InvariantCulture);
			}
			m_levelsNum = m_upgradeModifiers.Length;
		}
	}

	public override float GetModifier (int place)
	{
		if( place < m_levelsNum ) {
			return m_upgradeModifiers[place];
		} else {
			return 0;
		}
	}
}

public class PlayerPermanentUpgradePickupManaProperties : BasePermanentUpgradeProperties
{
	float[] m_upgradeModifiers;
	public PlayerPermanentUpgradePickupManaProperties ()
	{
		m_tag = "pickup_mana";
	}
	
	public override void FromXml(XElement xml)
	{
		if( xml != null ) {
			string[] modifierStrings = xml.Value.Split (',');
			m_upgradeModifiers = new float[modifierStrings.Length];
			for( int i = 0; i < modifierStrings.Length; ++i ) {
				m_upgradeModifiers[i] = float.Parse (modifierStrings[i], CultureInfo.InvariantCulture);
			}
			m_levelsNum = m_upgradeModifiers.Length;
		}
	}

	public override float GetModifier (int place)
	{
		if( place < m_levelsNum ) {
			return m_upgradeModifiers[place];
		} else {
			return 0;
		}
	}
}

public class PlayerPermanentUpgradePickupShieldProperties : BasePermanentUpgradeProperties
{
	float[] m_upgradeModifiers;
	public PlayerPermanentUpgradePickupShieldProperties ()
	{
		m_tag = "pickup_shield";
	}
	
	public override void FromXml(XElement xml)
	{
		if( xml != null ) {
			string[] modifierStrings = xml.Value.Split (',');
			m_upgradeModifiers = new float[modifierStrings.Length];
			for( int i = 0; i < modifierStrings.Length; ++i ) {
				m_upgradeModifiers[i] = float.Parse (modifierStrings[i], CultureInfo.InvariantCulture);
			}
			m_levelsNum = m_upgradeModifiers.Length;
		}
	}

	public override float GetModifier (int place)
	{
		if( place < m_levelsNum ) {
			return m_upgradeModifiers[place];
		} else {
			return 0;
		}
	}
}

public class PlayerPermanentUpgradeScavengeProperties : BasePermanentUpgradeProperties
{
	float[] m_upgradeModifiers;
	public PlayerPermanentUpgradeScavengeProperties ()
	{
		m_tag = "scavenge";
	}
	
	public override void FromXml(XElement xml)
	{
		if( xml != null ) {
			string[] modifierStrings = xml.Value.Split (',');
			m_upgradeModifiers = new float[modifierStrings.Length];
			for( int i = 0; i < modifierStrings.Length; ++i ) {
				m_upgradeModifiers[i] = float.Parse (modifierStrings[i], CultureInfo.InvariantCulture);
			}
			m_levelsNum = m_upgradeModifiers.Length;
		}
	}

	public override float GetModifier (int place)
	{
		if( place < m_levelsNum ) {
			return m_upgradeModifiers[place];
		} else {
			return 0;
		}
	}
}

//*************
// Permanent Upgrades
//*************
public class PermanentUpgradesProperties
{
	public const string FIRE_TAG = "fire";
	public const string WATER_TAG = "water";
	public const string EARTH_TAG = "earth";
	public const string LUCK_TAG = "luck";
	public const string SCAVENGE_TAG = "scavenge";
	public const string PICKUP_HEALTH_TAG = "pickup_health";
	public const string PICKUP_SHIELD_TAG = "pickup_shield";
	public const string PICKUP_GOLD_TAG = "pickup_gold";
	public const string PICKUP_MANA_TAG = "pickup_mana";

	/// <summary>
	/// Static, so it is shared by all instances; each constructor call replaces it with a fresh
	/// dictionary of new, unloaded property objects.
	/// </summary>
	static Dictionary<string, BasePermanentUpgradeProperties> m_properties;
	
	public PermanentUpgradesProperties ()
	{
		m_properties = new Dictionary<string, BasePermanentUpgradeProperties> ();
		m_properties.Add (FIRE_TAG, new GroundProjectileFireProperties ());
		m_properties.Add (WATER_TAG, new GroundProjectileWaterProperties ());
		m_properties.Add (EARTH_TAG, new GroundProjectileEarthProperties ());
		m_properties.Add (LUCK_TAG, new PlayerPermanentUpgradeLuckProperties ());
		m_properties.Add (SCAVENGE_TAG, new PlayerPermanentUpgradeScavengeProperties ());
		m_properties.Add (PICKUP_HEALTH_TAG, new PlayerPermanentUpgradePickupHealthProperties ());
		m_properties.Add (PICKUP_SHIELD_TAG, new PlayerPermanentUpgradePickupShieldProperties ());
		m_properties.Add (PICKUP_GOLD_TAG, new PlayerPermanentUpgradePickupGoldProperties ());
		m_properties.Add (PICKUP_MANA_TAG, new PlayerPermanentUpgradePickupManaProperties ());
	}

	public void FromXml (XElement xml)
	{
		// The path prefix is chosen by the object's own tag, while the element name appended to it
		// comes from the dictionary key.
		foreach (KeyValuePair<string, BasePermanentUpgradeProperties> pair in m_properties) {
			string prefix = string.Empty;
			switch (pair.Value.tag) {
			case FIRE_TAG:
			case WATER_TAG:
			case EARTH_TAG:
				// The fire, water and earth entries are read from under player/ground, all other
				// listed tags from player/permanent_upgrades.
				prefix ="player/ground/";
				break;
			case LUCK_TAG:
			case SCAVENGE_TAG:
			case PICKUP_HEALTH_TAG:
			case PICKUP_SHIELD_TAG:
			case PICKUP_MANA_TAG:
			case PICKUP_GOLD_TAG:
				prefix ="player/permanent_upgrades/";
				break;
			}
			// The player file is requested again for each entry, so FileManager.m_instance must
			// already exist when FromXml runs.
			XDocument file = FileManager.m_instance.GetFile ("Player/Player");
			XElement subXml = XMLHelper.GetElement (prefix + pair.Key, file);
			pair.Value.FromXml (subXml);
		}
	}

	public int GetNumOfUpgrades (string tag)
	{
		// Dictionary indexer: an unknown tag throws KeyNotFoundException instead of returning 0.
		return m_properties [tag].LevelsNum;
	}

	public BasePermanentUpgradeProperties GetProperty (string tag)
	{
		return m_properties [tag];
	}

	/************************
	 * Checks if the specified element of Player's Upgrade Tree is maxed
	 * 
	 * @param tag a string hash key of the property we need to check for
	 * @param level a number of current upgrade
	 * 
	 * @return a bool indicating if that upgrade is maxed 
	 **********************/
	public bool CheckIfMaxLevel (string tag, int level)
	{
		// Levels are zero-based: with 4 levels only level 3 counts as maxed, and any other value,
		// including one past it, returns false.
		if( level == m_properties [tag].LevelsNum - 1 ) {
			return true;
		} else {
			return false;
		}
	}
}
