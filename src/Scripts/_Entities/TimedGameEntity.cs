/*
 * A visual effect that stays active for a countdown rather than until its animation ends.
 * SetActive starts the countdown, Update decrements it each frame, and when it reaches zero
 * SetInactive stops it and zeroes the timer. Battle won, level game over and game abort events
 * also stop it. The countdown comes from Initialize(float) or from the animation clip length.
 */
using UnityEngine;

public class TimedGameEntity : VFXEntity
{
	private enum State { ACTIVE, INACTIVE }

	public float m_timer;

	// States
	private State m_state = State.INACTIVE;

    private void OnEnable()
    {
        EventManager.OnBattleWon += OnDayEnd;
        EventManager.OnLevelGameOver += OnDayEnd;
		EventManager.OnGameAborted += OnGameAborted;
    }
    
    private void OnDisable()
    {
        EventManager.OnBattleWon -= OnDayEnd;
        EventManager.OnLevelGameOver -= OnDayEnd;
	    EventManager.OnGameAborted -= OnGameAborted;
    }

	public void Initialize(float timer) 
	{
		m_timer = timer;
	}

    /// <summary>
    /// Leaves m_timer unchanged when the animation has no clip.
    /// </summary>
    public override void Initialize()
    {
        if (m_animation.clip != null)
        {
            m_timer = m_animation.clip.length;
        }
    }
	
	// Update is called once per frame
	void Update () 
	{
        switch(m_state)
		{
            case State.ACTIVE: UpdateActiveState(); break;
            case State.INACTIVE: break;
        }
    }
	
	// STATES
	void UpdateActiveState()
	{
		// The check comes before the decrement, so the entity stays active for one more frame
		// after the timer crosses zero. A timer of 0 deactivates on the first active frame.
		if(m_timer <= 0)
		{
			SetInactive();
			return;
		}
		m_timer -= Time.deltaTime;
    }
	
	#region STATE_TOGGLERS
	public override void SetActive()
	{
		base.SetActive();
		m_state = State.ACTIVE;
	}
	
	public override void SetInactive()
	{
		base.SetInactive();
        m_state = State.INACTIVE;
        m_timer = 0.0F;
	}
	#endregion

    void OnDayEnd(BattleManager level)
    {
        SetInactive();
    }

    void OnGameAborted()
    {
        SetInactive();
    }
}
