/*
 * Fires when EventManager announces that tutorials are disabled, provided the trigger is ACTIVE,
 * either immediately or after m_delay via the base Update.
 */
using UnityEngine;

/** Clase para triggers que se activan al desactivar los tutoriales
 */ 
public class TutorialTriggerDisable : TutorialTriggerBase
{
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
    EventManager.OnDisableTutorials += OnDisableTutorials;
  }

  //-----------------------------------------------------------------------------

  public override void OnDisable()
  {
    base.OnDisable();
    EventManager.OnDisableTutorials -= OnDisableTutorials;
  }

  //=============================================================================
  //
  //=============================================================================

  private void OnDisableTutorials()
  {
    // Only an ACTIVE trigger reacts. The base class still handles pause and reset; this handler
    // only adds the disable notification.
    if (m_state == State.ACTIVE)
    {
      // Hay delay?
      if (m_delay > 0.0f)
      {
        // Restarting m_timer here means the delay counts from this notification, not from
        // activation.
        m_timer = 0.0f;
        m_state = State.DELAY;
      }
      // No, disparo el evento
      else
      {
        RaiseEvent();
      }
    }
  } // end OnDisableTutorials
  
}  // end TutorialTriggerDisable
