using UnityEngine;
using System.Xml.Linq;

// What an enemy does once it stands in the row before the wall (EnemyEntity.m_reach_wall_behaviour):
// an enemy that dies on the wall (m_die_on_wall) bursts on it, its whole damage at once, and dies (REACH_WALL:
// no score, no pickup); any other hits the wall as a BehaviourAttack in range (range 1 unless given).
// EnemyEntity enters it again each time it completes, so the enemy keeps on hitting the wall.
// <reach_wall type="reach_wall" time="1.5" stun="0.5"/>
public class BehaviourReachWall : BehaviourAttack
{
	public BehaviourReachWall()
	{
		m_attack_range = 1;
		m_attack_time = 1.0f;
		m_stunned_timeout = 0.5f;
	}

	public override void OnStateEnter()
	{
		if (me.m_chatterAudioSource != null)
		{
			SoundManager.PlaySound(me.m_chatterAudioSource, me.m_sound_reach_wall_chatter);
		}

		if (!me.m_die_on_wall)
		{
			base.OnStateEnter();
			return;
		}

		InitEffects();
		m_state_start_time = Time.time;
		m_state_complete = false;

		EventManager.RaiseOnPlayerTakeDamage(me.m_damage);
		me.TakeDamage(me.m_hitpoints, DamageType.REACH_WALL);
	}

	public override BaseBehaviour Clone(EnemyEntity instance)
	{
		BehaviourReachWall other = new BehaviourReachWall();
		other.CopyBaseMembers(this);
		other.m_attack_range = m_attack_range;
		other.m_attack_time = m_attack_time;
		other.m_has_projectile = m_has_projectile;
		other.m_projectile_id = m_projectile_id;
		other.m_stunned_timeout = m_stunned_timeout;
		other.me = instance;
		return other;
	}
}
