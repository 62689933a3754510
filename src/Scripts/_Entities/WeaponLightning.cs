/*
 * Lightning weapon that pulses splash damage at the aimed point while the player fires, draining
 * ammo with each pulse. FromXML loads audio keys and base stats. Initialize then sets live stats
 * and adds ammo recharged since the last saved opening date, and OnUIMenuShown adds recharge again
 * each time the game screen appears. Fire enters FIRING, and Update emits a pulse every
 * m_pulse_time while ammo covers m_pulse_cost. StopFire, an empty tank or player death moves the
 * weapon away and returns it to IDLE. Each pulse writes the remaining ammo back to PlayerData.
 */
using UnityEngine;
using System;
using System.Xml.Linq;
using System.Globalization;

public class WeaponLightning : GameEntity
{
    private enum WeaponState { IDLE, FIRING }

    /// <summary>
    /// Default number of minutes to recharge from empty to m_base_ammo, used when the XML has no
    /// recharge_duration.
    /// </summary>
    private const int LIGHTNING_RECHARGE_TIME = 1440;

    public string m_audio_idle;
    public string m_audio_start;
    public string m_audio_empty;
    public string m_audio_end;

    #region DEFAULT_XML_VARIABLES
    private float default_base_damage = 10.0F;
    private float default_base_splash_radius = 5.0F;
    private float default_base_pulse_time = 0.1F;
    private float default_base_pulse_cost = 5.0F;
    private float default_base_ammo = 100.0F;
    private float default_base_recharge_duration = LIGHTNING_RECHARGE_TIME;
    #endregion
    public float m_base_damage;
    public float m_base_splash_radius;
    public float m_base_pulse_time;
    public float m_base_pulse_cost;
    public float m_base_ammo;

    public float m_damage;
    public float m_splash_radius;
    public float m_pulse_time;
    public float m_pulse_cost;
    public float m_ammo;
    public float m_recharge_duration;

    public Renderer m_model_renderer;


    private WeaponState state;

    private float m_last_pulse;

    public AudioSource m_loopingAudioSource;    // used to play idle sound
    public AudioSource m_onceAudioSource;

	/// <summary>
	/// Static, so the debug toggle applies to every instance; while it is on, pulses fire even
	/// without enough ammo.
	/// </summary>
	public static bool m_unlimitedMana = false;

    /// <summary>
    /// Start of the current recharge window; OnUIMenuShown measures from here and then resets it.
    /// </summary>
    private DateTime m_initDate;

	/// <summary>
	/// Reads the m_base_* values and m_recharge_duration, so FromXML or the inspector has to set
	/// them first.
	/// </summary>
	public override void Initialize()
	{
		m_pulse_time = m_base_pulse_time;
		m_pulse_cost = m_base_pulse_cost;
		m_ammo = PlayerData.m_lightningAmmo;
		m_splash_radius = m_base_splash_radius;
		m_damage = 7.0F; // HARD CODED UPGRADE =D
		
		state = WeaponState.IDLE;
		
		m_model_renderer = GetComponentInChildren<Renderer>();
		// The model renderer is hidden, and nothing in this class enables it again.
		m_model_renderer.enabled = false;

        if (GameManager.DEBUG_ENABLED)
        {
            Debug.Log(DateTime.Now.ToString());
            Debug.Log(System.DateTime.Parse(PlayerData.m_lastOpeningDate).ToString());
            Debug.Log(DateTime.Now.Subtract(System.DateTime.Parse(PlayerData.m_lastOpeningDate)).TotalMinutes);
        }
		
		m_initDate = DateTime.Now;
		
		// Recharge is elapsed minutes divided by m_recharge_duration, times m_base_ammo, truncated
		// to a whole number: with 1440 and 100, 720 minutes adds 50. A saved date later than now
		// gives a negative amount. The clamp keeps the result between 0 and m_base_ammo.
		m_ammo = m_ammo + (int)(DateTime.Now.Subtract(System.DateTime.Parse (PlayerData.m_lastOpeningDate)).TotalMinutes / m_recharge_duration * m_base_ammo);
		if(m_ammo > m_base_ammo) {
			m_ammo = m_base_ammo;
		} else if (m_ammo < 0) {
			m_ammo = 0;
		}
	}

    private void OnEnable()
    {
        EventManager.OnDebugUnlimitedMana += OnDebugUnlimitedMana;
        EventManager.OnPlayerDied += OnPlayerDied;
        EventManager.OnUIMenuShown += OnUIMenuShown;
        EventManager.OnResetProfile += OnResetProfile;
    }

    private void OnDisable()
    {
        EventManager.OnDebugUnlimitedMana -= OnDebugUnlimitedMana;
        EventManager.OnPlayerDied -= OnPlayerDied;
        EventManager.OnUIMenuShown -= OnUIMenuShown;
        EventManager.OnResetProfile -= OnResetProfile;
    }

	// Update is called once per frame
	void Update () 
	{
		switch (state)
        {
            case WeaponState.FIRING: UpdateStateFiring(); break;
            case WeaponState.IDLE: break;
        }
	}

    void UpdateStateFiring()
    {
        // Pulses are paced by Time.time. With pulse time 0.1 and cost 5, 100 ammo lasts 20 pulses,
        // about 2 seconds of firing.
        if(Time.time > m_last_pulse + m_pulse_time)
		{
			if(m_ammo >= m_pulse_cost || m_unlimitedMana)
			{
                m_ammo -= m_pulse_cost;
				PlayerData.m_lightningAmmo = m_ammo;
				m_last_pulse = Time.time;
				// Damage is delivered through this event at the weapon's position with the splash
				// radius. The second event reports the remaining ammo and the pulse time.
				EventManager.RaiseOnPlayerProjectileHit(transform.position, m_splash_radius, m_damage, DamageType.LIGHTNING);
				EventManager.RaiseOnLightningUsed(m_ammo, m_pulse_time);
			}
			else
			{
				// Running dry ends firing and plays the end sound.
				ToggleInactive();
			}
		}
    }

    public bool Fire(Vector3 point)
    {
        if (m_ammo >= m_pulse_cost || m_unlimitedMana)
        {
            // Only the first call starts the sounds and FIRING. Later calls while firing just move
            // the weapon to the new point, so callers can call Fire every frame.
            if (state == WeaponState.IDLE)
            {
                ToggleActive();
            }
            transform.position = point;
            return true;
        }
        else
        {
            // With too little ammo, plays the empty sound and returns false without changing
            // state.
            SoundManager.PlaySound(m_onceAudioSource, m_audio_empty, false, false, 0.0f);
        }
        return false;
    }

    public void StopFire()
    {
        ToggleInactive();
    }
	
	void ToggleActive()
	{
        SoundManager.PlaySound(m_onceAudioSource, m_audio_start, false, false);
        SoundManager.PlaySound(m_loopingAudioSource, m_audio_idle, true, false, 0.3f);

		state = WeaponState.FIRING;
	}
	
	void ToggleInactive( bool playSound = true )
	{
        // Does nothing when already idle, so repeated stops play no extra end sound.
        if (state != WeaponState.IDLE) 
        {
            // Parks the weapon far away from play while idle.
            transform.position = new Vector3(-999, -999, -999);
            SoundManager.StopSound(m_onceAudioSource);
            SoundManager.StopSound(m_loopingAudioSource);

            if (playSound) SoundManager.PlaySound(m_onceAudioSource, m_audio_end, false, false);
            state = WeaponState.IDLE;
        }
    }

    public bool FromXML( XElement xml )
    {
        // Each audio key falls back to "Undefined" when its element is missing.
        XElement subElement = XMLHelper.GetElement("audio/idle", xml);
        if (subElement != null) { m_audio_idle = subElement.Value; }
        else { m_audio_idle = "Undefined"; }

        subElement = XMLHelper.GetElement("audio/start", xml);
        if (subElement != null) { m_audio_start = subElement.Value; }
        else { m_audio_start = "Undefined"; }

        subElement = XMLHelper.GetElement("audio/end", xml);
        if (subElement != null) { m_audio_end = subElement.Value; }
        else { m_audio_end = "Undefined"; }

        subElement = XMLHelper.GetElement("audio/empty", xml);
        if (subElement != null) { m_audio_empty = subElement.Value; }
        else { m_audio_empty = "Undefined"; }

        // Numbers are parsed with the invariant culture, so '.' is the decimal separator whatever
        // the device locale. A missing or unparsable value takes the default, and the method
        // returns true in every case.
        subElement = XMLHelper.GetElement("ammo", xml);
        if (subElement == null) { m_base_ammo = default_base_ammo; }
        else if (!float.TryParse(subElement.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out m_base_ammo)) { m_base_ammo = default_base_ammo; }

        subElement = XMLHelper.GetElement("radius", xml);
        if (subElement == null) { m_base_splash_radius = default_base_splash_radius; }
        else if (!float.TryParse(subElement.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out m_base_splash_radius)) { m_base_splash_radius = default_base_splash_radius; }

        subElement = XMLHelper.GetElement("damage", xml);
        if (subElement == null) { m_base_damage = default_base_damage; }
        else if (!float.TryParse(subElement.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out m_base_damage)) { m_base_damage = default_base_damage; }

        subElement = XMLHelper.GetElement("pulsetime", xml);
        if (subElement == null) { m_base_pulse_time = default_base_pulse_time; }
        else if (!float.TryParse(subElement.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out m_base_pulse_time)) { m_base_pulse_time = default_base_pulse_time; }

        subElement = XMLHelper.GetElement("pulsecost", xml);
        if (subElement == null) { m_base_pulse_cost = default_base_pulse_cost; }
        else if (!float.TryParse(subElement.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out m_base_pulse_cost)) { m_base_pulse_cost = default_base_pulse_cost; }
        //recharge time
        subElement = XMLHelper.GetElement("recharge_duration", xml);
        if (subElement == null) { m_recharge_duration = default_base_recharge_duration; }
        else if (!float.TryParse(subElement.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out m_recharge_duration)) { m_recharge_duration = default_base_recharge_duration; }

        return true;
    }
	
	#region EVENT_HANDLERS
    void OnPlayerDied()
    {
        ToggleInactive(false);
    }
	
	void OnDebugUnlimitedMana()
	{
		m_unlimitedMana = !m_unlimitedMana;
	}
	#endregion

	/// <summary>
	/// Refills to m_base_ammo and saves that value to PlayerData.
	/// </summary>
	public void Fill() 
	{
		m_ammo = m_base_ammo;
        PlayerData.m_lightningAmmo = m_ammo;
	}

	public bool IsFull() 
	{
		return (m_ammo >= m_base_ammo) ? true : false;
	}

    public void OnUIMenuShown(MenuScreen screen)
    {
        if (screen.name == "ScreenGame")
		{
			// Unlike Initialize, this keeps fractional ammo; 144 minutes with 1440 and 100 adds
			// 10. Resetting m_initDate afterwards stops the same minutes from being counted twice.
			m_ammo = m_ammo + (float)(DateTime.Now.Subtract(m_initDate).TotalMinutes / m_recharge_duration * m_base_ammo);
			m_initDate = DateTime.Now;
			
			if(m_ammo > m_base_ammo) {
				m_ammo = m_base_ammo;
			} else if (m_ammo < 0) {
				m_ammo = 0;
			}
		}
    }

    public void OnResetProfile()
    {
        // Clears only the in-memory ammo.
        m_ammo = 0;
    }
}
