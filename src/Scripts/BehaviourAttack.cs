/*
 * Drives an enemy's attack as a state machine advanced once per frame through OnStateUpdate. The
 * enemy first walks straight forward until it is within m_attack_range rows of the grid's last
 * row, then charges with a signal effect and plays the shoot animation. It then either releases a
 * pooled projectile aimed at the wall or raises player damage directly, and reloads. An interrupt
 * while charging or firing sends it to a timed stun instead. Every path ends in OnStateExit, which
 * clears effects, returns any unreleased projectile and lets the base class re-enter for another
 * repeat or mark the state complete.
 */
using UnityEngine;
using System.Xml.Linq;
using System.Globalization;

public class BehaviourAttack : BaseBehaviour {

	/// <summary>
	/// Number of rows short of the grid height at which the enemy stops to attack: with a grid
	/// height of 20 and a range of 3, the enemy attacks from row 17 onward.
	/// </summary>
	public int						m_attack_range;
	public bool						m_has_projectile;
	public string					m_projectile_id;
	public float					m_stunned_timeout;
	public float					m_attack_time;
	/// <summary>
	/// Height added above the wall locator when aiming a projectile; Clone does not copy it, so
	/// each clone starts with this default.
	/// </summary>
	public float					m_target_wall_height = 6.0f;

	/// <summary>
	/// Keys InitEffects looks up in the enemy's effect table. Both are added in the constructor, so
	/// every instance, clones included, builds these two effect groups on enter.
	/// </summary>
	const string					EFFECT_SIGNAL_NAME = "signal";
	const string					EFFECT_ATTACK_NAME = "attack";

	enum ATTACK_STATE {
		MOVE_IN_RANGE,				//Move towards target until position.y - target.y == attack_range
		WAIT_TO_FIRE,				//Wait a bit, maybe a warning effect
		FIRE,						//Do the damage
		FIRE_PROJECTILE,			//Spawn the projectile
		RELOAD,						//Wait for cooldown after firing
		STUNNED							//Was attacked while casting
	};

	ATTACK_STATE					m_state;
	/// <summary>
	/// Inner movement behaviour reused to walk the enemy into range; its me is set to this
	/// behaviour's enemy on every enter.
	/// </summary>
	BehaviourMove					m_move_in_range;
	/// <summary>
	/// Pooled projectile held at the enemy's launch locator until released. It is set to null once
	/// fired, so the exit paths only return one that was never fired.
	/// </summary>
	EnemyProjectile					m_projectile;

	public BehaviourAttack () {
		m_move_in_range = new BehaviourMove();

		m_vfxNames.Add ( EFFECT_SIGNAL_NAME );
		m_vfxNames.Add ( EFFECT_ATTACK_NAME );
	}

	public override void OnStateEnter () {
		base.OnStateEnter();

		// The projectile is fetched and attached before any movement, so the enemy carries it
		// while walking into range.
		if ( m_has_projectile ) {
			HookProjectile();
		}

		m_move_in_range.me = me;
		
		// The target row is the grid height minus the range, and x is pinned to the current column
		// so the move is straight forward. NEAREST is handed to the mover as its m_onfail setting.
		if (me.m_position.y < NavigationGrid.m_grid_size.y - m_attack_range) {								//Need to move towards target
			m_move_in_range.m_target.x.min = me.m_position.x;
			m_move_in_range.m_target.x.max = me.m_position.x;
			m_move_in_range.m_target.y.min = NavigationGrid.m_grid_size.y - m_attack_range;
			m_move_in_range.m_target.y.max = NavigationGrid.m_grid_size.y - m_attack_range;
			m_move_in_range.m_target.type = MoveTargetType.UNDEFINED;
			m_move_in_range.m_onfail = BEHAVIOUR_FAIL.NEAREST;
			m_move_in_range.OnStateEnter();
			m_state = ATTACK_STATE.MOVE_IN_RANGE;
		}
		else {																			//Already in range
			// Same charge setup StateUpdateMoveInRange uses on arrival: clear any old interrupt so
			// only hits during this attack stun the enemy, restart the timer m_attack_time counts
			// from, and start the signal effect and charge sound.
			me.m_attack_interrupted = false;
			m_state = ATTACK_STATE.WAIT_TO_FIRE;
			m_state_start_time = Time.time;
			me.m_animation.CrossFade("attack_idle");
			ActivateEffects(EFFECT_SIGNAL_NAME);
			SoundManager.StopSound(me.audio);
			SoundManager.PlaySound(me.audio, me.m_sound_attack_charge);
		}
	}

	/// <summary>
	/// Teardown path: clears both effect groups and unparents a held projectile, but skips the
	/// repeat handling that OnStateExit passes on to the base class.
	/// </summary>
	public override void OnStateDestroy () {
		DeactivateEffects(EFFECT_ATTACK_NAME);
		DeactivateEffects(EFFECT_SIGNAL_NAME);
		if (m_has_projectile && m_projectile != null) {
			m_projectile.transform.parent = null;
			m_projectile.SetInactive();
		}
	}
	
	public override void OnStateUpdate () {

		// Once in range, the enemy turns toward world forward by at most 7.5 degrees per call, so
		// its facing is restored gradually while it charges, fires and reloads.
		if (m_state != ATTACK_STATE.MOVE_IN_RANGE) {
			me.transform.rotation = Quaternion.RotateTowards(me.transform.rotation, Quaternion.LookRotation(Vector3.forward), 7.5f);
		}

		switch (m_state) {
		case ATTACK_STATE.MOVE_IN_RANGE:		StateUpdateMoveInRange();		break;
		case ATTACK_STATE.WAIT_TO_FIRE:			StateUpdateWaitToFire();		break;
		case ATTACK_STATE.FIRE:					StateUpdateFire();				break;
		case ATTACK_STATE.FIRE_PROJECTILE:		StateUpdateFireProjectile();	break;
		case ATTACK_STATE.RELOAD:				StateUpdateReload();			break;
		case ATTACK_STATE.STUNNED:				StateUpdateStunned();			break;
		}
	}

	public override void OnStateExit () {
		DeactivateEffects(EFFECT_ATTACK_NAME);
		DeactivateEffects(EFFECT_SIGNAL_NAME);

		// A projectile still held here was never released; it is unparented before SetInactive so
		// it is not left hanging under the enemy.
		if (m_has_projectile && m_projectile != null) {
			m_projectile.transform.parent = null;
			m_projectile.SetInactive();
		}
		// The base call runs last. It may re-enter for another repeat, which fetches a fresh
		// projectile and rebuilds the effects.
		base.OnStateExit ();
	}

	private void HookProjectile () {
		// Parents the pooled projectile to the loc_Projectile child at zero offset and gives it
		// the enemy's damage. The as-cast yields null if the pooled resource is not an
		// EnemyProjectile.
		Transform t = UnityEx.FindChild(me.transform, "loc_Projectile", false);
		m_projectile = ResourcePool.GetResource( m_projectile_id ) as EnemyProjectile;
		m_projectile.transform.parent = t;
		m_projectile.transform.localPosition = Vector3.zero;
		m_projectile.m_damage = me.m_damage;
	}

	private void StateUpdateMoveInRange () {
		// Arrival needs both the row condition and the mover having stopped, so charging never
		// starts partway through a step.
		if (me.m_position.y >= NavigationGrid.m_grid_size.y - m_attack_range && !m_move_in_range.m_is_moving) {
			m_move_in_range.OnStateExit();
			me.m_attack_interrupted = false;
			m_state = ATTACK_STATE.WAIT_TO_FIRE;
			m_state_start_time = Time.time;
			me.m_animation.CrossFade("attack_idle");
			ActivateEffects(EFFECT_SIGNAL_NAME);
			SoundManager.StopSound(me.audio);
			SoundManager.PlaySound(me.audio, me.m_sound_attack_charge);
		}
		else {
			m_move_in_range.OnStateUpdate();
		}
	}

	private void StateUpdateWaitToFire () {
		if (me.m_attack_interrupted) {
			me.m_animation.CrossFade("stunned");
			m_state_start_time = Time.time;
			m_state = ATTACK_STATE.STUNNED;
		}
		// Fires once m_attack_time seconds have passed since the charge began: a charge starting
		// at 12.0 with a time of 1.5 moves to FIRE on the first frame after 13.5.
		if ( Time.time > m_state_start_time + m_attack_time ) {
			m_state = ATTACK_STATE.FIRE;
			me.m_animation.CrossFade("shoot");
		}
	}

	private void StateUpdateFire () {
		if (me.m_attack_interrupted) {
			me.m_animation.CrossFade("stunned");
			m_state_start_time = Time.time;
			m_state = ATTACK_STATE.STUNNED;
		}
		// Waits for the shoot animation to end before acting. The projectile branch only hands the
		// projectile off, while the direct branch applies damage at this moment.
		if ( !me.m_animation.isPlaying ) {
			me.m_animation.CrossFade("shoot_release", 0.0f);
			m_state = ATTACK_STATE.FIRE_PROJECTILE;
			if ( m_has_projectile ) {
				m_projectile.transform.parent = null;
				// The aim point is the enemy's column on the grid's last row, with a one-row
				// footprint of the enemy's width, lifted by m_target_wall_height.
				Grid2 g2 = me.m_position;
				g2.y = NavigationGrid.m_grid_size.y - 1;
				Grid2 sz = me.m_size;
				sz.y = 1;
				Vector3 pos_target = NavigationGrid.GetLocator( g2, sz );
				pos_target += Vector3.up * m_target_wall_height;
				m_projectile.ReleaseProjectile( pos_target );
				m_projectile = null;
			}
			else {
				ActivateEffects(EFFECT_ATTACK_NAME);
				if (!m_has_projectile) {
					EventManager.RaiseOnPlayerTakeDamage( me.m_damage );
				}
				SoundManager.StopSound(me.audio);
				SoundManager.PlaySound(me.audio, me.m_sound_attack_fire);
			}

		}
	}

	private void StateUpdateFireProjectile () {
		// Both branches of StateUpdateFire lead here; this state only waits for shoot_release to
		// finish before reloading.
		if ( !me.m_animation.isPlaying ) {
			me.m_animation.CrossFade("reload");
			m_state = ATTACK_STATE.RELOAD;
		}
	}

	private void StateUpdateReload () {
		// The end of the reload is the normal completion; the exit may restart the whole attack
		// through the base repeat count.
		if ( !me.m_animation.isPlaying ) {
			OnStateExit();
			return;
		}
	}

	private void StateUpdateStunned() {
		// A stun ends the attack without firing once m_stunned_timeout seconds (0.5 by default)
		// have passed since the interrupt.
		if (Time.time > m_state_start_time + m_stunned_timeout) {
			OnStateExit();
		}
	}

	/// <summary>
	/// Copies only the parsed settings. Effects and the projectile are rebuilt per instance in
	/// OnStateEnter, and the effect names come from the constructor.
	/// </summary>
	public override BaseBehaviour Clone(EnemyEntity instance)
	{
		BehaviourAttack other = new BehaviourAttack();

		other.CopyBaseMembers(this);

		other.m_attack_range	= m_attack_range;
		other.m_attack_time		= m_attack_time;
		other.m_has_projectile	= m_has_projectile;
		other.m_projectile_id	= m_projectile_id;
		other.m_stunned_timeout = m_stunned_timeout;
		other.me				= instance;

		return other;
	}

	public override bool FromXML(XElement node)
	{
		// The base class parses repeat first. A bad repeat value fails the whole node, while bad
		// values below fall back to defaults instead.
		if (!base.FromXML (node)) return false;

		if (node.Attribute("range") != null) {
			// A missing or unparsable range falls back to 1 and is logged only when debugging is
			// enabled.
			if (!int.TryParse(node.Attribute("range").Value, out m_attack_range)) {				
				m_attack_range = 1;
				if ( GameManager.DEBUG_ENABLED ) {
					EventManager.RaiseOnDebugLog ("Could not parse attack range value");
				}
			}

		} else {
			m_attack_range = 1;
			if ( GameManager.DEBUG_ENABLED ) {
				EventManager.RaiseOnDebugLog ("Could not find attribute attack range value");
			}
		}

		if (node.Attribute("time") != null) {
			// Times parse with the invariant culture, so a dot decimal works under any device
			// locale. This failure log is raised whether or not debugging is enabled.
			if (!float.TryParse(node.Attribute("time").Value, NumberStyles.Float, CultureInfo.InvariantCulture, out m_attack_time)) {				
				m_attack_time = 1.0f;
				EventManager.RaiseOnDebugLog ("Could not parse attack tune value");
			}
		}									
		else {
			m_attack_time = 1.0f;
			if ( GameManager.DEBUG_ENABLED ) {
				EventManager.RaiseOnDebugLog ("Could not find attribute attack time value");
			}
		}

		// The presence of a projectile attribute alone switches to ranged mode; its value is the
		// pool resource id.
		if (node.Attribute("projectile") != null) {
			m_has_projectile = true;
			m_projectile_id = node.Attribute("projectile").Value;
		} else {
			m_has_projectile = false;
		}

		if (node.Attribute("stun") != null) {
			if (!float.TryParse(node.Attribute("stun").Value, NumberStyles.Float, CultureInfo.InvariantCulture, out m_stunned_timeout)) {
				m_stunned_timeout = 0.5f;
			}
		} else {
			m_stunned_timeout = 0.5f;
		}

		return true;
	}

	private void StopAnimations() {
		DeactivateEffects(EFFECT_SIGNAL_NAME);
		DeactivateEffects(EFFECT_ATTACK_NAME);
	}

}
