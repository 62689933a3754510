/*
 * Fires when the TutorialMessage assigned in m_message is hidden while the trigger is ACTIVE. It
 * then runs a command: refilling a weapon, or enabling DaZhao in PlayerData and announcing it
 * through EventManager. A positive m_delay defers the firing to the base Update.
 */
using UnityEngine;

/** Clase para triggers que se activan al ocultarse un mensaje de tutorial
 */ 
public class TutorialTriggerMessageHidden : TutorialTriggerBase
{
  public enum TutorialCommand {FILL_MANA, FILL_LIGHTNING, FILL_DAZHAO, NONE};

  public TutorialMessage m_message;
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
    EventManager.OnTutorialMessageHidden += OnMessageHidden;
  }

  //-----------------------------------------------------------------------------

  public override void OnDisable()
  {
    base.OnDisable();
    EventManager.OnTutorialMessageHidden -= OnMessageHidden;
  }

  //=============================================================================
  //
  //=============================================================================

  private void OnMessageHidden(TutorialMessage message)
  {
    // With m_message unassigned the null check rejects every notification. Otherwise only the
    // configured message counts.
    if (m_state == State.ACTIVE && m_message != null && m_message == message)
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
      }
    }
  } // end OnMessageHidden
  
  //-----------------------------------------------------------------------------

  protected override void RaiseEvent()
	{																
    base.RaiseEvent();
    // Lanzo el comando
    PlayerManager player = FindObjectOfType(typeof(PlayerManager)) as PlayerManager;
    // The player is looked up for every command, including FILL_DAZHAO and NONE.
    switch (m_command)
    {
      case TutorialCommand.FILL_MANA:
        player.m_weapon_ground.Fill();
        break;
      case TutorialCommand.FILL_LIGHTNING:
        player.m_weapon_lightning.m_ammo = player.m_weapon_lightning.m_base_ammo;
        break;
      // The PlayerData flag is set before RaiseOnChongNeng, so its listeners already see DaZhao
      // enabled.
      case TutorialCommand.FILL_DAZHAO:
        PlayerData.m_CanUseDaZhao = true;
        EventManager.RaiseOnChongNeng(true);
        break;
    }
	}

}  // end TutorialTriggerMessageHidden
