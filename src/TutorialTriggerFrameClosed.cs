/*
 * Fires when the OK button of a tutorial message is pressed while the trigger is ACTIVE. It then
 * runs one command, either refilling a weapon directly or raising an EventManager notification for
 * unlimited lightning or mana. A positive m_delay defers the firing to the base Update.
 */
using UnityEngine;

/** Clase para triggers que se activan al pulsar OK en un mensaje de tutorial
 */ 
public class TutorialTriggerFrameClosed : TutorialTriggerBase
{
  /// <summary>
  /// The two UNLIMITED commands only raise events, and NONE does nothing.
  /// </summary>
  public enum TutorialCommand {FILL_MANA, FILL_LIGHTNING, LIGHTNING_UNLIMITED, MANA_UNILIMITED, NONE};

  public TutorialCommand m_command;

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
    EventManager.OnTutorialOkPressed += OnTutorialOkPressed;
  }

  //-----------------------------------------------------------------------------

  public override void OnDisable()
  {
    base.OnDisable();
    EventManager.OnTutorialOkPressed -= OnTutorialOkPressed;
  }

  //=============================================================================
  //
  //=============================================================================

  private void OnTutorialOkPressed()
  {
    // Any OK press counts, whichever message it belongs to.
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
        // Setting DONE after firing makes later OK presses be ignored until a reset reactivates
        // the trigger.
        m_state = State.DONE;
      }
    }
  } // end OnTutorialOkPressed
  
  //-----------------------------------------------------------------------------

  protected override void RaiseEvent()
	{																
    base.RaiseEvent();
    // Lanzo el comando
    PlayerManager player = FindObjectOfType(typeof(PlayerManager)) as PlayerManager;
    // base.RaiseEvent ran first, so OnTriggerFired listeners see the weapons before this command
    // changes them.
    switch (m_command)
    {
      case TutorialCommand.FILL_MANA:
        player.m_weapon_ground.Fill();
        break;
      case TutorialCommand.LIGHTNING_UNLIMITED:
        EventManager.RaiseOnLightningUnlimited();
        break;
      case TutorialCommand.FILL_LIGHTNING:
        player.m_weapon_lightning.m_ammo = player.m_weapon_lightning.m_base_ammo;
        break;
      case TutorialCommand.MANA_UNILIMITED:
        EventManager.RaiseOnManaUnlimited();
        break;
    }
	}

}  // end TutorialTriggerFrameClosed
