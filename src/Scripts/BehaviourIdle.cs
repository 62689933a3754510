using UnityEngine;
using System.Xml.Linq;

// Stands still for a while (an enemy's spawn behaviour: it waits its spawn effect time unless time is given).
// <spawn type="idle" time="0.5" animation="idle" effect="spawn"/>   effect: the enemy's effects of that name are shown meanwhile
public class BehaviourIdle : BaseBehaviour
{
	public float m_time = -1.0f;
	public string m_animation_name = "idle";
	public string m_effect_name;

	public override void OnStateEnter()
	{
		base.OnStateEnter();

		if (m_effect_name != null)
		{
			ActivateEffects(m_effect_name);
		}
		if (me.m_animation != null)
		{
			me.m_animation.CrossFade(m_animation_name);
		}
	}

	public override void OnStateUpdate()
	{
		float duration = m_time >= 0.0f ? m_time : me.m_spawnEffectTime;
		if (Time.time >= m_state_start_time + duration)
		{
			DeactivateEffects(m_effect_name);
			OnStateExit();
		}
	}

	public override void OnStateDestroy()
	{
		DeactivateEffects(m_effect_name);
	}

	public override BaseBehaviour Clone(EnemyEntity instance)
	{
		BehaviourIdle other = new BehaviourIdle();
		other.CopyBaseMembers(this);
		other.m_time = m_time;
		other.m_animation_name = m_animation_name;
		other.m_effect_name = m_effect_name;
		if (m_effect_name != null)
		{
			other.vfxNames.Add(m_effect_name);
		}
		other.me = instance;
		return other;
	}

	public override bool FromXML(XElement node)
	{
		if (!base.FromXML(node))
			return false;

		m_time = XMLHelper.GetAttributeFloat(node, "time", -1.0f);
		m_animation_name = XMLHelper.GetAttributeString(node, "animation", "idle");
		m_effect_name = XMLHelper.GetAttributeString(node, "effect", null);
		return true;
	}
}
