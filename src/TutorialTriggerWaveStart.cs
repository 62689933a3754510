/*
 * Fires when the wave with id m_waveId starts while the trigger is ACTIVE, then refills a weapon
 * per m_command. A positive m_delay defers firing to the base Update.
 */
using UnityEngine;

/** Clase para triggers que se activan al iniciar un wave determinado
 */ 
public class TutorialTriggerWaveStart : TutorialTriggerBase
{
  public enum TutorialCommand {FILL_MANA, FILL_LIGHTNING, NONE};

  public int m_battleIndex;
  public string m_waveId;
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
    EventManager.OnWaveStarted += OnWaveStarted;
  }

  //-----------------------------------------------------------------------------

  public override void OnDisable()
  {
    base.OnDisable();
    EventManager.OnWaveStarted -= OnWaveStarted;
  }

  //=============================================================================
  //
  //=============================================================================

  private void OnWaveStarted(string id)
  {
    // Only the wave id is compared, so a wave with that id starting in any battle fires the
    // trigger.
    if (m_state == State.ACTIVE && id == m_waveId)
    {
      // Hay delay?
      if (m_delay > 0.0f)
      {
        // The delay counts from the wave's start.
        m_timer = 0.0f;
        m_state = State.DELAY;
      }
      // No, disparo el evento
      else
        RaiseEvent();
    }
  } // end OnWaveStarted
  
  //-----------------------------------------------------------------------------

  protected override void RaiseEvent()
	{																
    base.RaiseEvent();
    // Lanzo el comando
    PlayerManager player = FindObjectOfType(typeof(PlayerManager)) as PlayerManager;
    // FILL_LIGHTNING sets m_ammo to m_base_ammo directly, whereas FILL_MANA calls Fill; NONE
    // changes nothing.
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

}  // end TutorialTriggerWaveStart
