using UnityEngine;

/** Clase para triggers que se activan al usar el rayo la primera vez
 */ 
public class TutorialTriggerUsedLightning : TutorialTriggerBase
{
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
    // Listens to the third input kind. The point is not used.
    EventManager.OnInputThreeVector += OnInputThreeVector;
  }

  //-----------------------------------------------------------------------------

  public override void OnDisable()
  {
    base.OnDisable();
    EventManager.OnInputThreeVector -= OnInputThreeVector;
  }

  //=============================================================================
  //
  //=============================================================================

  private void OnInputThreeVector(Vector3 point)
  {
    // Any such input counts while ACTIVE.
    if (m_state == State.ACTIVE)
    {
      // Hay delay?
      if (m_delay > 0.0f)
      {
        // Restarts the timer. The base Update raises the event once m_delay has passed.
        m_timer = 0.0f;
        m_state = State.DELAY;
      }
      // No, disparo el evento
      else
      {
        RaiseEvent();
        // Marks the trigger DONE so later inputs are ignored.
        m_state = State.DONE;
      }
    }
  } // end OnInputThreeVector

}  // end TutorialTriggerUsedLightning
