using UnityEngine;
using System.Xml.Linq;

// A timed effect on one enemy (EnemyEntity keeps them by m_buffId). The prototype (from a ground power or a
// buff emitter) is cloned for each enemy it reaches; reaching an enemy that already has it refreshes it instead.
// The enemy calls OnStateUpdate every frame and drops the buff once m_stateComplete; the buff ends itself.
public class BaseBuff
{
	public string m_buffId = "BUFF";
	public bool m_stateComplete;
	public bool m_mandatory;			// reaches even enemies that receive no buffs

	protected EnemyEntity me;
	protected float m_stateStartTime;

	private GameEntity m_effect;

	public virtual void OnStateEnter()
	{
		m_stateStartTime = Time.time;
		m_stateComplete = false;
	}

	public virtual void OnStateUpdate()
	{
	}

	// Met again while it lasts: it starts over
	public virtual void OnStateRefresh()
	{
		m_stateStartTime = Time.time;
	}

	public virtual void OnStateExit()
	{
		m_stateComplete = true;
		HideEffect();
	}

	public virtual BaseBuff Clone(EnemyEntity owner)
	{
		BaseBuff other = new BaseBuff();
		other.CopyBaseMembers(this);
		other.me = owner;
		return other;
	}

	protected void CopyBaseMembers(BaseBuff other)
	{
		m_buffId = other.m_buffId;
		m_mandatory = other.m_mandatory;
	}

	// <buff id="FIRE" mandatory="no" .../>
	public virtual bool FromXML(XElement node)
	{
		m_buffId = XMLHelper.GetAttributeString(node, "id", m_buffId);
		m_mandatory = XMLHelper.GetAttributeBool(node, "mandatory", false);
		return true;
	}

	// Shows a pooled effect (e.g. the enemy's fire or ice effect) on the enemy while the buff lasts
	protected void ShowEffect(string model)
	{
		if (string.IsNullOrEmpty(model) || me == null)
			return;

		m_effect = ResourcePool.GetResource(model);
		if (m_effect == null)
			return;

		m_effect.Initialize();
		m_effect.transform.position = me.transform.position;
		m_effect.transform.parent = me.transform;
		if (m_effect is VFXEntity)
		{
			(m_effect as VFXEntity).autoDestroy = false;
		}
		if (m_effect.m_animation != null)
		{
			m_effect.m_animation.Play();
		}
	}

	protected void HideEffect()
	{
		if (m_effect != null)
		{
			if (m_effect.m_is_alive)
			{
				m_effect.SetInactive();
			}
			m_effect = null;
		}
	}

	protected void SetAnimationSpeed(float speed)
	{
		if (me == null || me.m_animation == null)
			return;

		foreach (AnimationState state in me.m_animation)
		{
			state.speed = speed;
		}
	}
}
