using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

// The enemy's death: frees its cells, plays the death of its kind (EnemyEntity sets m_deathType from its
// buffs and the last damage), may drop a pickup (EventManager.OnEnemyPickup) by the enemy's pickup
// probabilities, raises OnEnemyDie, and after m_linger seconds gives the enemy back to the ResourcePool.
// <die type="die" time="1"/>
public class BehaviourDie : BaseBehaviour
{
	public enum DeathType
	{
		REGULAR,
		FIRE,
		ICE,
		EARTH
	}

	public DeathType m_deathType;
	public float m_linger = 1.0f;

	private const string EFFECT_DIE_NAME = "die";

	public BehaviourDie()
	{
		m_vfxNames.Add(EFFECT_DIE_NAME);
	}

	public override void OnStateEnter()
	{
		base.OnStateEnter();

		NavigationGrid.FreeGrid(me.m_position, me.m_size);

		ActivateEffects(EFFECT_DIE_NAME);
		if (me.m_animation != null)
		{
			me.m_animation.CrossFade(GetAnimationName());
		}

		SoundManager.StopSound(me.audio);
		SoundManager.PlaySound(me.audio, me.m_sound_die);

		// Walking into the wall is no kill: nothing to drop

		if (me.m_last_damage_type != DamageType.REACH_WALL)
		{
			DropPickup();
		}

		EventManager.RaiseOnEnemyDie(me);
	}

	public override void OnStateUpdate()
	{
		if (m_state_complete)
			return;

		if (Time.time >= m_state_start_time + m_linger && (me.m_animation == null || !me.m_animation.isPlaying))
		{
			DeactivateEffects(EFFECT_DIE_NAME);
			m_state_complete = true;
			me.SetInactive();
		}
	}

	public override BaseBehaviour Clone(EnemyEntity instance)
	{
		BehaviourDie other = new BehaviourDie();
		other.CopyBaseMembers(this);
		other.m_linger = m_linger;
		other.me = instance;
		return other;
	}

	public override bool FromXML(XElement node)
	{
		if (!base.FromXML(node))
			return false;

		m_linger = XMLHelper.GetAttributeFloat(node, "time", 1.0f);
		return true;
	}

	private string GetAnimationName()
	{
		switch (m_deathType)
		{
			case DeathType.FIRE:
				return "die_fire";
			case DeathType.ICE:
				return "die_ice";
			case DeathType.EARTH:
				return "die_earth";
		}

		if (me.m_animation_die != null && me.m_animation_die.Length > 0)
		{
			return me.m_animation_die[Random.Range(0, me.m_animation_die.Length)];
		}
		return "die";
	}

	// The enemy drops something with its total pickup probability; which one goes by each one's share of it
	private void DropPickup()
	{
		if (!me.m_has_pickup || me.m_pickup_probability == null)
			return;

		if (Random.value >= me.m_pickup_total_probability)
			return;

		float sum = 0.0f;
		foreach (KeyValuePair<string, float> kv in me.m_pickup_probability)
		{
			sum += kv.Value;
		}
		if (sum <= 0.0f)
			return;

		float pick = Random.Range(0.0f, sum);
		string pickup = null;
		foreach (KeyValuePair<string, float> kv in me.m_pickup_probability)
		{
			pickup = kv.Key;
			pick -= kv.Value;
			if (pick < 0.0f)
				break;
		}

		EventManager.RaiseOnEnemyPickup(pickup);
	}
}
