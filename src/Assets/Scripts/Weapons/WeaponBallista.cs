/*
 * Drives a player ballista as a four-state machine run from Update. Fire queues a target marker,
 * IDLE works out an aim rotation for it, ROTATING turns toward it and releases the hooked arrow,
 * FIRING starts a reload, and RELOADING waits the level's reload time before hooking a new arrow
 * and going back to IDLE. FromXML must run first, because it fills the per-level lists that
 * Initialize, HookProjectile and the reload timer index with the PlayerData upgrade levels.
 * HookProjectile must have put an arrow in m_arrow before a queued marker is processed, because
 * IDLE and ROTATING both read it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;

public class WeaponBallista : GameEntity 
{
	/// <summary>
	/// IDLE, ROTATING, FIRING, RELOADING is the normal cycle for one shot; Fire can send ROTATING
	/// back to IDLE so the aim is worked out again.
	/// </summary>
	public enum WEAPON_STATE
	{
		IDLE = 0,
		ROTATING,
		FIRING,
		RELOADING
	};

	private const float ARROW_DAMAGE = 10.0f;
	/// <summary>
	/// At 60 frames per second this allows about 3.3 degrees of turn per frame.
	/// </summary>
	private const float ROTATION_SPEED = 200.0f; // deg/s
	/// <summary>
	/// Only Fire's non-reloading branch reads this; the reloading branch keeps the same one-marker
	/// limit by moving an existing marker instead of adding one.
	/// </summary>
	private const int QUEUE_SIZE = 1;
	private string m_vfxMarker = "Weapons/Ballista/Effects/Marker";

	public string m_audioFire;
	public string m_audioArrowFlying;
	public string m_audioArrowHit;
	public string m_audioReloadStart;
	public string m_audioReloadEnd;
	public string m_audioNotReady;

	// Critical shot
	public string m_criticalReloadSound;
	public string m_criticalHitSound;
	private float m_criticalDamage = 30.0f;
	private float m_criticalRadius = 3.0f;

	/// <summary>
	/// Per-level lists that FromXML fills in document order; each is indexed by a PlayerData
	/// upgrade level, so a level past the end of its list throws on access.
	/// </summary>
	private List<string> m_modelsArc;
	private List<string> m_modelsBody;
	private List<string> m_modelsString;
	private List<string> m_modelsArrow;
	private List<string> m_modelsEffect;

	private string m_criticalEffect;
	private string m_criticalArrow;

	private Transform m_locatorArrow;

	private GameEntity m_partArc;
	private GameEntity m_partBody;
	private GameEntity m_partString;

	/// <summary>
	/// These run parallel to the model lists: m_rateOfFireBase holds reload seconds,
	/// m_criticalChance a percent compared against 0..99, and the other two hold the arrow's splash
	/// radius and base flight speed.
	/// </summary>
	private List<float> m_rateOfFireBase;
	private List<float> m_criticalChance;
	private List<float> m_arrowBlastRadiusBase;
	private List<float> m_arrowSpeedBase;

	private Quaternion m_rotateTarget;
	private Vector3 m_currentTarget;
	private WeaponBallistaProjectile m_arrow;
	/// <summary>
	/// Markers come from the resource pool, and each removal here deactivates the marker before
	/// dropping it.
	/// </summary>
	private List<GameEntity> m_queuedMarkers;

	/// <summary>
	/// This is false for the first hook after Initialize or ResetWeapon, so that arrow is never
	/// critical; HookProjectile then sets it to true.
	/// </summary>
	private bool m_criticalAllowed;

	public WEAPON_STATE m_state;
	/// <summary>
	/// Holds the Time.time at which the current reload began.
	/// </summary>
	private float m_timer;

	/// <summary>
	/// Old markers and parts are deactivated before new ones are fetched, so running this again, as
	/// the debug upgrade handler does, leaves no stale objects active. It neither hooks an arrow
	/// nor clears m_arrow.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		// create queued shot markers
		if (m_queuedMarkers != null)
		{
			foreach (var marker in m_queuedMarkers)
				marker.SetInactive();
			m_queuedMarkers.Clear();
		}
		m_queuedMarkers = new List<GameEntity>();

		m_state = WEAPON_STATE.IDLE;

		// create ballista in pool
		if (m_partArc != null)
		{
			// The three parts are always fetched together, so a non-null arc means the body and
			// string are set too.
			m_partArc.SetInactive();
			m_partBody.SetInactive();
			m_partString.SetInactive();
		}

		// keep inside weapon
		m_partArc = ResourcePool.GetResource(m_modelsArc[PlayerData.m_ballistaRateOfFireLevel]);
		m_partArc.transform.parent = this.transform;
		m_partArc.transform.localPosition = Vector3.zero;
		m_partArc.transform.localRotation = new Quaternion(0,0,0,0);

		m_partBody = ResourcePool.GetResource(m_modelsBody[PlayerData.m_ballistaCriticalLevel]);
		m_partBody.transform.parent = this.transform;
		m_partBody.transform.localPosition = Vector3.zero;
		m_partBody.transform.localRotation = new Quaternion(0,0,0,0);

		m_partString = ResourcePool.GetResource(m_modelsString[PlayerData.m_ballistaArrowSpeedLevel]);
		m_partString.transform.parent = this.transform;
		m_partString.transform.localPosition = Vector3.zero;
		m_partString.transform.localRotation = new Quaternion(0,0,0,0);

		// set position
		Transform loc = GameObject.Find("locator_balista").transform;
		transform.position = loc.position;
		transform.rotation = loc.rotation;

		// get arrow locator
		m_locatorArrow = UnityEx.FindChild(this.transform, "loc_Arrow", false);	

		// normal shot
		m_criticalAllowed = false;

		// play animation on string
		m_partString.m_animation.Play("pull");
	}

	private void Update()
	{
		switch (m_state)
		{
			case WEAPON_STATE.IDLE:
				UpdateStateIdle();
				break;
			case WEAPON_STATE.ROTATING:
 				UpdateStateRotating();
				break;
			case WEAPON_STATE.FIRING:
				UpdateStateFiring();
				break;
			case WEAPON_STATE.RELOADING:
				UpdateStateReloading();
				break;
		}
	}

	private void UpdateStateIdle()
	{
		// waiting for fire direction
		if (m_queuedMarkers.Count > 0)
		{
			m_currentTarget = m_queuedMarkers[0].transform.position;
			// If no rotation at the current arrow speed reaches the marker, the speed goes up by 1
			// and the check repeats next frame, so each unit of missing speed costs one frame. The
			// raised speed stays on this arrow, and ReleaseProjectile uses it.
			if (MathEx.CalculateRotationToHit(m_locatorArrow.position, m_currentTarget, m_arrow.m_flight_speed, false, out m_rotateTarget) == false)
			{
				if (GameManager.DEBUG_ENABLED == true)
					EventManager.RaiseOnDebugLog("Insufficient velocity to hit target");
				m_arrow.m_flight_speed += 1;
				return;
			}
			m_state = WEAPON_STATE.ROTATING;
		}
	}

	private void UpdateStateRotating()
	{
		// if transform differs from roate target, rotate
		Quaternion rotateTemp = Quaternion.RotateTowards(this.transform.rotation, m_rotateTarget, ROTATION_SPEED * Time.deltaTime);
		// The step is worked out first but applied only while more than half a degree remains;
		// within 0.5 degrees the arrow fires from the current rotation without snapping to the
		// exact target.
		if (Quaternion.Angle(m_rotateTarget, transform.rotation) > 0.50f)
		{
			transform.rotation = rotateTemp;
		}
		else
		{
			// rotated, release arrow
			FireProjectile();
			m_state = WEAPON_STATE.FIRING;
		}
	}

	/// <summary>
	/// FIRING lasts one frame: the next Update goes straight into reloading.
	/// </summary>
	private void UpdateStateFiring()
	{
		Reload();
	}

	private void UpdateStateReloading()
	{
		// Example: a 2.0 s reload started at Time.time 10.0 ends on the first frame after 12.0.
		if (Time.time > m_timer + m_rateOfFireBase[PlayerData.m_ballistaRateOfFireLevel])
		{
			m_state = WEAPON_STATE.IDLE;
			// IDLE is set and the new arrow hooked in the same frame, so the next IDLE update
			// already has m_arrow.
			HookProjectile();
		}
	}

	/// <summary>
	/// Starts the reload timer and replays the pull animation scaled to last the whole reload:
	/// speed = clip length / reload time, so a 1 s clip with a 2 s reload plays at 0.5.
	/// </summary>
	public void Reload()
	{
		m_state = WEAPON_STATE.RELOADING;
		m_timer = Time.time;
		EventManager.RaiseOnPlayerBallistaReload();

		// reload string
		m_partString.m_animation["pull"].speed = (m_partString.m_animation["pull"].length / m_rateOfFireBase[PlayerData.m_ballistaRateOfFireLevel]);
		m_partString.m_animation.Play("pull");;
	}

	/// <summary>
	/// Only the state changes; no arrow is hooked and the string animation does not restart, so
	/// m_arrow must already be set before a marker is processed.
	/// </summary>
	public void ImmidiateReload()
	{
		m_state = WEAPON_STATE.IDLE;
	}

	/// <summary>
	/// Returns true only when a new marker is queued while not reloading; moving an existing
	/// marker, or any call during a reload, returns false.
	/// </summary>
	public bool Fire(Vector3 target)
	{
		// if not reloading
		if (m_state != WEAPON_STATE.RELOADING)
		{
			// check if wanted to fire at once
			if (m_queuedMarkers.Count < QUEUE_SIZE)
			{
				GameEntity marker = ResourcePool.GetResource(m_vfxMarker);
				marker.transform.position = target;
				m_queuedMarkers.Add(marker);
				return true;
			}
			else
			{
				// only one marker allowed
				m_queuedMarkers[0].transform.position = target;
			}

			// A marker moved mid-turn sends the state back to IDLE so the aim is worked out for
			// the new point.
			if (m_state == WEAPON_STATE.ROTATING)
			{
				// recalculate rotation
				m_state = WEAPON_STATE.IDLE;
			}
		}
		else
		{
			// During a reload the target is still stored, so the shot fires once the reload ends,
			// and the not-ready sound plays.
			if (m_queuedMarkers.Count == 1)
			{
				m_queuedMarkers[0].transform.position = target;
			}
			else
			{
				GameEntity marker = ResourcePool.GetResource(m_vfxMarker);
				marker.transform.position = target;
				m_queuedMarkers.Add(marker);
			}		

			SoundManager.StopSound(audio);
			SoundManager.PlaySound(audio, m_audioNotReady, false, false, 0.0f);
		}

		return false;
	}

	/// <summary>
	/// The arrow is unparented so it flies in world space, gets the stored target, and the
	/// reference is dropped; the next arrow comes from HookProjectile after the reload. The front
	/// marker is used up here, so it must exist.
	/// </summary>
	private void FireProjectile()
	{
		// play animation on string
		m_partString.m_animation.Play("fire");

		// play sound
		SoundManager.StopSound(audio);
		SoundManager.PlaySound(audio, m_audioFire, false, false, 0.0f);

		// release arrow
		m_arrow.transform.parent = null;
		m_arrow.ReleaseProjectile(m_currentTarget);
		m_arrow = null;

		// clear markers
		m_queuedMarkers[0].SetInactive();
		m_queuedMarkers.RemoveAt(0);
		EventManager.RaiseOnPlayerProjectileFired(0);
	}

	/// <summary>
	/// With clean true, every child of the arrow locator is deactivated first; each child must
	/// carry a WeaponBallistaProjectile.
	/// </summary>
	public void HookProjectile(bool clean = false)
	{
		// clean up arrows
		if (clean == true)
		{
			List<GameObject> arrows = m_locatorArrow.FindChilds();
			foreach (GameObject arrow in arrows)
			{
				arrow.GetComponent<WeaponBallistaProjectile>().SetInactive();
			}
		}

		bool isCritical = false;

		// roll for critical hit
		if (Random.Range(0, 100) < m_criticalChance[PlayerData.m_ballistaCriticalLevel] && m_criticalAllowed == true)
		{
			isCritical = true;
		}
		else if (m_criticalAllowed == false)
		{
			m_criticalAllowed = true;
		}

		// A critical arrow uses the single critical model and the values from the critical XML
		// element in place of the per-level ones.
		if (isCritical == true)
		{
			m_arrow = ResourcePool.GetResource(m_criticalArrow) as WeaponBallistaProjectile;
			m_arrow.m_critical = true;
			m_arrow.m_base_damage = m_criticalDamage;
			m_arrow.m_model_splash_effect = m_criticalEffect;
			m_arrow.m_base_splash_radius = m_criticalRadius;
			m_arrow.m_audio_hit = m_criticalHitSound;

			// critical reload play sound
			SoundManager.PlaySound(audio, m_criticalReloadSound, false, false, 0.0f);
		}
		else
		{
			m_arrow = ResourcePool.GetResource(m_modelsArrow[PlayerData.m_ballistaArrowRadiusLevel]) as WeaponBallistaProjectile;	// one subarrow per locator!
			m_arrow.m_critical = false;
			m_arrow.m_base_damage = ARROW_DAMAGE;
			m_arrow.m_model_splash_effect = m_modelsEffect[PlayerData.m_ballistaArrowRadiusLevel];
			m_arrow.m_base_splash_radius = m_arrowBlastRadiusBase[PlayerData.m_ballistaArrowRadiusLevel];
			m_arrow.m_audio_hit = m_audioArrowHit;
		}

		// rotate arrow to ballista
		m_arrow.transform.rotation = m_locatorArrow.rotation;
		m_arrow.transform.position = m_locatorArrow.position;
		m_arrow.transform.parent = m_locatorArrow;

		// init new arrow
		m_arrow.m_base_flight_speed = m_arrowSpeedBase[PlayerData.m_ballistaArrowSpeedLevel];
		m_arrow.m_audio_flying = m_audioArrowFlying;
		m_arrow.SetActive();
		m_arrow.Initialize();
		if (m_arrow.m_animation != null && m_arrow.m_animation.isPlaying == false)
			m_arrow.m_animation.Play();
	}

	/// <summary>
	/// True only in IDLE; ROTATING, FIRING and RELOADING all report false.
	/// </summary>
	public bool canShoot
	{
		get { return m_state == WEAPON_STATE.IDLE; }
	}

	/// <summary>
	/// The level elements of each upgrade section fill parallel lists in order, so the nth level of
	/// a section defines that upgrade at index n-1. Each model and effect is fetched from the pool
	/// once and deactivated at once, so it exists before first use. A missing audio element falls
	/// back to Undefined, and the method always returns true.
	/// </summary>
	public bool FromXML(XElement xml)
	{
		// cached marker
		ResourcePool.GetResource(m_vfxMarker).SetInactive();

		m_modelsArc = new List<string>();
		m_modelsBody = new List<string>();
		m_modelsString = new List<string>();
		m_modelsArrow = new List<string>();
		m_modelsEffect = new List<string>();
		m_rateOfFireBase = new List<float>();
		m_criticalChance = new List<float>();
		m_arrowBlastRadiusBase = new List<float>();
		m_arrowSpeedBase = new List<float>();
		

		// get arrow_speed
		XElement element = XMLHelper.GetElement("upgrades/arrow_speed", xml);
		IEnumerable<XElement> children = XMLHelper.GetElements("level", element);
		foreach (XElement item in children)
		{
			m_modelsString.Add(XMLHelper.GetAttributeString(item, "model", string.Empty));
			m_arrowSpeedBase.Add(XMLHelper.GetAttributeFloat(item, "speed", 0.0f));
		}

		// get arrow_blast_radius
		element = XMLHelper.GetElement("upgrades/arrow_blast_radius", xml);
		children = XMLHelper.GetElements("level", element);
		foreach (XElement item in children)
		{
			string modelBallistaArrow = XMLHelper.GetAttributeString(item, "model", string.Empty);
			m_modelsArrow.Add(modelBallistaArrow);
			(ResourcePool.GetResource(modelBallistaArrow) as WeaponBallistaProjectile).SetInactive();

			string modelArrowExplosion = XMLHelper.GetAttributeString(item, "effect", string.Empty);
			m_modelsEffect.Add(modelArrowExplosion);
			ResourcePool.GetResource(modelArrowExplosion).SetInactive();

			m_arrowBlastRadiusBase.Add(XMLHelper.GetAttributeFloat(item, "radius", 0.0f));
		}

		// get critical
		element = XMLHelper.GetElement("upgrades/critical", xml);
		children = XMLHelper.GetElements("level", element);
		foreach (XElement item in children)
		{
			m_modelsBody.Add(XMLHelper.GetAttributeString(item, "model", string.Empty));
			m_criticalChance.Add(XMLHelper.GetAttributeFloat(item, "chance", 0.0f));
		}

		// get rate_of_fire
		element = XMLHelper.GetElement("upgrades/rate_of_fire", xml);
		children = XMLHelper.GetElements("level", element);
		foreach (XElement item in children)
		{
			m_modelsArc.Add(XMLHelper.GetAttributeString(item, "model", string.Empty));
			m_rateOfFireBase.Add(XMLHelper.GetAttributeFloat(item, "reload", 0.0f));
		}

		// get critical
		element = XMLHelper.GetElement("critical", xml);
		m_criticalArrow = XMLHelper.GetAttributeString(element, "model", string.Empty);
		(ResourcePool.GetResource(m_criticalArrow) as WeaponBallistaProjectile).SetInactive();
		m_criticalEffect = XMLHelper.GetAttributeString(element, "effect", string.Empty);
		ResourcePool.GetResource(m_criticalEffect).SetInactive();
		// Damage is read as an integer and stored as a float.
		m_criticalDamage = XMLHelper.GetAttributeInt(element, "damage", 0);
		m_criticalRadius = XMLHelper.GetAttributeFloat(element, "radius", 0.0f);


		// get shoot sound
		element = XMLHelper.GetElement("audio/shoot", xml);
		if (element != null)
			m_audioFire = element.Value;
		else
			m_audioFire = "Undefined";

		// get arrow flying sound
		element = XMLHelper.GetElement("audio/arrow_flying", xml);
		if (element != null)
			m_audioArrowFlying = element.Value;
		else
			m_audioArrowFlying = "Undefined";

		// get arrow hit sound
		element = XMLHelper.GetElement("audio/arrow_hit", xml);
		if (element != null)
			m_audioArrowHit = element.Value;
		else
			m_audioArrowHit = "Undefined";

		// get arrow critical hit sound
		element = XMLHelper.GetElement("audio/arrow_critical_hit", xml);
		if (element != null)
			m_criticalHitSound = element.Value;
		else
			m_criticalHitSound = "Undefined";

		// get reload start
		element = XMLHelper.GetElement("audio/reload_start", xml);
		if (element != null)
			m_audioReloadStart = element.Value;
		else
			m_audioReloadStart = "Undefined";

		// get reload end
		element = XMLHelper.GetElement("audio/reload_end", xml);
		if (element != null)
			m_audioReloadEnd = element.Value;
		else
			m_audioReloadEnd = "Undefined";

		// get ballista not ready sound
		element = XMLHelper.GetElement("audio/not_ready", xml);
		if (element != null)
			m_audioNotReady = element.Value;
		else
			m_audioNotReady = "Undefined";

		// get critical sound
		element = XMLHelper.GetElement("audio/critical_reload", xml);
		if (element != null)
			m_criticalReloadSound = element.Value;
		else
			m_criticalReloadSound = "Undefined";

		return true;
	}

	private void OnEnable()
	{
		EventManager.OnDebugUpgradeBallistaEventHandler += OnDebugUpgradeBallistaEventHandler;
	}

	private void OnDisable()
	{
		EventManager.OnDebugUpgradeBallistaEventHandler -= OnDebugUpgradeBallistaEventHandler;
	}

	/// <summary>
	/// Raises one upgrade level, capped at 16, then runs Initialize again to swap in that level's
	/// part models; once a cap is reached, the matching lists must have an entry at index 16.
	/// </summary>
	public void OnDebugUpgradeBallistaEventHandler(PLAYER_BALLISTA_PARTS part)
	{
		switch (part)
		{
			case PLAYER_BALLISTA_PARTS.ARC :
				if (PlayerData.m_ballistaRateOfFireLevel < 16)
					PlayerData.m_ballistaRateOfFireLevel += 1;
				break;

			case PLAYER_BALLISTA_PARTS.BODY :
				if (PlayerData.m_ballistaCriticalLevel < 16)
					PlayerData.m_ballistaCriticalLevel += 1;
				break;

			case PLAYER_BALLISTA_PARTS.ARROW :
				if (PlayerData.m_ballistaArrowRadiusLevel < 16)
					PlayerData.m_ballistaArrowRadiusLevel += 1;
				break;

			case PLAYER_BALLISTA_PARTS.STRING :
				if (PlayerData.m_ballistaArrowSpeedLevel < 16)
					PlayerData.m_ballistaArrowSpeedLevel += 1;
				break;
		}

		Initialize();
	}

	/// <summary>
	/// Returns the reload seconds for the current rate-of-fire level, the same value the reload
	/// timer uses.
	/// </summary>
	public float GetReloadTime()
	{
		return m_rateOfFireBase[PlayerData.m_ballistaRateOfFireLevel];
	}

	/// <summary>
	/// After this, the next hooked arrow skips the critical roll.
	/// </summary>
	public void ResetWeapon()
	{
		m_criticalAllowed = false;
		SoundManager.StopSound(audio);
	}
}
