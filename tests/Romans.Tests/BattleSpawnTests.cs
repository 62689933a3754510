using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Romans.Tests
{
	// The spawner and the enemies, through the game's own code and data: the game starts from its first scene and
	// battle 1 is entered as the map enters it; the scene's BattleManager runs the spawner every frame.
	[Collection("Game")]
	public class BattleSpawnTests : IDisposable
	{
		private const float FRAME = 1f / 30f;

		private readonly string m_persistent;
		private readonly BattleManager m_battle;
		private readonly SpawnManager m_spawner;
		private readonly PlayerManager m_player;

		private readonly List<string> m_wavesStarted = new List<string>();
		private readonly List<string> m_wavesEnded = new List<string>();
		private readonly List<string> m_pickups = new List<string>();
		private readonly List<EnemyEntity> m_dead = new List<EnemyEntity>();
		private int m_wallHits;

		public BattleSpawnTests()
		{
			// Pooled entities of an earlier test went with its scene
			ResourcePool.ClearPool();
			m_persistent = GameHost.NewProfileFolder();
			Assert.True(GameHost.StartToMenu(m_persistent));
			// A fixed seed, so the wave choice and the spawn cells come out the same on every run.
			UnityEngine.Random.InitState(1234);
			m_battle = UnityEngine.Object.FindObjectOfType(typeof(BattleManager)) as BattleManager;
			m_spawner = m_battle.m_spawner;
			m_player = m_battle.m_player;

			// These handlers are subscribed before battle 1 is entered, so the opening wave's
			// start is recorded as m_wavesStarted[0].
			EventManager.OnWaveStarted += OnWaveStarted;
			EventManager.OnWaveEnded += OnWaveEnded;
			EventManager.OnEnemyPickup += OnEnemyPickup;
			EventManager.OnEnemyDie += OnEnemyDie;
			EventManager.OnPlayerTakeDamage += OnPlayerTakeDamage;

			GameManager.instance.EnterGameScene(1);
			Assert.True(GameHost.RunUntil(delegate() { return m_battle.State == BattleManager.BattleState.IDLE_BEFORE_START; }, 2f));
		}

		public void Dispose()
		{
			// The handlers come off first, because these events are static and would otherwise
			// keep calling into this finished test.
			EventManager.OnWaveStarted -= OnWaveStarted;
			EventManager.OnWaveEnded -= OnWaveEnded;
			EventManager.OnEnemyPickup -= OnEnemyPickup;
			EventManager.OnEnemyDie -= OnEnemyDie;
			EventManager.OnPlayerTakeDamage -= OnPlayerTakeDamage;
			// LastException is read before the teardown, so only an exception from the test's own
			// run fails it. The assert comes last, so the pool is still cleared on failure.
			Exception thrown = EngineHost.LastException;
			ProfileWorld.Finish(m_persistent);
			ResourcePool.ClearPool();
			Assert.Null(thrown);
		}

		private void OnWaveStarted(string id) { m_wavesStarted.Add(id); }
		private void OnWaveEnded(string id) { m_wavesEnded.Add(id); }
		private void OnEnemyPickup(string pickup) { m_pickups.Add(pickup); }
		private void OnEnemyDie(EnemyEntity enemy) { m_dead.Add(enemy); }
		private void OnPlayerTakeDamage(int damage) { m_wallHits++; }

		private static WaveProperties Wave(string id)
		{
			// The id is padded to two digits. "1" gives "Waves/Wave01", while "101" stays
			// "Waves/Wave101".
			return PropertiesManager.GetWaveProperties("Waves/Wave" + id.PadLeft(2, '0'));
		}

		// Effects shown on the enemy (pooled VFXEntity children)
		private static int EffectsOn(EnemyEntity enemy)
		{
			int count = 0;
			foreach (VFXEntity effect in enemy.GetComponentsInChildren<VFXEntity>(true))
			{
				if (effect.m_is_alive)
					count++;
			}
			return count;
		}

		private static bool HasDifficulty(WaveProperties wave, int difficulty)
		{
			// Each range is inclusive at both ends. A wave with several ranges matches if any one
			// of them does, and an empty list never matches.
			foreach (RangeInt range in wave.m_difficulty)
			{
				if (difficulty >= range.min && difficulty <= range.max)
					return true;
			}
			return false;
		}

		// The battle begun at once with its own waves held back, and the wave of the test's choice on the field
		private List<EnemyEntity> SpawnWave(string id, int count)
		{
			if (m_battle.State != BattleManager.BattleState.ACTIVE)
			{
				// The spawner is disabled only on the first call, right after the battle turns
				// active. That keeps the battle's own waves out of m_enemies.
				m_battle.SetState(BattleManager.BattleState.ACTIVE);
				m_spawner.DisableSpawning();
			}
			m_spawner.SpawnWaveByID(id);
			Assert.True(GameHost.RunUntil(delegate() { return m_spawner.m_enemies.Count >= count; }, 5f), "wave " + id + " did not spawn");
			// A copy is returned, so later spawns and deaths leave the test's list as it is. It
			// can also hold enemies that were already on the field.
			return new List<EnemyEntity>(m_spawner.m_enemies);
		}

		private void KillAll()
		{
			// The loop runs over a copy, so it still holds if a death changes m_enemies.
			foreach (EnemyEntity enemy in new List<EnemyEntity>(m_spawner.m_enemies))
			{
				enemy.TakeDamage(1000f, DamageType.SUPER);
			}
		}

		// ------------------------------------------------------------------ jobs

		[Fact]
		public void WavesSpawnByTheDifficultyAsItRises()
		{
			// Battle 1 begins at difficulty 1 (of 1 to 3) with its mandatory opening wave
			Assert.True(GameHost.RunUntil(delegate() { return m_battle.State == BattleManager.BattleState.ACTIVE; }, 3f));
			Assert.Equal(1, m_spawner.m_difficulty);
			Assert.Equal("1", m_wavesStarted[0]);
			// The opening wave has two enemies. Some may still be pending in the queue, not yet on
			// the field.
			Assert.Equal(2, m_spawner.m_enemies.Count + m_spawner.m_enqueued_waves[0].m_pending.Count);
			foreach (EnemyEntity enemy in m_spawner.m_enemies)
			{
				Assert.Equal(0, enemy.m_position.y);
				Assert.False(NavigationGrid.IsGridEmpty(enemy.m_position, enemy.m_size));
				Assert.Equal("Barbarian", enemy.m_name);
			}

			// The player clears the field every second and the waves keep coming, of difficulty 1 until the battle raises it
			int atOne = 0;
			while (m_spawner.m_difficulty == 1)
			{
				Assert.True(m_battle.m_totalBattleTimer < 45f, "the battle did not raise the difficulty");
				// This is taken before the kill and the wait. Waves started in the second when the
				// difficulty rose are left out, since they may be of difficulty 2.
				atOne = m_wavesStarted.Count;
				KillAll();
				GameHost.Wait(1f);
			}
			Assert.Equal(2, m_spawner.m_difficulty);
			Assert.True(atOne >= 4);
			for (int i = 0; i < atOne; i++)
			{
				Assert.True(HasDifficulty(Wave(m_wavesStarted[i]), 1), "wave " + m_wavesStarted[i] + " at difficulty 1");
			}

			// From now on only the waves of difficulty 2, some harder
			int before = m_wavesStarted.Count;
			for (int second = 0; second < 12; second++)
			{
				KillAll();
				GameHost.Wait(1f);
			}
			Assert.True(m_wavesStarted.Count - before >= 5);
			bool harder = false;
			for (int i = before; i < m_wavesStarted.Count; i++)
			{
				WaveProperties wave = Wave(m_wavesStarted[i]);
				Assert.True(HasDifficulty(wave, 2), "wave " + m_wavesStarted[i] + " at difficulty 2");
				// At least one wave must be one that difficulty 1 does not allow.
				harder |= !HasDifficulty(wave, 1);
			}
			Assert.True(harder);

			// No two enemies share a cell
			HashSet<int> cells = new HashSet<int>();
			foreach (EnemyEntity enemy in m_spawner.m_enemies)
			{
				// The key x * 100 + y is unique only while y stays below 100.
				Assert.True(cells.Add(enemy.m_position.x * 100 + enemy.m_position.y));
			}
		}

		[Fact]
		public void MeleeEnemiesWalkToTheWallAndHitIt()
		{
			int health = m_player.m_player_wall.m_currentHealth;
			Assert.Equal(m_player.m_player_wall.m_maxHealth, health);

			List<EnemyEntity> barbarians = SpawnWave("2", 3);
			int wallRow = NavigationGrid.m_grid_size.y - 1;

			Assert.True(GameHost.RunUntil(delegate()
			{
				foreach (EnemyEntity enemy in barbarians)
				{
					if (enemy.m_position.y != wallRow) return false;
				}
				return true;
			}, 30f), "the barbarians did not reach the wall");
			// This gives them time to settle onto their cells' locators.
			GameHost.Wait(1.5f);

			// They stand on their cells in front of the wall
			foreach (EnemyEntity enemy in barbarians)
			{
				Vector3 cell = NavigationGrid.GetLocator(enemy.m_position, enemy.m_size);
				Assert.True(Vector3.Distance(cell, enemy.transform.position) < 0.5f);
			}

			GameHost.Wait(5f);
			Assert.True(m_wallHits >= 6);
			Assert.True(m_player.m_player_wall.m_currentHealth < health);
			// m_wallHits counts hits, not damage. The equation holds only if every barbarian hit
			// costs 2.
			Assert.Equal(health - m_wallHits * 2, m_player.m_player_wall.m_currentHealth);
		}

		[Fact]
		public void ArchersStopInRangeAndShootTheWall()
		{
			int health = m_player.m_player_wall.m_currentHealth;
			// Their first attack repeats (repeat="11" in the data): each shot flies
			BaseBehaviour attack = PropertiesManager.GetEnemyProperties("Archer").m_behaviour[0];
			// The shared properties are changed only while the wave spawns. The repeats asserted
			// below show the value is taken at spawn. Setting it back to 0 keeps it out of later
			// tests.
			attack.m_repeat_count = 10;
			List<EnemyEntity> archers = SpawnWave("8", 4);
			attack.m_repeat_count = 0;
			int range = NavigationGrid.m_grid_size.y - 5;

			Assert.True(GameHost.RunUntil(delegate() { return m_wallHits >= 4; }, 40f), "the archers' arrows did not hit the wall");
			Assert.True(GameHost.RunUntil(delegate() { return m_wallHits >= 12; }, 10f), "a repeated attack did not shoot");

			foreach (EnemyEntity enemy in archers)
			{
				Assert.Equal("Archer", enemy.m_name);
				Assert.True(enemy.m_position.y <= range);
			}
			Assert.Contains(archers, delegate(EnemyEntity enemy) { return enemy.m_position.y == range; });
			// Each arrow costs 3 health.
			Assert.Equal(health - m_wallHits * 3, m_player.m_player_wall.m_currentHealth);
		}

		[Fact]
		public void BerserkersBurstOnTheWallAndDie()
		{
			int health = m_player.m_player_wall.m_currentHealth;
			List<EnemyEntity> berserkers = SpawnWave("5", 2);

			Assert.True(GameHost.RunUntil(delegate() { return m_spawner.m_enemies.Count == 0; }, 30f));
			Assert.Equal(2, m_dead.Count);
			// Each berserker bursting costs 8: 2 × 8 = 16.
			Assert.Equal(health - 16, m_player.m_player_wall.m_currentHealth);
			foreach (EnemyEntity enemy in berserkers)
			{
				Assert.Equal(DamageType.REACH_WALL, enemy.m_last_damage_type);
				Assert.False(enemy.m_is_alive);
			}
			// Walking into the wall is no kill: nothing dropped
			Assert.Empty(m_pickups);
			Assert.Contains("5", m_wavesEnded);
		}

		[Fact]
		public void AKilledEnemyDropsItsPickupAndGoesBackToThePool()
		{
			List<EnemyEntity> enemies = SpawnWave("1", 2);
			EnemyEntity enemy = enemies[0];
			Grid2 cell = enemy.m_position;

			// Certain to drop gold
			enemy.m_pickup_probability = new Dictionary<string, float>();
			enemy.m_pickup_probability["gold"] = 0.5f;
			enemy.m_pickup_total_probability = 1.0f;

			enemy.TakeDamage(100f, DamageType.ARROW);
			GameHost.Wait(0.1f);
			Assert.Single(m_dead);
			Assert.Same(enemy, m_dead[0]);
			Assert.Equal(new[] { "gold" }, m_pickups.ToArray());
			// The cell is freed at the death itself, before the body returns to the pool.
			Assert.True(NavigationGrid.IsGridEmpty(cell, new Grid2(1, 1)));

			// The body lingers, then goes back to the pool
			Assert.True(enemy.m_is_alive);
			GameHost.Wait(1.5f);
			Assert.False(enemy.m_is_alive);
			Assert.Equal("PooledObjects", enemy.transform.parent.name);
			Assert.DoesNotContain(enemy, m_spawner.m_enemies);

			// Never drops with no chance at all
			EnemyEntity other = enemies[1];
			other.m_pickup_total_probability = 0f;
			other.TakeDamage(100f, DamageType.ARROW);
			GameHost.Wait(1.5f);
			Assert.Single(m_pickups);
			Assert.Empty(m_spawner.m_enemies);
			Assert.Contains("1", m_wavesEnded);

			// The next barbarian is the pooled one
			List<EnemyEntity> again = SpawnWave("1", 2);
			Assert.Contains(enemy, again);
			// The pooled enemy comes back with its full hit points.
			Assert.Equal(enemy.m_base_hitpoints, enemy.m_hitpoints);
		}

		[Fact]
		public void FireBurnsAnEnemyByPulsesUntilItGoesOut()
		{
			EnemyEntity enemy = SpawnWave("1", 1)[0];
			// The spawn gets a moment to finish before the hit points are read.
			GameHost.Wait(0.1f);
			float hitpoints = enemy.m_hitpoints;
			Assert.Equal(0, EffectsOn(enemy));

			BuffFireEffect fire = new BuffFireEffect();
			fire.m_fireDamage = 2f;
			fire.m_fireLinger = 2.2f;
			fire.m_firePulse = 0.5f;
			enemy.ApplyBuff(fire);

			GameHost.Wait(1.1f);
			// One pulse of 2 every 0.5 s. By 1.1 s two pulses have landed: 2 × 2 = 4.
			Assert.Equal(hitpoints - 4f, enemy.m_hitpoints);
			Assert.Equal(DamageType.ELEMENTAL_FIRE, enemy.m_last_damage_type);
			Assert.Equal(1, EffectsOn(enemy));

			GameHost.Wait(2f);
			// The fire lingers 2.2 s, which is four pulses: 4 × 2 = 8. The effect is gone by then.
			Assert.Equal(hitpoints - 8f, enemy.m_hitpoints);
			Assert.Equal(0, EffectsOn(enemy));
			GameHost.Wait(1f);
			// No pulse comes once the fire is out.
			Assert.Equal(hitpoints - 8f, enemy.m_hitpoints);
		}

		[Fact]
		public void IceSlowsAnEnemyAndMayFreezeIt()
		{
			List<EnemyEntity> enemies = SpawnWave("1", 2);
			GameHost.Wait(0.1f);
			EnemyEntity slowed = enemies[0];
			EnemyEntity frozen = enemies[1];
			float speed = slowed.m_speed;

			BuffIceEffect chill = new BuffIceEffect();
			chill.m_speed_factor = 0.5f;
			chill.m_ice_linger = 2f;
			slowed.ApplyBuff(chill);
			Assert.Equal(speed * 0.5f, slowed.m_speed);
			Assert.False(slowed.m_is_immobilized);

			BuffIceEffect freeze = new BuffIceEffect();
			freeze.m_speed_factor = 0.5f;
			freeze.m_ice_linger = 2f;
			// A chance of 100 always freezes.
			freeze.m_freeze_chance = 100f;
			frozen.ApplyBuff(freeze);
			Assert.True(frozen.m_is_immobilized);
			Vector3 place = frozen.transform.position;
			Grid2 cell = frozen.m_position;

			// The enemy is still inside the 2 s linger. It has moved neither in space nor by row.
			GameHost.Wait(1.5f);
			Assert.Equal(place, frozen.transform.position);
			Assert.Equal(cell.y, frozen.m_position.y);

			// At 2.5 s the ice is over: the speed is restored and the freeze has ended.
			GameHost.Wait(1f);
			Assert.Equal(speed, slowed.m_speed);
			Assert.False(frozen.m_is_immobilized);
			GameHost.Wait(2f);
			Assert.True(frozen.m_position.y > cell.y);

			// Frozen and hit: it shatters
			BuffIceEffect shatter = new BuffIceEffect();
			shatter.m_speed_factor = 0.5f;
			shatter.m_ice_linger = 2f;
			shatter.m_freeze_chance = 100f;
			shatter.m_shatter_chance = 100f;
			slowed.ApplyBuff(shatter);
			// Any hit on a frozen enemy with a shatter chance of 100 kills it, even a hit of 1.
			slowed.TakeDamage(1f, DamageType.ARROW);
			GameHost.Wait(0.2f);
			Assert.True(slowed.m_hitpoints <= 0f);
			Assert.Contains(slowed, m_dead);
		}

		// ------------------------------------------------------------------ rules

		[Fact]
		public void TheSpawnerKeepsTheEnemyCaps()
		{
			// Difficulty 2: waves of 2 and 3 that skip when they do not fit
			m_battle.SetState(BattleManager.BattleState.ACTIVE);
			m_spawner.SetDifficulty(2, 600f, 2, 3, 1f);
			int most = 0;
			// 300 frames at 30 per second is 10 s. A frame-by-frame watch records the peak, which
			// must stay at the cap of 3.
			for (int i = 0; i < 300; i++)
			{
				GameHost.Wait(FRAME);
				most = Math.Max(most, m_spawner.m_enemies.Count);
			}
			Assert.Equal(3, most);

			// A wave a thousand minutes: the first comes at the start, once the field has room
			KillAll();
			// A rate of 0.001 per minute would mean one wave every thousand minutes. Any second
			// wave below is therefore due to the minimum rule.
			m_spawner.SetDifficulty(2, 0.001f, 2, 3, 1f);
			int started = m_wavesStarted.Count;
			GameHost.Wait(3f);
			Assert.Equal(started + 1, m_wavesStarted.Count);

			// Then fewer than the minimum on the way: the next comes at once, whatever the rate
			KillAll();
			GameHost.Wait(3f);
			Assert.Equal(started + 2, m_wavesStarted.Count);
			Assert.True(m_spawner.m_enemies.Count >= 2);

			// The battle waits for a clear field, then starts the final wave and no other; the final wave ignores the battle cap
			m_battle.SetState(BattleManager.BattleState.WAITING_FINAL_WAVE);
			started = m_wavesStarted.Count;
			KillAll();
			// The final wave brings 6 enemies, twice the cap of 3.
			Assert.True(GameHost.RunUntil(delegate() { return m_spawner.m_enemies.Count == 6; }, 10f));
			Assert.Equal(started + 1, m_wavesStarted.Count);
			Assert.Equal("101", m_wavesStarted[started]);
		}

		[Fact]
		public void AnEnemyWaitsBehindABlockedRowAndGoesThroughAGap()
		{
			EnemyEntity enemy = SpawnWave("1", 1)[0];
			GameHost.Wait(0.1f);
			Grid2 one = new Grid2(1, 1);

			// A row taken from side to side
			const int ROW = 5;
			for (int x = 0; x < NavigationGrid.m_grid_size.x; x++)
			{
				NavigationGrid.OccupyGrid(new Grid2(x, ROW), one);
			}
			GameHost.Wait(10f);
			// Ten seconds is enough time to reach the blocked row. The enemy must still stand on
			// the row just before it.
			Assert.Equal(ROW - 1, enemy.m_position.y);

			// A gap at the edge: it goes round through it
			NavigationGrid.FreeGrid(new Grid2(0, ROW), one);
			// With only cell x = 0 of the row free, reaching the last row proves the enemy steered
			// sideways through the gap.
			Assert.True(GameHost.RunUntil(delegate() { return enemy.m_position.y == NavigationGrid.m_grid_size.y - 1; }, 20f));
		}

		[Fact]
		public void ABuffMetAgainStartsOverAndAnEmitterBuffsItsNeighbours()
		{
			List<EnemyEntity> enemies = SpawnWave("1", 2);
			GameHost.Wait(0.1f);
			EnemyEntity first = enemies[0];
			EnemyEntity second = enemies[1];
			float hitpoints = first.m_hitpoints;

			BuffFireEffect fire = new BuffFireEffect();
			fire.m_fireDamage = 1f;
			fire.m_fireLinger = 1f;
			fire.m_firePulse = 0.5f;
			first.ApplyBuff(fire);
			GameHost.Wait(0.8f);
			// Without a refresh, a 1 s burn with 0.5 s pulses deals 2. A second separate burn
			// would add 2 more. The refreshed burn deals 3 in all.
			first.ApplyBuff(fire);		// refreshed: burns one more second from now
			GameHost.Wait(1.5f);
			Assert.Equal(hitpoints - 3f, first.m_hitpoints);

			// The first one chills the enemies around it, not itself
			BuffIceEffect chill = new BuffIceEffect();
			chill.m_buffId = "ICE_AURA";
			chill.m_speed_factor = 0.5f;
			chill.m_ice_linger = 0.5f;
			BaseBuffEmitter emitter = new BaseBuffEmitter();
			emitter.m_buff = chill;
			emitter.m_radius = 50f;
			// Emitting every 0.25 s is faster than the 0.5 s linger, so the chill never lapses
			// between emissions.
			emitter.m_frequency = 0.25f;
			emitter.m_emissionOrigin = first;
			first.m_buff_emitter = emitter;
			float speed = second.m_speed;

			GameHost.Wait(0.2f);
			Assert.Equal(speed * 0.5f, second.m_speed);
			Assert.Equal(speed, first.m_speed);

			// Re-emitted every quarter second: it stays chilled while the emitter lives
			GameHost.Wait(1.5f);
			Assert.Equal(speed * 0.5f, second.m_speed);
			first.TakeDamage(1000f, DamageType.SUPER);
			GameHost.Wait(1.5f);
			// Once the owner is dead, nothing re-emits, and the 0.5 s chill runs out within the
			// wait.
			Assert.Equal(speed, second.m_speed);
		}
	}
}
