using UnityEngine;
using System.Xml.Linq;

// Burning: m_fireDamage (ELEMENTAL_FIRE) every m_firePulse seconds for m_fireLinger seconds.
// Standing in the fire keeps refreshing it, so an enemy burns on for m_fireLinger after it leaves.
public class BuffFireEffect : BaseBuff
{
	public float m_fireDamage;
	public float m_fireLinger;
	public float m_firePulse;

	private float m_lastPulse;

	public BuffFireEffect()
	{
		m_buffId = "FIRE";
	}

	public override void OnStateEnter()
	{
		base.OnStateEnter();
		m_lastPulse = Time.time;
		ShowEffect(me.m_effect_fire);
	}

	public override void OnStateUpdate()
	{
		if (m_stateComplete)
			return;

		if (m_firePulse > 0.0f)
		{
			while (Time.time >= m_lastPulse + m_firePulse)
			{
				m_lastPulse += m_firePulse;
				me.TakeDamage(m_fireDamage, DamageType.ELEMENTAL_FIRE);
			}
		}

		if (Time.time >= m_stateStartTime + m_fireLinger)
		{
			OnStateExit();
		}
	}

	public override void OnStateExit()
	{
		if (m_stateComplete)
			return;

		base.OnStateExit();
	}

	public override BaseBuff Clone(EnemyEntity owner)
	{
		BuffFireEffect other = new BuffFireEffect();
		other.CopyBaseMembers(this);
		other.m_fireDamage = m_fireDamage;
		other.m_fireLinger = m_fireLinger;
		other.m_firePulse = m_firePulse;
		other.me = owner;
		return other;
	}

	// <buff type="fire" damage="2" time="2" pulse="0.5"/>
	public override bool FromXML(XElement node)
	{
		base.FromXML(node);
		m_fireDamage = XMLHelper.GetAttributeFloat(node, "damage", 1.0f);
		m_fireLinger = XMLHelper.GetAttributeFloat(node, "time", 2.0f);
		m_firePulse = XMLHelper.GetAttributeFloat(node, "pulse", 0.5f);
		return true;
	}
}
