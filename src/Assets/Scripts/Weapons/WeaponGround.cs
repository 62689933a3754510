/*
 * Runs the player's elemental ground weapon: a mana pool that Fill and ChangeAmmoAmount change,
 * and Fire, which spends mana to launch a pooled projectile of the current element. FromXML loads
 * per-level mana capacity, recharge multipliers and the shot cost. Initialize then takes the
 * element properties from PropertiesManager and starts with empty mana. Capacity is always looked
 * up in m_baseAmmo by PlayerData.m_manaSizeLevel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Globalization;

public class WeaponGround : GameEntity 
{
	private const string SOUND_ID_NO_MANA = "NOT_ENOUGH_MANA";
	/// <summary>
	/// Static, so the debug toggle applies to every instance.
	/// </summary>
	public static bool m_unlimitedMana = false;

	private GroundProjectileWaterProperties m_waterProperties;
	private GroundProjectileEarthProperties m_earthProperties;
	/// <summary>
	/// Wind is the only element built here rather than read from PropertiesManager.
	/// </summary>
	private GroundProjectileWindProperties m_windProperties = new GroundProjectileWindProperties();
	private GroundProjectileFireProperties m_fireProperties;

	public float m_baseCost;
	public List<float> m_baseAmmo;
	public List<float> m_baseRecharge;

	private float m_ammo;
	public float m_cost;
	private GROUND_POWER_TYPE m_currentType;

	/// <summary>
	/// Sets the element directly, without writing PlayerData the way the currentType setter does.
	/// </summary>
	public void Initialize(GROUND_POWER_TYPE selected)
	{
		m_waterProperties = (GroundProjectileWaterProperties)PropertiesManager.m_permanent.GetProperty("water");
		m_fireProperties = (GroundProjectileFireProperties)PropertiesManager.m_permanent.GetProperty("fire");
		m_earthProperties = (GroundProjectileEarthProperties)PropertiesManager.m_permanent.GetProperty("earth");

		m_ammo = 0.0f;
		m_cost = m_baseCost;
		m_currentType = selected;
	}

	public GroundProjectileEarthProperties EarthProperties { get { return m_earthProperties; } }
	public GroundProjectileFireProperties FireProperties { get { return m_fireProperties; } }
	public GroundProjectileWaterProperties WaterProperties { get { return m_waterProperties; } }
	public GroundProjectileWindProperties WindProperties { get { return m_windProperties; } }

	private void OnEnable()
	{
		EventManager.OnDebugChangeGroundWeapon += OnDebugChangeGroundWeapon;
		EventManager.OnDebugUnlimitedMana += OnDebugUnlimitedMana;
	}

	private void OnDisable()
	{
		EventManager.OnDebugChangeGroundWeapon -= OnDebugChangeGroundWeapon;
		EventManager.OnDebugUnlimitedMana -= OnDebugUnlimitedMana;
	}

	public bool Fire(Vector3 start, Vector3 end)
	{
		// Unlimited mana skips only this check; a successful shot still takes off m_cost.
		if (m_ammo >= m_cost || m_unlimitedMana == true)
		{
			// Both events report the mana from before this shot's cost is taken.
			EventManager.RaiseOnPlayerElementalFired(m_ammo, m_currentType);
			EventManager.RaiseOnPlayerManaValue(m_ammo);

			// The result becomes the projectile's spawn x, with y and z at zero.
			float start_x = MathEx.IntersectZ(start, end, 0.0f);
			WeaponGroundProjectile projectile = null;

			switch (m_currentType)
			{
				case GROUND_POWER_TYPE.EARTH:
				// Any element not listed falls through to earth; WIND leaves projectile null, so
				// Fire returns false and spends nothing.
				default:
					projectile = ResourcePool.GetResource(m_earthProperties.model) as WeaponGroundProjectileEarth;
					projectile.FromProperties(m_earthProperties, new Vector3(start_x, 0.0f, 0.0f));
					break;
				case GROUND_POWER_TYPE.WATER:
					projectile = ResourcePool.GetResource(m_waterProperties.model) as WeaponGroundProjectileWater;
					projectile.FromProperties(m_waterProperties, new Vector3(start_x, 0.0f, 0.0f));
					break;
				case GROUND_POWER_TYPE.WIND:
					break;
				case GROUND_POWER_TYPE.FIRE:
					projectile = ResourcePool.GetResource(m_fireProperties.model) as WeaponGroundProjectileFire;
					projectile.FromProperties(m_fireProperties, new Vector3(start_x, 0.0f, 0.0f));
					break;
            }

			// Mana is spent only when the projectile accepts the release.
			if (projectile != null && projectile.ReleaseProjectile(start, end) == true)
			{
				ChangeAmmoAmount(-m_cost);
				return true;
			}
			else
			{
				return false;
            }
		}
		else
		{
			SoundManager.PlaySound(audio, SOUND_ID_NO_MANA, false, false, 0.0f);
			EventManager.RaiseOnNotEnoughMana(m_ammo);
		}

		return false;
	}

	// other

	public bool FromXML(XElement xml)
	{
		m_baseAmmo = new List<float>();
		m_baseRecharge = new List<float>();
		
		// get mana_capacity
		XElement element = XMLHelper.GetElement("mana_capacity", xml);
		IEnumerable<XElement> children = XMLHelper.GetElements("level", element);
		foreach (XElement item in children)
			m_baseAmmo.Add(XMLHelper.GetAttributeFloat(item, "capacity", 0.0f));
			
		// get recharge
		element = XMLHelper.GetElement("recharge", xml);
		children = XMLHelper.GetElements("level", element);
		foreach (XElement item in children)
			m_baseRecharge.Add(XMLHelper.GetAttributeFloat(item, "multiplier", 0.0f));
			
		// get cost
		element = XMLHelper.GetElement("cost", xml);
		// Parsed with the invariant culture, so "12.5" reads as 12.5 in any locale; text that
		// fails to parse gives 60.
		if (float.TryParse(element.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out m_baseCost) == false)
			m_baseCost = 60.0f;

		return true;
	}

	/// <summary>
	/// Cycles WATER to FIRE to EARTH to WATER; WIND stays unchanged but is still reported.
	/// </summary>
	private void OnDebugChangeGroundWeapon(GROUND_POWER_TYPE current)
	{
		switch (current)
		{
			case GROUND_POWER_TYPE.WATER :
				m_currentType = GROUND_POWER_TYPE.FIRE;
				break;
			case GROUND_POWER_TYPE.FIRE :
				m_currentType = GROUND_POWER_TYPE.EARTH;
				break;
			case GROUND_POWER_TYPE.EARTH :
				m_currentType = GROUND_POWER_TYPE.WATER;
				break;
        }

		EventManager.RaiseOnDebugChangeGroundWeaponSuccess(m_currentType);
	}

	private void OnDebugUnlimitedMana()
	{
		m_unlimitedMana = !m_unlimitedMana;
	}

	public void Fill()
	{
		m_ammo = m_baseAmmo[PlayerData.m_manaSizeLevel];
		EventManager.RaiseOnPlayerManaValue(m_ammo);
	}

	public void EmptyAmmo()
	{
		m_ammo = 0.0f;
	}

	/// <summary>
	/// Only the upper end is capped: capacity 100, ammo 90 and change +20 give 100, while negative
	/// changes have no floor.
	/// </summary>
	public void ChangeAmmoAmount(float change)
	{
		m_ammo += change;

		if (m_ammo > m_baseAmmo[PlayerData.m_manaSizeLevel])
			m_ammo = m_baseAmmo[PlayerData.m_manaSizeLevel];

		EventManager.RaiseOnPlayerManaValue(m_ammo);
	}

	/// <summary>
	/// Full means at or above the capacity for the current mana level.
	/// </summary>
	public bool IsFull()
	{
		if (m_ammo >= m_baseAmmo[PlayerData.m_manaSizeLevel])
			return true;
		else
			return false;
	}

	// properties
	public float ammo { get { return m_ammo; } }
	/// <summary>
	/// Setting this also stores the element's integer value in PlayerData.m_selectedElemental.
	/// </summary>
	public GROUND_POWER_TYPE currentType 
	{ 
		get { return m_currentType; }
		set 
		{
			m_currentType = value;
			PlayerData.m_selectedElemental = (int)m_currentType;
		}
	}
}
