/*
 * Watches mana values reported by EventManager and fires once a value reaches m_manaValue during
 * battle m_battleIndex, while the trigger is ACTIVE. The BattleManager is cached in Awake and its
 * m_currentBattle is read on every report.
 */
using UnityEngine;

/** Clase para triggers que se activan cuando el jugador alcanza un  
 * cierto nivel de mana
 */ 
public class TutorialTriggerManaNumber : TutorialTriggerBase
{
  /// <summary>
  /// The threshold is inclusive: with 1.0, a report of exactly 1.0 fires.
  /// </summary>
  public float m_manaValue = 1.0f;
  public int m_battleIndex;

  private BattleManager m_battle;

  //=============================================================================
  //
  //=============================================================================

  public override void Awake()
  {
    base.Awake();
    // Found once in Awake, so a BattleManager must already be in the scene when this object
    // awakes.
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
    EventManager.OnPlayerManaValue += HandlePlayerMana;
  }

  //-----------------------------------------------------------------------------

  public override void OnDisable()
  {
    base.OnDisable();
    EventManager.OnPlayerManaValue -= HandlePlayerMana;
  }

  //=============================================================================
  //
  //=============================================================================

  private void HandlePlayerMana(float mana)
  {
    // All three checks must hold. A report below the threshold or in another battle leaves the
    // trigger ACTIVE for later reports.
    if (m_state == State.ACTIVE && mana >= m_manaValue && m_battleIndex == m_battle.m_currentBattle)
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
        m_state = State.DONE;
      }
    }
  } // end HandlePlayerMana

}  // end TutorialTriggerManaNumber
