/*
 * Base for promotion conditions: a state machine from INITIAL to ACTIVE to DONE, with
 * RegisterEvents and ReleaseEvents hooks at those transitions and OnTriggerFired raised to the
 * owning Promotion. Subclasses override CheckCondition, call the base, and raise the event when
 * their test holds.
 */
using UnityEngine;
using System.Xml.Linq;

public class BasePromotionCondition : MonoBehaviour 
{
	public delegate void TriggerFiredEventHandler(BasePromotionCondition trigger);

	protected enum State
	{
		INITIAL, 
		ACTIVE,
		DELAY, 
		DONE
	}
	
	public float m_delay;
	protected State m_state;
	protected float m_timer;

	protected string m_id;

	public event TriggerFiredEventHandler OnTriggerFired;

	public virtual void Reset()
	{
		m_state = State.INITIAL;
		m_timer = 0;
	}

	public virtual void OnDisable()
	{
		Deactivate();
	}
	
	
	/// <summary>
	/// In DELAY, adds each frame's time to m_timer and raises the event when m_timer reaches
	/// m_delay; m_delay 2 takes about 120 frames at 60 fps.
	/// </summary>
	public virtual void Update()
	{
		switch (m_state)
		{
		case State.DELAY:
			m_timer += Time.deltaTime;
			
			if(m_timer >= m_delay)
				RaiseEvent();
			
			break;
		}
	}
	
	public virtual void Activate()
	{
		switch (m_state)
		{
		case State.INITIAL:
			m_state = State.ACTIVE;
			RegisterEvents();
			break;
		}
	}
	
	/// <summary>
	/// Any state but DONE moves to DONE and releases events, so a second call does nothing.
	/// </summary>
	public virtual void Deactivate()
	{
		switch (m_state)
		{
		case State.INITIAL:
		case State.ACTIVE:
		case State.DELAY:
			m_state = State.DONE;
			ReleaseEvents();
			break;
		}
	}
	
	protected void RaiseEvent()
	{
		if (OnTriggerFired != null)
		{
			OnTriggerFired (this);
		}
	}

	public virtual void Init(XElement xml)
	{
		m_id = XMLHelper.GetAttributeString (xml, "id", string.Empty);
	}

	public virtual void ReleaseEvents()
	{
		
	}
	
	public virtual void RegisterEvents()
	{
	}

	public virtual bool CheckCondition()
	{
		return false;
	}
}
