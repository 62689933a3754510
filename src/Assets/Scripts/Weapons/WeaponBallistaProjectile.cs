/*
 * Flies one ballista arrow. Initialize copies the base values set by the launcher into working
 * values, ReleaseProjectile aims at a target and sets the starting velocity, and Update steps the
 * arrow under gravity until it drops below the ground plane. On landing it reports a hit at the
 * target point, starts the splash effect and hit sound, and deactivates once that sound has ended.
 */
using UnityEngine;

public class WeaponBallistaProjectile : GameEntity 
{
	private enum PROJECTILE_STATE
	{
		IDLE = 0,
		FLYING,
		EXPLOSION
	};

	private const float TRAIL_RENDERER_TIME = 0.7f;
	private const float TRAIL_RENDERER_THRESHOLD = 0.1f;

	public string m_audio_flying;
	public string m_audio_hit;

	/// <summary>
	/// The launcher sets these base values; Initialize copies them into m_flight_speed, m_damage
	/// and m_splash_radius, which are the ones used in flight.
	/// </summary>
	public float m_base_flight_speed;
	public float m_base_damage;
	public float m_base_splash_radius;

	public string m_model_splash_effect;

	public TrailRenderer m_trailObject;

	public float m_flight_speed;
	public float m_damage;
	public float m_splash_radius;
	public bool m_critical;

	private PROJECTILE_STATE state;
	public Vector3 m_target;
	private Vector3 m_velocity;

	private void OnEnable()
	{
		EventManager.OnUIMenuShown += OnUIMenuShown;
	}

	private void OnDisable()
	{
		EventManager.OnUIMenuShown -= OnUIMenuShown;
	}

	public override void Initialize()
	{
		base.Initialize();
		
		m_flight_speed = m_base_flight_speed;
		m_splash_radius = m_base_splash_radius;
		m_damage = m_base_damage;

		// The trail is looked up only once and kept when the pooled arrow is reused.
		if (m_trailObject == null)
		{
			m_trailObject = GetComponentInChildren<TrailRenderer>();
			m_trailObject.enabled = false;
		}

		state = PROJECTILE_STATE.IDLE;

		SoundManager.StopSound(audio);
	}

	private void Update()
	{
		if (m_is_alive == true)
		{
			switch (state)
			{
				case PROJECTILE_STATE.IDLE:
					UpdateStateIdle();
					break;
				case PROJECTILE_STATE.FLYING:
					UpdateStateFlying();
					break;
				// The arrow stays here until the hit sound stops, then deactivates.
				case PROJECTILE_STATE.EXPLOSION:
					// play sound till the end
					if (audio.isPlaying == false)
						SetInactive();
					break;
			}
		}
	}

	public void ReleaseProjectile(Vector3 target)
	{
		m_target = target;

		// calculate trajectory
		Quaternion fireRotation = new Quaternion();
		MathEx.CalculateRotationToHit(this.transform.position, m_target, m_flight_speed, false, out fireRotation);

		// rotate arrow
		this.transform.rotation = fireRotation;

		// calculate velocity for this projectile
		m_velocity = MathEx.CalculateVelocityFromRotation(-this.transform.rotation.eulerAngles.x, this.transform.rotation.eulerAngles.y, m_flight_speed);	//float pitch, float yaw, float velocity
		state = PROJECTILE_STATE.FLYING;

		SoundManager.StopSound(audio);
		SoundManager.PlaySound(audio, m_audio_flying, false, false, 0.0f);

		// turn on trail renderer
		if (m_trailObject != null)
		{
			m_trailObject.renderer.enabled = true;
			m_trailObject.time = TRAIL_RENDERER_TIME;
		}
	}

	private void UpdateStateIdle()
	{

	}

	private void UpdateStateFlying()
	{
		// This is an explicit Euler step: the position moves with the velocity from before this
		// frame's gravity, and only then is gravity added to y.
		Vector3 newPosition = transform.position + m_velocity * Time.deltaTime * 1;
		m_velocity += Vector3.up * (MathEx.fGravity * Time.deltaTime);
		
		//rotate
		this.transform.LookAt(newPosition);
		
		//new position
		this.transform.position = newPosition;

		// The hit is reported and the effect placed at m_target, not where the arrow crossed the
		// ground.
		if (this.transform.position.y < NavigationGrid.m_plane_ground_y)
		{
			if (m_trailObject != null)
			{
				// turn off and clear trail renderer
				m_trailObject.renderer.enabled = false;
				m_trailObject.time = 0.0f;
			}

			// inform
			if (m_critical == true)
				EventManager.RaiseOnPlayerProjectileHit(m_target, m_splash_radius, m_damage, DamageType.ARROW_CRITICAL);
			else
				EventManager.RaiseOnPlayerProjectileHit(m_target, m_splash_radius, m_damage, DamageType.ARROW);

			// play effect
			VFXEntity effect = ResourcePool.GetResource(m_model_splash_effect) as VFXEntity;
			effect.Initialize();
			effect.m_animation.Play();
			effect.transform.position = m_target;

			// play sound
			SoundManager.StopSound(audio);
			SoundManager.PlaySound(audio, m_audio_hit, false, false, 0.0f);
			
			state = PROJECTILE_STATE.EXPLOSION;
		}
	}

	/// <summary>
	/// Only the two screens named here end the arrow; m_trailObject must already be set.
	/// </summary>
	private void OnUIMenuShown(MenuScreen screen)
	{
		// inactivate projectile on post screen
		if (screen.name == "ScreenMainMenu" || screen.name == "ScreenGameOver")
		{
			// turn off and clear trail renderer
			m_trailObject.enabled = false;

			SetInactive();
		}
	}

	/// <summary>
	/// Both branches deactivate through the base class; the only difference is a debug log when the
	/// arrow is not attached to a parent.
	/// </summary>
	public override void SetInactive()
	{
		if (m_attachToParent == true)
		{

		}
		else
		{
			if (GameManager.DEBUG_ENABLED == true)
				Debug.Log("Arrow :: Not attached to parent :: " + this.ToString());
		}

		base.SetInactive();
	}
}
