using UnityEngine;
using System.Xml.Linq;

// Chilled: the enemy moves at m_speed_factor of its speed for m_ice_linger seconds. When it starts, the enemy
// freezes solid (stops) with m_freeze_chance percent; a frozen enemy that is hurt shatters (dies) with
// m_shatter_chance percent. Standing in the ice keeps refreshing it.
public class BuffIceEffect : BaseBuff
{
	public float m_speed_factor;
	public float m_ice_linger;
	public float m_freeze_chance;		// percent
	public float m_shatter_chance;		// percent

	private float m_savedSpeed;
	private float m_lastHitpoints;
	private bool m_frozen;

	public BuffIceEffect()
	{
		m_buffId = "ICE";
	}

	public override void OnStateEnter()
	{
		base.OnStateEnter();

		m_savedSpeed = me.m_speed;
		me.m_speed = m_savedSpeed * m_speed_factor;
		SetAnimationSpeed(m_speed_factor);

		m_frozen = Random.Range(0.0f, 100.0f) < m_freeze_chance;
		if (m_frozen)
		{
			me.m_is_immobilized = true;
			SetAnimationSpeed(0.0f);
		}

		m_lastHitpoints = me.m_hitpoints;
		ShowEffect(me.m_effect_ice);
	}

	public override void OnStateUpdate()
	{
		if (m_stateComplete)
			return;

		if (m_frozen && me.m_hitpoints < m_lastHitpoints && me.m_hitpoints > 0.0f)
		{
			if (Random.Range(0.0f, 100.0f) < m_shatter_chance)
			{
				me.TakeDamage(me.m_hitpoints, DamageType.ELEMENTAL_ICE);
			}
		}
		m_lastHitpoints = me.m_hitpoints;

		if (Time.time >= m_stateStartTime + m_ice_linger)
		{
			OnStateExit();
		}
	}

	public override void OnStateExit()
	{
		if (m_stateComplete)
			return;

		me.m_speed = m_savedSpeed;
		if (m_frozen)
		{
			me.m_is_immobilized = false;
			m_frozen = false;
		}
		SetAnimationSpeed(1.0f);

		base.OnStateExit();
	}

	public override BaseBuff Clone(EnemyEntity owner)
	{
		BuffIceEffect other = new BuffIceEffect();
		other.CopyBaseMembers(this);
		other.m_speed_factor = m_speed_factor;
		other.m_ice_linger = m_ice_linger;
		other.m_freeze_chance = m_freeze_chance;
		other.m_shatter_chance = m_shatter_chance;
		other.me = owner;
		return other;
	}

	// <buff type="ice" slow="0.5" time="2" freeze="10" shatter="10"/>
	public override bool FromXML(XElement node)
	{
		base.FromXML(node);
		m_speed_factor = XMLHelper.GetAttributeFloat(node, "slow", 0.5f);
		m_ice_linger = XMLHelper.GetAttributeFloat(node, "time", 2.0f);
		m_freeze_chance = XMLHelper.GetAttributeFloat(node, "freeze", 0.0f);
		m_shatter_chance = XMLHelper.GetAttributeFloat(node, "shatter", 0.0f);
		return true;
	}
}
