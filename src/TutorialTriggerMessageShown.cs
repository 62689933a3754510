/*
 * Fires when the TutorialMessage assigned in m_message is shown while the trigger is ACTIVE,
 * either immediately or after m_delay via the base Update. It runs no command of its own.
 */
using UnityEngine;

/** Clase para triggers que se activan al mostrar un mensaje de tutorial
 */ 
public class TutorialTriggerMessageShown : TutorialTriggerBase
{
  public TutorialMessage m_message;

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
    EventManager.OnTutorialMessageShown += OnMessageShown;
  }

  //-----------------------------------------------------------------------------

  public override void OnDisable()
  {
    base.OnDisable();
    EventManager.OnTutorialMessageShown -= OnMessageShown;
  }

  //=============================================================================
  //
  //=============================================================================

  private void OnMessageShown(TutorialMessage message)
  {
    // With m_message unassigned the trigger never fires, since the null check rejects every
    // message. Other messages shown meanwhile are ignored.
    if (m_state == State.ACTIVE && m_message != null && m_message == message)
    {
      // Hay delay?
      if (m_delay > 0.0f)
      {
        // The delay counts from the moment the message is shown.
        m_timer = 0.0f;
        m_state = State.DELAY;
      }
      // No, disparo el evento
      else
      {
        RaiseEvent();
      }
    }
  } // end OnMessageShown
  
}  // end TutorialTriggerMessageShown
