/*
 * Fires on a single-point input reported by EventManager while the trigger is ACTIVE, then marks
 * itself DONE. With a positive m_delay, the base Update fires it later instead.
 */
using UnityEngine;

/** Clase para triggers que se activan al tocar la pantalla
 */ 
public class TutorialTriggerTap : TutorialTriggerBase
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
    EventManager.OnInputOneVector += OnInputOneVector;
  }

  //-----------------------------------------------------------------------------

  public override void OnDisable()
  {
    base.OnDisable();
    EventManager.OnInputOneVector -= OnInputOneVector;
  }

  //=============================================================================
  //
  //=============================================================================

  private void OnInputOneVector(Vector3 pos)
  {
    // The touch position is not examined; any such input while ACTIVE counts.
    if (m_state == State.ACTIVE)
    {
      // Hay delay?
      if (m_delay > 0.0f)
      {
        m_timer = 0.0f;
        m_state = State.DELAY;
      }
      // No, disparo el evento
      else
      {
        RaiseEvent();
        // DONE stops further taps from firing until a reset reactivates the trigger.
        m_state = State.DONE;
      }
    }
  } 
}  // end TutorialTriggerTap
