/*
 * Fires on a two-point input reported by EventManager while the trigger is ACTIVE. It then runs a
 * command: refilling a weapon, or asking the battle spawner for the wave named in m_nextWaveId. A
 * positive m_delay defers firing to the base Update.
 */
using UnityEngine;

/** Clase para triggers que se activan al realizar un elemental power
 */ 
public class TutorialTriggerUsedElementalPower : TutorialTriggerBase
{
  /// <summary>
  /// SPAWN_WAVE is the only command that reads m_nextWaveId.
  /// </summary>
  public enum TutorialCommand {FILL_MANA, FILL_LIGHTNING, NONE, SPAWN_WAVE};

  public int m_battleIndex;
  public string m_nextWaveId;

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
    EventManager.OnInputTwoVector += OnInputTwoVector;
  }

  //-----------------------------------------------------------------------------

  public override void OnDisable()
  {
    base.OnDisable();
    EventManager.OnInputTwoVector -= OnInputTwoVector;
  }

  //=============================================================================
  //
  //=============================================================================

  private void OnInputTwoVector(Vector3 start, Vector3 end)
  {
    // The start and end points are not examined; any two-point input counts while ACTIVE.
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
      }
    }
  } // end OnInputTwoVector

  //-----------------------------------------------------------------------------

  protected override void RaiseEvent()
	{																
    base.RaiseEvent();
    // Lanzo el comando
    PlayerManager player = FindObjectOfType(typeof(PlayerManager)) as PlayerManager;
    switch (m_command)
    {
      case TutorialCommand.FILL_MANA:
        player.m_weapon_ground.Fill();
        break;
      case TutorialCommand.FILL_LIGHTNING:
        player.m_weapon_lightning.m_ammo = player.m_weapon_lightning.m_base_ammo;
        break;

      // Spawn nuevo wave
      case TutorialCommand.SPAWN_WAVE:
        // A null or empty id skips the spawn, so SPAWN_WAVE without an id acts like NONE. The
        // BattleManager is looked up only when a spawn will happen.
        if (m_nextWaveId != null && m_nextWaveId != string.Empty)
        {
          BattleManager battle = FindObjectOfType(typeof(BattleManager)) as BattleManager;
          battle.m_spawner.SpawnWaveByID(m_nextWaveId);
        }
        break;
    }
	}
  
}  // end TutorialTriggerUsedElementalPower
