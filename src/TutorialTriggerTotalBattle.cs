/*
 * Fires when a battle starts whose number is lower than PlayerData.m_currentBattle while the
 * trigger is ACTIVE, then refills a weapon per m_command. A positive m_delay defers firing to the
 * base Update.
 */
using UnityEngine;

/** Clase para triggers que se activan al comenzar una batalla ya superada
 */ 
public class TutorialTriggerTotalBattle : TutorialTriggerBase
{
  public enum TutorialCommand {FILL_MANA, FILL_LIGHTNING, NONE};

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
    EventManager.OnBattleStarted += OnBattleStarted;
  }

  //-----------------------------------------------------------------------------

  public override void OnDisable()
  {
    base.OnDisable();
    EventManager.OnBattleStarted -= OnBattleStarted;
  }

  //=============================================================================
  //
  //=============================================================================

  private void OnBattleStarted(BattleManager battle)
  {
    // The comparison is strict. With PlayerData.m_currentBattle 5, starting battle 3 fires and
    // starting battle 5 does not.
    if (m_state == State.ACTIVE && PlayerData.m_currentBattle > battle.m_currentBattle)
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
        // DONE keeps later battle starts from firing again until a reset.
        m_state = State.DONE;
      }
    }
  } // end OnBattleStarted
  
  //-----------------------------------------------------------------------------

  protected override void RaiseEvent()
	{																
    base.RaiseEvent();
    // Lanzo el comando
    PlayerManager player = FindObjectOfType(typeof(PlayerManager)) as PlayerManager;
    // FILL_MANA calls Fill on the ground weapon, and FILL_LIGHTNING sets m_ammo to m_base_ammo.
    // Both run after listeners have been notified.
    switch (m_command)
    {
      case TutorialCommand.FILL_MANA:
        player.m_weapon_ground.Fill();
        break;
      case TutorialCommand.FILL_LIGHTNING:
        player.m_weapon_lightning.m_ammo = player.m_weapon_lightning.m_base_ammo;
        break;
    }
	}

}  // end TutorialTriggerTotalBattle
