using UnityEngine;

/** Clase para triggers que se activan cuando el usuario comprar rayos en el menu
 */ 
public class TutorialTriggerBoughtLightning : TutorialTriggerBase
{
  /// <summary>
  /// Sound id played on every purchase while ACTIVE.
  /// </summary>
  private const string SOUND_ID_LIGHTNING_RECHARGE = "LIGHTNING_RECHARGE";
  private WeaponLightning m_lightning;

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
    EventManager.OnUIMenuButton += OnUIMenuButton;
  }

  //-----------------------------------------------------------------------------

  public override void OnDisable()
  {
    base.OnDisable();
    EventManager.OnUIMenuButton -= OnUIMenuButton;
  }

  //=============================================================================
  //
  //=============================================================================

  private void OnUIMenuButton(MenuScreen screen, string buttonName)
  {
    // The button name must match exactly. Purchases made while the trigger is not ACTIVE are
    // ignored entirely, including the refill.
    if (buttonName == "BuyLightningButton" && m_state == State.ACTIVE)
    {
      // Sonido
      SoundManager.PlaySound(GameManager.instance.gameObject.audio, SOUND_ID_LIGHTNING_RECHARGE, false, false, 0f);
      // Igual que el tutorial de new level, recargo el laser
      WeaponLightning wp = FindObjectOfType(typeof(WeaponLightning)) as WeaponLightning;
      // The refill and broadcast happen on the purchase itself, even when the event is delayed. A
      // WeaponLightning must be in the scene.
      wp.Fill();
      // Aviso al mundo que ha pasado
      EventManager.RaiseOnLightningFilled();

      // Hay delay?
      if (m_delay > 0.0f)
      {
        m_timer = 0.0f;
        // The base Update raises the event once m_delay has passed.
        m_state = State.DELAY;
      }
      // No, disparo el evento
      else
      {
        RaiseEvent();
        m_state = State.DONE;
      }
    }
  } // end OnUIMenuButton
  
}  // end TutorialTriggerBoughtLightning
