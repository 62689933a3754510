/*
 * Fires when EventManager reports the player's death while the trigger is ACTIVE, either
 * immediately or after m_delay via the base Update.
 */
using UnityEngine;

/** Disparado cuando el jugador muere
 */ 
public class TutorialTriggerLeftGame : TutorialTriggerBase
{
  public int m_battleIndex;

  //=============================================================================
  //
  //=============================================================================

  public override void Awake()
  {
    base.Awake();
  }

  public override void Start()
  {
    base.Start();
  }

  //-----------------------------------------------------------------------------

  public override void OnEnable()
  {
    base.OnEnable();
    EventManager.OnPlayerDied += OnPlayerDied;
  }

  //-----------------------------------------------------------------------------

  public override void OnDisable()
  {
    base.OnDisable();
    EventManager.OnPlayerDied -= OnPlayerDied;
  }

  //=============================================================================
  //
  //=============================================================================

  private void OnPlayerDied()
  {
    // Any death counts while ACTIVE. When a delay is set, the base Update does the firing once
    // m_timer reaches m_delay.
    if (m_state == State.ACTIVE)
    {
      // Hay delay?
      if (m_delay > 0.0f)
      {
        // m_timer restarts so the delay is measured from the death notification.
        m_timer = 0.0f;
        m_state = State.DELAY;
      }
      // No, disparo el evento
      else
      {
        RaiseEvent();
      }
    }
  } // end OnPlayerDied
  
}  // end TutorialTriggerLeftGame
