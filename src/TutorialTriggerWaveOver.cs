/*
 * Fires when the wave with id m_waveId ends while the trigger is ACTIVE and the current battle
 * matches m_battleIndex. It then refills a weapon per m_command and, if m_nextWaveId is set,
 * spawns that wave. The BattleManager cached in Awake serves the battle check, and firing looks
 * one up again for the spawn.
 */
using UnityEngine;

/** Clase para triggers que se activan al acabar un wave
 */ 
public class TutorialTriggerWaveOver : TutorialTriggerBase
{
  public enum TutorialCommand {FILL_MANA, FILL_LIGHTNING, NONE};

  /// <summary>
  /// Zero acts as a wildcard that matches any battle.
  /// </summary>
  public int m_battleIndex;
  public string m_waveId;
  public TutorialCommand m_command;
  public string m_nextWaveId;

  private BattleManager m_battle;

  //=============================================================================
  //
  //=============================================================================

  public override void Awake()
  {
    base.Awake();
    m_battle = FindObjectOfType(typeof(BattleManager)) as BattleManager;
  }

  public override void Start()
  {
    base.Start();
  }

  //-----------------------------------------------------------------------------

  public override void OnEnable()
  {
    base.OnEnable();
    EventManager.OnWaveEnded += OnWaveEnded;
  }

  //-----------------------------------------------------------------------------

  public override void OnDisable()
  {
    base.OnDisable();
    EventManager.OnWaveEnded -= OnWaveEnded;
  }

  //=============================================================================
  //
  //=============================================================================

  private void OnWaveEnded(string id)
  {
    // Example: m_battleIndex 0 fires when the wave ends in any battle, while m_battleIndex 2
    // requires m_battle.m_currentBattle to be 2. The wave id must match exactly.
    if (m_state == State.ACTIVE && id == m_waveId && ((m_battle.m_currentBattle == m_battleIndex) || m_battleIndex == 0))
    {
      // Hay delay?
      if (m_delay > 0.0f)
      {
        m_timer = 0.0f;
        m_state = State.DELAY;
      }
      // No, disparo el evento
      else
        RaiseEvent();
    }
  } // end OnWaveEnded
  
  //-----------------------------------------------------------------------------

  protected override void RaiseEvent()
	{																
    base.RaiseEvent();
    // Lanzo el comando
    PlayerManager player = FindObjectOfType(typeof(PlayerManager)) as PlayerManager;
    // NONE skips the refill but not the follow-up wave below.
    switch (m_command)
    {
      case TutorialCommand.FILL_MANA:
        player.m_weapon_ground.Fill();
        break;
      case TutorialCommand.FILL_LIGHTNING:
        player.m_weapon_lightning.m_ammo = player.m_weapon_lightning.m_base_ammo;
        break;
    }

    // Quedcamos pendinties de si queremos un wave nuevo
    if (m_nextWaveId != null && m_nextWaveId != string.Empty)
    {
      // Reached only with a non-empty m_nextWaveId, whatever m_command is, after the listeners and
      // the refill have run.
      BattleManager battle = FindObjectOfType(typeof(BattleManager)) as BattleManager;
      battle.m_spawner.SpawnWaveByID(m_nextWaveId);
    }
	}

}  // end TutorialTriggerWaveOver
