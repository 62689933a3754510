/*
 * Runs a small per-object state machine for one tutorial step. A trigger waits in INITIAL until
 * Activate moves it to ACTIVE. A subclass handler that sees its game event then either fires at
 * once or moves to DELAY, where Update counts real time up to m_delay before RaiseEvent notifies
 * OnTriggerFired listeners. Reset and pause notifications from EventManager are handled here for
 * every subclass.
 */
using UnityEngine;

/** Base class para TODOS los Triggers
 */ 
public class TutorialTriggerBase : MonoBehaviour 
{
  public event TriggerFiredEventHandler OnTriggerFired;

  /// <summary>
  /// m_state starts as INITIAL because that is the enum's first value and fields default to zero.
  /// </summary>
  protected enum State {INITIAL, ACTIVE, DELAY, PAUSED, DONE};

  public delegate void TriggerFiredEventHandler(TutorialTriggerBase trigger);

  /// <summary>
  /// Seconds of real time between the matching event and firing; zero or less makes the subclass
  /// handlers fire immediately.
  /// </summary>
  public float m_delay = 0.0f;
	
  // Times
  private float m_lastUpdate;
  private float m_dt;

  protected State m_state;
  private State m_prePauseState;
  protected float m_timer;

  //=============================================================================
  //
  //=============================================================================

  public virtual void Awake()
  {
  }

  //-----------------------------------------------------------------------------

  public virtual void Start()
  {
  }

  //-----------------------------------------------------------------------------

  public virtual void OnApplicationPause(bool pause)
  {
    if (!pause)
    {
      // Restarting the clock on resume keeps the suspended time out of the next m_dt.
      m_lastUpdate        = Time.realtimeSinceStartup;
    }
  }

  //-----------------------------------------------------------------------------

	public virtual void Reset() 
  {
    m_state = State.INITIAL;
    m_timer = 0.0f;
	}

  //-----------------------------------------------------------------------------

	public virtual void OnEnable() 
  {
    EventManager.OnResetTutorialTriggers += OnResetTutorialTriggers;
    EventManager.OnGamePaused            += OnGamePaused;
	}
	
  //-----------------------------------------------------------------------------

	public virtual void OnDisable() 
  {
    EventManager.OnResetTutorialTriggers -= OnResetTutorialTriggers;
    EventManager.OnGamePaused            -= OnGamePaused;
	}
	
  //-----------------------------------------------------------------------------

	public virtual void Update() 
  {
    // realtimeSinceStartup ignores Time.timeScale. The clock is refreshed every frame, even
    // outside DELAY, so entering DELAY starts from a short dt. Example: m_delay 2.0 with 0.5 s
    // frames fires on the fourth frame in DELAY.
    m_dt        = Time.realtimeSinceStartup - m_lastUpdate;
    m_lastUpdate = Time.realtimeSinceStartup;
    if (m_state == State.DELAY)
    {
      m_timer += m_dt;
      if (m_timer >= m_delay)
      {
        RaiseEvent();
      }
    }
	}

  //-----------------------------------------------------------------------------

	public virtual void Activate() 
  {
    // Only an INITIAL trigger can be activated, so reuse needs Reset first, as
    // OnResetTutorialTriggers does.
    if (m_state == State.INITIAL)
    {
      m_state = State.ACTIVE;
      m_timer = 0.0f;
      m_dt    = 0.0f;
      m_lastUpdate = Time.realtimeSinceStartup;
    }
	}

  //-----------------------------------------------------------------------------

	public virtual void Deactivate() 
  {
    m_state = State.DONE;
	}

  //-----------------------------------------------------------------------------

  protected virtual void RaiseEvent()
  {
    if (OnTriggerFired != null)
    {
      OnTriggerFired(this);
    }
	}

  //=========================================================================
  //
  //=========================================================================

  private void OnResetTutorialTriggers()
  {
    Reset();
    Activate();
  }

  //-----------------------------------------------------------------------------

  private void OnGamePaused(bool pause)
  {
    if (pause)
    {
      // While PAUSED, Update does not add to m_timer, and resume restores the saved state.
      // Example: at 1.5 of 2.0 it fires about 0.5 s after resume, however long the pause lasted.
      m_prePauseState = m_state;
      m_state = State.PAUSED;
    }
    else
    {
      m_lastUpdate        = Time.realtimeSinceStartup;
      m_state = m_prePauseState;
    }
  }
}
