/*
 * Runs one battle, called a day, as a state machine that Update polls every frame. StartGame
 * enters IDLE_BEFORE_START, and a short pause later ACTIVE. In ACTIVE, difficulty, enemy capacity,
 * spawn rate and speed step toward the limits of the current BattleProperties. When the final-wave
 * time has passed and the field is clear, a delayed final wave spawns, and clearing it leads to a
 * win. SetState stamps m_stateTimer and runs each state's entry setup, while the EventManager
 * handlers feed kills, damage and gold into score, kill streak and gold counters. LoadBattles,
 * called from Start, must fill m_battles and create the spawner before any battle goes ACTIVE.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

public class BattleManager : MonoBehaviour
{
    // Tracks the current state of the battle.
	public enum BattleState
    {
		IDLE,
		IDLE_BEFORE_START,
		IDLE_BEFORE_END_WIN,
		IDLE_BEFORE_END_LOSE,
		REVIVE,
		ACTIVE,
		WAITING_FINAL_WAVE,
		FINAL_WAVE_DELAY,
		FINAL_WAVE
	}
	
	public const float GOLD_KILLSTREAK			= 0.8f;			// How much gold will be added based on the times 
																// a player kills enemies without no hit.

	public ScreenGame m_screen;
    
    public SpawnManager m_spawner;
	public PlayerManager m_player;
	
	/// <summary>
	/// Battle number counted from 1: IncrementBattles and ChangeArena subtract 1 from it, but
	/// SetState uses it unchanged as the index into m_battles.
	/// </summary>
	public int m_currentBattle					= 1;
	
	public BattleState m_state;
	/// <summary>
	/// Holds the state that was interrupted when OnPlayerDied switched to REVIVE.
	/// </summary>
	public BattleState m_LastState;
	
	public bool m_tutorial;
	
	public int m_difficulty;
	/// <summary>
	/// Seconds between one-step difficulty increases, computed when ACTIVE is entered; the
	/// timestamp below marks the last increase.
	/// </summary>
	public float m_difficultyRiseTime;
	public float m_difficultyLastRiseTimeStamp = 0.0f;

	public float m_enemiesCurrentSpeed;
	public float m_enemiesCurrentSpeedRiseTime;
	public float m_enemiesCurrentSpeedLastRiseTimeStamp;

	public float m_killstreakBaseTime;
	public float m_killstreakBaseGain;
	public float m_killstreakDimnish;
	public int m_killstreakMax;
	
	/// <summary>
	/// m_killstreak counts kills in the open streak; m_killstreakTime is the window in seconds
	/// after m_killstreakTimeStamp before the streak is paid out.
	/// </summary>
	public int m_killstreak						= 0;
	public int m_killstreakValue				= 0;
	public float m_killstreakGain;
	public float m_killstreakTime;
	public float m_killstreakTimeStamp			= 0.0f;
	/// <summary>
	/// A streak shorter than this pays no gold bonus, but it still updates the streak records.
	/// </summary>
	public int m_showKillStreakMin				= 5;

	public int m_battleKillStreakMax			= 0;
	
	public int m_score							= 0;
	public int m_killCount						= 0;
	
	public int m_battleScore					= 0;
	public int m_battleKillCount				= 0;
	
	public int m_dayGoldGain					= 0;
	public int m_totalGoldGain					= 0;
	public int m_dayDamageTaken					= 0;
	
	/// <summary>
	/// Time.time at the moment the current state was entered, set by SetState and used by Update
	/// for the idle and final-wave delays.
	/// </summary>
	float m_stateTimer							= 0.0f;
	public float m_totalBattleTimer			    = 0.0f;
	
	public GameObject[] m_arenaModels;
	int m_currentArena = 0;
	
	bool m_draw_grid							= false;

	InputManager m_input;

	List<BattleProperties> m_battles;
	
	int m_minCapacity;
	public float m_minCapacityRiseTime;
	public float m_minCapacityLastRiseTimeStamp = 0.0f;
	
	int m_maxCapacity;
	public float m_maxCapacityRiseTime;
	public float m_maxCapacityLastRiseTimeStamp = 0.0f;
	
	float m_spawnRate;
	public float m_spawnRateRiseTime;
	public float m_spawnRateLastRiseTimeStamp = 0.0f;

	private readonly float m_endIdleTime		= 2.0f;
	private readonly float m_startIdleTime		= 2.0f;

	public bool m_isLost		                = false;
	public int m_battleXp		                = 0;
	public bool m_battleIncremented	            = false;

	private AISimulation m_sim		            = null;

	public const string SOUND_ID_DAY_START		= "DAY_START";
	public const string SOUND_ID_DAY_END		= "DAY_END";
	public const string SOUND_ID_GAME_OVER		= "GAME_OVER";
	public const string SOUND_ID_FINAL_WAVE		= "FINAL_WAVE";

	private const float FINAL_WAVE_DELAY_DURATION	= 2.0f;

	// --------------------------------------------------------------------

	void Start()
	{
        // Falls back to looking up the game screen through MenuManager when none is assigned in
        // the scene.
        if(m_screen == null)
        {
            m_screen = (ScreenGame)MenuManager.instance.GetScreen("ScreenGame");
        }
		
		// Copies the kill streak tuning from GameSettings; ResetKillStreak later reads
		// m_killstreakBaseTime from it.
		ApplyGameSettings();
		
		// In a zoo level no battles are loaded, so m_battles, the spawner and the input manager
		// are not set up here.
		if (!Console.instance.ZooLevel)
			LoadBattles("Battles1");
		
		m_player.m_input_active = false;

		// Uses m_currentBattle, which LoadBattles may just have replaced with the configured start
		// battle.
		ChangeArena();
	}// end function Start
	
	// --------------------------------------------------------------------

	/// <summary>
	/// Updates the battle manager timers, controls state machine and kill streaks.
	/// </summary>
	void Update()
	{
		switch (m_state)
        {
			// Returning here also skips the kill streak check and the spawner tick at the end of
			// Update.
			case BattleState.IDLE:
				return;
			
			case BattleState.ACTIVE:
				m_totalBattleTimer += Time.deltaTime;
				UpdateStateDay();
				break;
			
			case BattleState.WAITING_FINAL_WAVE:
				m_totalBattleTimer += Time.deltaTime;
				UpdateStateWaitingFinalWave();
				break;

			case BattleState.FINAL_WAVE_DELAY:
				m_totalBattleTimer += Time.deltaTime;
				// For example, entering FINAL_WAVE_DELAY at Time.time 50 switches to FINAL_WAVE on
				// the first frame at or after 52.
				if (Time.time >= m_stateTimer + FINAL_WAVE_DELAY_DURATION)
				{
					SetState(BattleState.FINAL_WAVE);
				}
				break;

			case BattleState.FINAL_WAVE:
				m_totalBattleTimer += Time.deltaTime;
				UpdateStateFinalWave();
				break;
			
			case BattleState.IDLE_BEFORE_START:
				if (Time.time >= m_stateTimer + m_startIdleTime)
					SetState(BattleState.ACTIVE);
				break;
			
			case BattleState.REVIVE:
				break;
			
			case BattleState.IDLE_BEFORE_END_WIN:
				// WonBattle goes through EndBattle, which sets IDLE, so this block runs only once
				// per win.
				if (Time.time - m_stateTimer > m_endIdleTime)
				{
					m_isLost = false;
					
					// Runs before m_currentBattle is advanced below, so progress and best score
					// are recorded for the battle just won.
					IncrementBattles();
					WonBattle();
					EventManager.RaiseOnBattleWon(this);
					
					// Check if should start AI simulation test
					if (GameManager.DEBUG_ENABLED)
					{
						if (m_sim == null)
						{
							m_sim = FindObjectOfType(typeof(AISimulation)) as AISimulation;
						}
						
						// In a debug AI simulation, once the stored progress passes the
						// simulation's duration, the player data is reset and the battle number
						// restarts: it is set to 1 here and becomes 2 at the next line.
						if (m_sim != null && m_sim.duration < PlayerData.m_currentBattle && m_sim.simulating)
						{
							PlayerData.CreateDefault();
							m_currentBattle = 1;
						}
					}
					
					// Moves to the following battle number; StartGame overwrites it when the next
					// battle begins.
					m_currentBattle++;
				}
				break;
			
			case BattleState.IDLE_BEFORE_END_LOSE:
				if (Time.time - m_stateTimer > m_endIdleTime)
				{
					LostBattle();
				}
				else
				{
					// During the lose pause this return skips the kill streak check and the
					// spawner tick; the win pause does not return.
					return;
				}
				break;

			default:
				break;
		}

		// A streak ends when no enemy was damaged for m_killstreakTime seconds;
		// AccumulateKillStreak pays it out and resets it.
		if (Time.time > m_killstreakTimeStamp + m_killstreakTime)
		{
			AccumulateKillStreak();
		}

		// The spawner is ticked from here, after the state logic of this frame.
		m_spawner.Update();

		if (m_draw_grid && GameManager.DEBUG_ENABLED)
			NavigationGrid.DebugDrawGridState();
	}// end function Update

	void OnEnable()
	{
		// Each subscription here is removed in OnDisable, so handlers do not run while the
		// component is disabled.
		EventManager.OnPlayerDied			  += OnPlayerDied;
		EventManager.OnEnemyDie				  += OnEnemyDie;
		EventManager.OnPlayerTakeDamage       += OnPlayerTakeDamage;
		EventManager.OnEnemyTookDamage		  += OnEnemyTookDamage;
		EventManager.OnAddGold				  += OnAddGold;
        EventManager.OnDebugToggleGrid        += HandleDebugToggleGrid;
        EventManager.OnDebugForceEndDay       += OnDebugForceEndDay;
        EventManager.OnTutorialMessageShown   += OnTutorialMessageShown;
		EventManager.OnTutorialMessageHidden  += OnTutorialMessageHidden;
		EventManager.OnUIMenuShown			  += OnUIMenuShown;
		EventManager.OnEnemyPickup			  += OnEnemyPickup;
		
	}// end function OnEnable

	void OnDisable()
	{
		EventManager.OnPlayerDied			  -= OnPlayerDied;
		EventManager.OnEnemyDie				  -= OnEnemyDie;
		EventManager.OnPlayerTakeDamage       -= OnPlayerTakeDamage;
		EventManager.OnEnemyTookDamage		  -= OnEnemyTookDamage;
		EventManager.OnAddGold				  -= OnAddGold;
        EventManager.OnDebugToggleGrid        -= HandleDebugToggleGrid;
        EventManager.OnDebugForceEndDay       -= OnDebugForceEndDay;
        EventManager.OnTutorialMessageShown   -= OnTutorialMessageShown;
		EventManager.OnTutorialMessageHidden  -= OnTutorialMessageHidden;
		EventManager.OnUIMenuShown			  -= OnUIMenuShown;
		EventManager.OnEnemyPickup			  -= OnEnemyPickup;
	}// end function OnDisable

	/// <summary>
	/// Start the battle for the specified battle day number.
	/// </summary>
	/// <param name="battle">The battle day to be started</param>
	public void StartGame(int battle)
	{
		// Set before SetState, because SetStateIdleBeforeStart clamps this value to the loaded
		// battle list.
		m_currentBattle				= battle;
		m_battleIncremented			= false;
		SetState(BattleState.IDLE_BEFORE_START);
		
		// call battle started event
		EventManager.RaiseOnBattleStarted(this);
	}// end function StartGame

	// --------------------------------------------------------------------
	
	/// <summary>
	/// Changes the battle state and runs the setup required when entering the new state.
	/// </summary>
	/// <param name="state">The new game state</param>
	public void SetState(BattleState state)
	{
		m_state = state;
		// Every transition restarts the state clock, including transitions into the same state.
		m_stateTimer = Time.time;

		switch (m_state)
		{
			case BattleState.IDLE:
				break;

			case BattleState.ACTIVE:
				// Spawner variable setup 
				m_difficultyRiseTime		= GameSettings.m_finalWaveTime / ( m_battles[ m_currentBattle ].MaxDifficulty - m_battles[ m_currentBattle ].MinDifficulty );
				
				m_difficulty				= m_battles[ m_currentBattle ].MinDifficulty;
				
				m_enemiesCurrentSpeed 		= m_battles[ m_currentBattle ].MinSpeed;
				// Speed rises in steps of 0.1, hence the extra division by 10: 120 s over a range
				// of 1.0 to 2.0 gives 12 s per step, or 10 steps.
				m_enemiesCurrentSpeedRiseTime = GameSettings.m_finalWaveTime / ( m_battles[ m_currentBattle ].MaxSpeed - m_battles[ m_currentBattle ].MinSpeed ) / 10.0f;

				m_minCapacity				= m_battles[m_currentBattle].StartMinCapacity;
				m_minCapacityRiseTime		= GameSettings.m_finalWaveTime / ( m_battles[ m_currentBattle ].EndMinCapacity - m_battles[ m_currentBattle ].StartMinCapacity);
				
				m_maxCapacity				= m_battles[m_currentBattle].StartMaxCapacity;
				m_maxCapacityRiseTime		= GameSettings.m_finalWaveTime / ( m_battles[ m_currentBattle ].EndMaxCapacity - m_battles[ m_currentBattle ].StartMaxCapacity);
				
				m_spawnRate					= m_battles[m_currentBattle].StartSpawnRate;
				m_spawnRateRiseTime			= GameSettings.m_finalWaveTime / ( m_battles[ m_currentBattle ].EndSpawnRate - m_battles[ m_currentBattle ].StartSpawnRate);
				
				m_totalBattleTimer			= 0.0f;
				// All the rise clocks start now, so the first increase of each value comes one
				// full interval after the day starts.
				m_difficultyLastRiseTimeStamp = m_enemiesCurrentSpeedLastRiseTimeStamp = m_minCapacityLastRiseTimeStamp = m_maxCapacityLastRiseTimeStamp = m_spawnRateLastRiseTimeStamp = Time.time;

				m_spawner.SetDifficulty(m_difficulty, m_spawnRate, m_battles[m_currentBattle].StartMinCapacity, m_battles[m_currentBattle].StartMaxCapacity, m_enemiesCurrentSpeed);
				m_spawner.EnableSpawning();
				GameManager.instance.m_music.Play(MusicManager.Track.GAME);

				EventManager.RaiseOnLevelDayStart(this);
				break;
			
			case BattleState.IDLE_BEFORE_START:
				SetStateIdleBeforeStart();
				break;
			
			case BattleState.IDLE_BEFORE_END_WIN:
                // Input and music stop at once, while the win itself is applied only after
                // m_endIdleTime in Update.
                m_player.m_input_active = false;
                GameManager.instance.m_music.Stop();
				SoundManager.PlaySound(audio, SOUND_ID_DAY_END, false, false, 0.0f);
				m_screen.ShowIdleBeforeEnd(true);
				break;

			case BattleState.WAITING_FINAL_WAVE:
				// The spawner is told to hold off before the final wave; Update then waits for the
				// field to clear.
				m_spawner.DelayBeforeFinalWave();
				break;

			case BattleState.FINAL_WAVE_DELAY:
				m_screen.ShowOsf("FinalWaveOsf");
				SoundManager.StopSound(audio);
				SoundManager.PlaySound(audio, SOUND_ID_FINAL_WAVE, false, false, 0.0f);
				break;

			case BattleState.FINAL_WAVE:
				// The wave definition comes from the current battle's properties.
				m_spawner.SpawnFinalWave(m_battles[m_currentBattle].FinalWave);
				break;

			case BattleState.REVIVE:
				// Update neither advances nor leaves REVIVE; it only runs the kill streak check
				// and the spawner tick.
				m_screen.ShowIdleBeforeEnd(false);
				break;
			
			case BattleState.IDLE_BEFORE_END_LOSE:
				m_player.m_input_active = false;
                GameManager.instance.m_music.Stop();
                SoundManager.StopSound(audio);
				SoundManager.PlaySound(audio, SOUND_ID_GAME_OVER, false, false, 0.0f);
				break;
		}
	}// end function SetState

	private void SetStateIdleBeforeStart()
	{
		m_stateTimer = Time.time;
		
		// Replaying past the last loaded battle reuses the last one: with 10 battles, battle 12
		// becomes index 9.
		if (m_currentBattle >= m_battles.Count)
			m_currentBattle = m_battles.Count - 1;
		
		m_tutorial						= false;

		m_totalGoldGain					= 0;
		m_score							= 0;
		m_isLost						= false;
		m_battleXp						= 0;
		m_killCount						= 0;
		// The kill streak record is cleared at the start of every battle, along with the other
		// per-battle counters.
		m_killstreakMax					= 0;
		m_battleScore					= 0;
		m_battleKillStreakMax			= 0;
		m_battleKillCount				= 0;
		m_dayGoldGain					= 0;
		
		m_player.UpdatePlayer();
		m_dayDamageTaken				= 0;
		// Reset after the counters so that any open streak is discarded without paying gold.
		ResetKillStreak();
		
		m_player.m_input_active			= true;
		GameManager.instance.m_music.Stop();
		SoundManager.PlaySound(audio, SOUND_ID_DAY_START, false, false, 0.0f);
		// Prepares the weapons and input for a fresh day so no aim or firing carries over from the
		// previous battle.
		m_player.m_weapon_ballista.HookProjectile(true);
		m_input.Reset();
		m_player.m_weapon_lightning.StopFire();
	}
	
	private void UpdateStateDay()
	{
		UpdateDifficulty();
		UpdateMinCapacity();
		UpdateMaxCapacity();
		UpdateSpawnRate();
		UpdateSpeed();

		// Once the accumulated ACTIVE time reaches the final-wave time, the ramp-up stops and the
		// day waits for the field to clear.
		if (m_totalBattleTimer >= GameSettings.m_finalWaveTime)
		{
			SetState(BattleState.WAITING_FINAL_WAVE);
		}
	}
	
	private void UpdateDifficulty()
	{
		// The change event is raised whenever the interval has passed, even when difficulty is
		// already at its maximum and does not rise.
		if (Time.time > m_difficultyLastRiseTimeStamp + m_difficultyRiseTime)
		{
			if (m_difficulty + 1 <= m_battles[m_currentBattle].MaxDifficulty)
			{
				++m_difficulty;
				m_spawner.RaiseDifficulty(m_difficulty);
				m_difficultyLastRiseTimeStamp = Time.time;
			}
			
			EventManager.RaiseOnDifficultyChange();
		}
	}
	
	private void UpdateMinCapacity()
	{
		// Capacity rises by one per interval and never beyond EndMinCapacity; the new value is
		// written straight into the spawner's range.
		if ((Time.time > (m_minCapacityLastRiseTimeStamp + m_minCapacityRiseTime)) && (m_minCapacity + 1 <= m_battles[ m_currentBattle ].EndMinCapacity))
		{
			m_minCapacity++;
			m_spawner.m_enemies_count_range.min = m_minCapacity;
			m_minCapacityLastRiseTimeStamp = Time.time;
		}
	}
	
	private void UpdateMaxCapacity()
	{
		if ((Time.time > (m_maxCapacityLastRiseTimeStamp + m_maxCapacityRiseTime)) && (m_maxCapacity + 1 <= m_battles[ m_currentBattle ].EndMaxCapacity))
		{
			m_maxCapacity++;
			m_spawner.m_enemies_count_range.max = m_maxCapacity;
			m_maxCapacityLastRiseTimeStamp = Time.time;
		}
	}
	
	private void UpdateSpeed()
	{
		// Checking current + 0.1 against MaxSpeed keeps the float from stepping past the maximum.
		if ((Time.time > (m_enemiesCurrentSpeedLastRiseTimeStamp + m_enemiesCurrentSpeedRiseTime)) && (m_enemiesCurrentSpeed + .1f <= m_battles[ m_currentBattle ].MaxSpeed))
		{
			m_enemiesCurrentSpeed += .1f;
			m_spawner.m_enemiesSpeed = m_enemiesCurrentSpeed;
			m_enemiesCurrentSpeedLastRiseTimeStamp = Time.time;
		}
	}
	
	private void UpdateSpawnRate()
	{
		// The spawn rate rises by whole steps up to EndSpawnRate and is pushed straight to the
		// spawner.
		if ((Time.time > (m_spawnRateLastRiseTimeStamp + m_spawnRateRiseTime)) && (m_spawnRate + 1 <= m_battles[ m_currentBattle ].EndSpawnRate))
		{
			++m_spawnRate;
			
			m_spawner.m_wave_spawnrate = m_spawnRate;
			m_spawnRateLastRiseTimeStamp = Time.time;
		}
	}

	private void UpdateStateWaitingFinalWave()
	{
		// Advances the timer again so this state gets enough time to be updated
		// instead of being skipped in the work flow.
		m_totalBattleTimer += Time.deltaTime;
		
		// Waits until no enemies are alive and no waves are queued, so the final wave never
		// overlaps normal spawns.
		if (m_spawner.m_enemies.Count == 0 && m_spawner.m_enqueued_waves.Count == 0)
		{
			SetState(BattleState.FINAL_WAVE_DELAY);
		}
	}

	private void UpdateStateFinalWave()
	{
		// The day is won only when the final wave is fully cleared, with nothing queued.
		if (m_spawner.m_enemies.Count == 0 && m_spawner.m_enqueued_waves.Count == 0)
		{
			SetState(BattleState.IDLE_BEFORE_END_WIN);
		}
	}

	private void IncrementBattles()
	{
		// Stored progress advances only when the battle just won is the furthest reached and is
		// below BATTLES_SIZE. With stored progress 5, winning battle 3 changes nothing, while
		// winning battle 5 sets it to 6.
		if (m_currentBattle < PlayerData.BATTLES_SIZE && (m_currentBattle >= PlayerData.m_currentBattle))
		{
			PlayerData.m_currentBattle++;
			m_battleIncremented = true;
		}
		
		// The history array is indexed from 0, so battle n uses entry n - 1.
		PlayerData.m_battlesHistory[ m_currentBattle - 1 ].unlocked = true;
		
		if (m_battleScore > PlayerData.m_battlesHistory[ m_currentBattle - 1 ].bestScore)
		{
			PlayerData.m_battlesHistory[ m_currentBattle - 1 ].bestScore = m_battleScore;
		}
	}
	
	private void EndBattle()
	{
		// Entering IDLE first stops Update from running state logic, and the payout below settles
		// any streak still open.
		SetState(BattleState.IDLE);
		PlayerData.m_totalBattles++;
		
		AccumulateKillStreak();
		m_player.m_weapon_ballista.ImmidiateReload();
		
		EventManager.RaiseOnBattleOver(this);
	}
	
	private void AddKillStreak(int score_value)
	{
		m_killstreak++;
		
		m_killstreakValue += score_value;
		
		// Every kill after the first adds gain and shortens the window: with a base of 3 s and a
		// diminish of 0.2, four kills leave 3 - 3 × 0.2 = 2.4 s.
		if (m_killstreak > 1)
		{
			m_killstreakGain += m_killstreakBaseGain;
			m_killstreakTime -= m_killstreakDimnish;
		}
		
		// Each kill restarts the window.
		m_killstreakTimeStamp = Time.time;
	}
	
	private void AccumulateKillStreak()
	{
		int gold_bonus = 0;
		
		if (m_killstreak >= m_showKillStreakMin)
		{
			float permanent_modifier = PropertiesManager.m_permanent.GetProperty("scavenge").GetModifier(PlayerData.m_scavengeLevel) + 1;
			// Bonus = (scavenge modifier + 1) × 0.8 × streak^1.5. A streak of 9 with a modifier of
			// 0 gives 0.8 × 27 = 21.6, which truncates to 21 before the battle's gold multiplier
			// is applied.
			gold_bonus = (int)(permanent_modifier * GOLD_KILLSTREAK * Mathf.Pow(m_killstreak, 1.5f));
			gold_bonus = Mathf.FloorToInt(gold_bonus * ScoreManager.GetGoldMultiplierForBattle(m_currentBattle));

			// The coin doubler doubles only what is added to PlayerData; the day and total gains
			// below record the undoubled bonus.
			PlayerData.m_LianShaGold += PlayerData.m_coinDoublerEnabled ? gold_bonus * 2 : gold_bonus;
			
			m_dayGoldGain += gold_bonus;
			m_totalGoldGain += gold_bonus;
		}
		
		if (m_killstreak > m_battleKillStreakMax)
		{
			m_battleKillStreakMax = m_killstreak;
		}
		
		if (m_killstreak > m_killstreakMax)
		{
			m_killstreakMax = m_killstreak;
		}
		
		// The event is raised for every payout, including a bonus of 0 for short streaks.
		EventManager.RaiseOnLevelManagerKillstreak(m_killstreak, gold_bonus);
		ResetKillStreak();
	}
	
	private void ResetKillStreak()
	{
		m_killstreak				= 0;
		m_killstreakValue			= 0;
		// A gain of 1.0 and the base window restore the starting values that AddKillStreak builds
		// on.
		m_killstreakGain			= 1.0f;
		m_killstreakTime			= m_killstreakBaseTime;
	}
	
	void ChangeArena()
	{
		// Each arena lasts m_arenaChangingDays battles and the arenas then cycle: with 5 days and
		// 3 arenas, battle 12 gives 11 / 5 = 2 and arena 2, while battle 16 gives 3 % 3 = 0.
		m_currentArena = ((m_currentBattle - 1) / GameSettings.m_arenaChangingDays) % m_arenaModels.Length;
		
		for (int i = 0; i < m_arenaModels.Length; i++)
		{
			// Exactly one arena model is left active; all the others are deactivated with their
			// children.
			m_arenaModels[ i ].SetActiveRecursively(i == m_currentArena);
		}
	}
	
	/// <summary>
	/// Same as the private overload, but it selects the arena for a given battle number instead of
	/// the current one.
	/// </summary>
	public void ChangeArena(int battle)
	{
		m_currentArena = ((battle - 1) / GameSettings.m_arenaChangingDays) % m_arenaModels.Length;
		
		for (int i = 0; i < m_arenaModels.Length; i++)
		{
			m_arenaModels[ i ].SetActiveRecursively(i == m_currentArena);
		}
	}
	
	private void CleanUp()
	{
		SetState(BattleState.IDLE);
		m_player.m_input_active = false;
		m_player.ResetPlayer();
		
		// Grid cells are freed before each enemy is deactivated, and only then is the list
		// cleared, so no occupied cells are left behind.
		foreach (EnemyEntity entity in m_spawner.m_enemies)
		{
			NavigationGrid.FreeGrid(entity.m_position, entity.m_size);
			entity.SetInactive();
		}
		
		NavigationGrid.RemoveLocators();
		
		m_spawner.m_enemies.Clear();
		m_spawner.DisableSpawning();

		// Runs last, after every enemy has been set inactive.
		ResourcePool.ClearInactive();
	}// end function CleanUp
	
	private void LoadBattles(string battleId)
	{
		PlayerData.ResetTemporary();
		m_battles = new List<BattleProperties>();
		
		// This is to avoid resetting the player battle to level 1 every time the game scene is restarted. 
		if (GameSettings.m_startBattle != 1 && PlayerData.m_currentBattle == 1)
		{
			PlayerData.m_currentBattle = GameSettings.m_startBattle;
			m_currentBattle = PlayerData.m_currentBattle;
		}
		
		XDocument doc = new XDocument();
		PropertiesManager.LoadPermanentUpgradesProperties("Player/Player");
		
		// One file supplies everything: battle elements, the arena's navigation grid, and spawner
		// settings on the root element.
		doc = FileManager.m_instance.GetFile("Battles/" + battleId);
		
		//load spawn properties by days
		IEnumerable<XElement> nodes = XMLHelper.GetElements("battles/battle", doc);
		// Battles are stored in file order, so an element's position is the index that
		// m_currentBattle selects.
		foreach (XElement node in nodes)
		{
			BattleProperties battle_properties = new BattleProperties(node);
			m_battles.Add(battle_properties);
		}
		//load navigation grid
		XElement navElement = XMLHelper.GetElement("battles/arena", doc);
		NavigationGrid.FromXML(navElement);
		
		//Initialize Spawer Properties
		XElement spawner_node = XMLHelper.GetElement("battles", doc);
		
		// Any spawner assigned in the inspector is replaced by one configured from the file.
		m_spawner = new SpawnManager();
		m_spawner.FromXML(spawner_node);

		doc = FileManager.m_instance.GetFile("Player/Player");
		XElement player_node = XMLHelper.GetElement("player", doc);
		
		// The player is configured from XML only when it is created here; an existing
		// PlayerManager is used as it is.
		if (m_player == null)
		{
			m_player = gameObject.AddComponent<PlayerManager>();
			m_player.FromXML(player_node);
		}

		if (m_input == null)
		{
			m_input = gameObject.AddComponent<InputManager>();
			// The gesture initializer is created only together with a new InputManager, so it is
			// never instantiated twice.
			Instantiate(ResourceManager.GetResource("Gestures/GestureInitializer"));
		}

		EventManager.RaiseOnLevelLoaded(this);
	}// end function LoadBattles
	
	private void ApplyGameSettings()
	{
		m_killstreakBaseTime 	= GameSettings.m_killstreak_time;
		m_killstreakBaseGain 	= GameSettings.m_killstreak_gain;
		m_killstreakDimnish		= GameSettings.m_killstreak_diminish;
		m_showKillStreakMin		= GameSettings.m_showKillStreakMin;
	}

	#region Event handlers ------------------------------------------

	public void OnUIMenuShown(MenuScreen screen)
	{
		// On the game over screen the arena is refreshed and its animation restarted; a failure
		// here, such as a model without an animation, is only logged in debug builds.
		if (screen.name == "ScreenGameOver")
		{
			ChangeArena();
			try
			{
				m_arenaModels[m_currentArena].animation.Stop();
				m_arenaModels[m_currentArena].animation.Play();
			}
			catch (System.Exception ex)
			{
				if (GameManager.DEBUG_ENABLED)
				{
					Debug.Log(ex);
				}
			}
		}
	} // end of OnUIMenuShown

	public void OnTutorialDayEnd()
	{
		SetState(BattleState.IDLE_BEFORE_END_WIN);
	}

	public void AbortBattle()
	{
		// Unlike LostBattle and WonBattle, aborting adds nothing to the total score.
		m_isLost = true;
		EndBattle();
		
		// Clean up all entities
		CleanUp();
	}

	public void LostBattle()
	{
		PlayerData.m_totalScore += m_score;
        EndBattle();

		// Clean up all entities
		CleanUp();
	}

	public void WonBattle()
	{	
		// The score is added to the total before EndBattle and CleanUp reset the battle.
		PlayerData.m_totalScore += m_score;
		EndBattle();
		
		// Clean up all entities
		CleanUp();
	}

	void OnPlayerTakeDamage(int damage)
	{
		m_dayDamageTaken += damage;
	}

	void OnEnemyTookDamage(EnemyEntity e)
	{
		// Any damage to an enemy, not only a kill, restarts the kill streak window.
		m_killstreakTimeStamp = Time.time;
		
		// Enemies that die by reaching the wall give no score, streak, XP or gold.
		if (e.m_hitpoints <= 0.0f && e.m_last_damage_type != DamageType.REACH_WALL)
		{
			AddKillStreak(e.m_score);
			m_battleXp += e.m_xp;
            
            float permanent_modifier = PropertiesManager.m_permanent.GetProperty("scavenge").GetModifier(PlayerData.m_scavengeLevel) + 1;
            // Kill gold = (scavenge modifier + 1) × the enemy's gold, truncated and then floored
            // after the battle multiplier: a modifier of 0.5 with 3 gold gives 4.5, which becomes
            // 4.
            int gold_earned = (int)(permanent_modifier * e.m_gold);
            gold_earned = Mathf.FloorToInt(gold_earned * ScoreManager.GetGoldMultiplierForBattle(m_currentBattle));
            PlayerData.m_TongJiGold += PlayerData.m_coinDoublerEnabled ? gold_earned * 2 : gold_earned;

			m_score += e.m_score;
			m_battleScore += e.m_score;
			m_killCount++;
			m_battleKillCount++;
		}
	}
	
	void OnEnemyDie(EnemyEntity e)
	{
	
	}
	
	void OnPlayerDied()
	{
		m_player.m_input_active = false;
		// Records the interrupted state before REVIVE replaces it.
		m_LastState = m_state;
		SetState(BattleState.REVIVE);
	}
	
	void OnAddGold(int gold)
	{
		// Only the day's tally is updated here; the gold itself is credited elsewhere.
		m_dayGoldGain += gold;
	}
	
	void OnTutorialMessageShown(TutorialMessage t)
	{
		if (t.m_pauseGame)
		{
			// A pausing message slows time to its own scale instead of stopping it outright.
			Time.timeScale	= t.m_pauseTimeScale;
		}
		
		m_tutorial			= true;
		
		if (t.HasButton())
			m_player.m_input_active = false;
	}
	
	void OnTutorialMessageHidden(TutorialMessage t)
	{
		// Time is restored only when it was slowed, so a faster time scale is kept.
		if (Time.timeScale < 1.0f)
			Time.timeScale			= 1.0f;
		
		m_tutorial			= false;
		m_player.m_input_active = true;
	}
	
	void OnEnemyPickup(string pickup)
	{
		if (pickup == "gold")
		{
			// The pickup amount comes from the pickup_gold upgrade level, truncated to a whole
			// number.
			int gold = (int)PropertiesManager.m_permanent.GetProperty("pickup_gold").GetModifier(PlayerData.m_pickupGoldLevel);
			PlayerData.m_currencyGold += PlayerData.m_coinDoublerEnabled ? gold * 2 : gold;
		}
	}
	
	#endregion//Event handlers

	public BattleState State
    {
		get { return m_state; }
		// The setter bypasses SetState, so no entry setup runs and m_stateTimer is not updated.
		set { m_state = value; }
	}// end property State

	#region Debug functionality -------------------------------------

	private void HandleDebugToggleGrid(bool state)
	{
		m_draw_grid = state;

		// Enables or disables the debug renderer of every grid cell to match the new state.
		if (state)
			for (int x = 0; x < NavigationGrid.m_grid_size.x; x++)
				for (int y = 0; y < NavigationGrid.m_grid_size.y; y++)
					NavigationGrid.m_debug_locator_renderers[x, y].enabled = true;
		else
			for (int x = 0; x < NavigationGrid.m_grid_size.x; x++)
				for (int y = 0; y < NavigationGrid.m_grid_size.y; y++)
					NavigationGrid.m_debug_locator_renderers[x, y].enabled = false;
	}// end function HandleDebugToggleGrid
	
	/// <summary>
	/// Ends the current day by disabling the spawning and setting the state to IDLE_BEFORE_END_WIN
	/// </summary>
	private void OnDebugForceEndDay()
	{
		// Spawning is stopped first so no new enemies appear during the win pause.
		m_spawner.DisableSpawning();
		SetState(BattleState.IDLE_BEFORE_END_WIN);
	}
	
	#endregion//Debug functionality
}
