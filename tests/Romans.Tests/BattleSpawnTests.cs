using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace Romans.Tests
{
	// The spawner and the enemies, through the game's own code and data: Battles/Battles1, the wave files, Enemies/*,
	// the enemy prefabs, NavigationGrid, ResourcePool and a PlayerManager with its wall (as BattleManager.LoadBattles
	// builds them). Frames run as BattleManager drives them: the engine steps, then SpawnManager.Update.
	[Collection("Game")]
	public class BattleSpawnTests : IDisposable
	{
		private const float FRAME = 1f / 30f;

		private readonly string m_persistent;
		private readonly List<BattleProperties> m_battles = new List<BattleProperties>();
		private readonly SpawnManager m_spawner;
		private readonly PlayerManager m_player;

		private readonly List<string> m_wavesStarted = new List<string>();
		private readonly List<string> m_wavesEnded = new List<string>();
		private readonly List<string> m_pickups = new List<string>();
		private readonly List<EnemyEntity> m_dead = new List<EnemyEntity>();
		private int m_wallHits;

		public BattleSpawnTests()
		{
			EngineHost.Reset();
			m_persistent = ProfileWorld.Start();
			Application.dataPath = Path.Combine(GameHost.RepoRoot(), "src", "Assets");
			PlayerData.CreateDefault();
			ProfileWorld.LoadTables();
			UnityEngine.Random.InitState(1234);

			// Pooled entities of an earlier test went with its scene
			ResourcePool.ClearPool();
			Place("Scenes/Game/ArenaLocators");
			Place("Scenes/Game/PooledObjects");

			// As BattleManager.LoadBattles
			XDocument doc = FileManager.m_instance.GetFile("Battles/Battles1");
			foreach (XElement node in XMLHelper.GetElements("battles/battle", doc))
			{
				m_battles.Add(new BattleProperties(node));
			}
			NavigationGrid.FromXML(XMLHelper.GetElement("battles/arena", doc));
			m_spawner = new SpawnManager();
			m_spawner.FromXML(XMLHelper.GetElement("battles", doc));

			GameObject battle = new GameObject("BattleManager");
			battle.AddComponent<AudioSource>();
			m_player = battle.AddComponent<PlayerManager>();
			m_player.FromXML(XMLHelper.GetElement("player", FileManager.m_instance.GetFile("Player/Player")));

			EventManager.OnWaveStarted += OnWaveStarted;
			EventManager.OnWaveEnded += OnWaveEnded;
			EventManager.OnEnemyPickup += OnEnemyPickup;
			EventManager.OnEnemyDie += OnEnemyDie;
			EventManager.OnPlayerTakeDamage += OnPlayerTakeDamage;
		}

		public void Dispose()
		{
			EventManager.OnWaveStarted -= OnWaveStarted;
			EventManager.OnWaveEnded -= OnWaveEnded;
			EventManager.OnEnemyPickup -= OnEnemyPickup;
			EventManager.OnEnemyDie -= OnEnemyDie;
			EventManager.OnPlayerTakeDamage -= OnPlayerTakeDamage;
			EngineHost.Reset();
			ResourcePool.ClearPool();
			try { Directory.Delete(m_persistent, true); } catch (IOException) { }
		}

		private void OnWaveStarted(string id) { m_wavesStarted.Add(id); }
		private void OnWaveEnded(string id) { m_wavesEnded.Add(id); }
		private void OnEnemyPickup(string pickup) { m_pickups.Add(pickup); }
		private void OnEnemyDie(EnemyEntity enemy) { m_dead.Add(enemy); }
		private void OnPlayerTakeDamage(int damage) { m_wallHits++; }

		private static void Place(string prefab)
		{
			GameObject template = Resources.Load(prefab) as GameObject;
			Assert.NotNull(template);
			GameObject go = UnityEngine.Object.Instantiate(template) as GameObject;
			go.name = template.name;
		}

		// Frames as BattleManager runs them in a battle
		private void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FRAME);
			for (int i = 0; i < frames; i++)
			{
				EngineHost.Step(FRAME);
				m_spawner.Update();
				Assert.Null(EngineHost.LastException);
			}
		}

		private bool RunUntil(Func<bool> done, float seconds)
		{
			int frames = (int)Math.Round(seconds / FRAME);
			for (int i = 0; i < frames && !done(); i++)
			{
				EngineHost.Step(FRAME);
				m_spawner.Update();
				Assert.Null(EngineHost.LastException);
			}
			return done();
		}

		// The battle's start, as BattleManager.SetState(ACTIVE) does it, but with a free field
		private void StartSpawning(int difficulty, float spawnRate, int minCapacity, int maxCapacity)
		{
			m_spawner.SetDifficulty(difficulty, spawnRate, minCapacity, maxCapacity, 1.0f);
			m_spawner.EnableSpawning();
		}

		private static WaveProperties Wave(string id)
		{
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
			foreach (RangeInt range in wave.m_difficulty)
			{
				if (difficulty >= range.min && difficulty <= range.max)
					return true;
			}
			return false;
		}

		private List<EnemyEntity> SpawnWave(string id, int count)
		{
			m_spawner.SpawnWaveByID(id);
			Assert.True(RunUntil(delegate() { return m_spawner.m_enemies.Count >= count; }, 5f), "wave " + id + " did not spawn");
			return new List<EnemyEntity>(m_spawner.m_enemies);
		}

		private void KillAll()
		{
			foreach (EnemyEntity enemy in new List<EnemyEntity>(m_spawner.m_enemies))
			{
				enemy.TakeDamage(1000f, DamageType.SUPER);
			}
		}

		// ------------------------------------------------------------------ jobs

		[Fact]
		public void WavesSpawnByTheDifficultyAsItRises()
		{
			Assert.Equal(101, m_battles.Count);
			BattleProperties first = m_battles[1];
			Assert.Equal(1, first.MinDifficulty);
			Assert.Equal(3, first.MaxDifficulty);
			Assert.Equal("Waves/Final01", first.FinalWave);

			StartSpawning(first.MinDifficulty, 60f, 0, 200);
			Run(0.1f);

			// The opening wave is mandatory at difficulty 1
			Assert.Equal("1", m_wavesStarted[0]);
			Assert.Equal(2, m_spawner.m_enemies.Count + m_spawner.m_enqueued_waves[0].m_pending.Count);
			foreach (EnemyEntity enemy in m_spawner.m_enemies)
			{
				Assert.Equal(0, enemy.m_position.y);
				Assert.False(NavigationGrid.IsGridEmpty(enemy.m_position, enemy.m_size));
				Assert.Equal("Barbarian", enemy.m_name);
			}

			Run(8f);
			Assert.True(m_wavesStarted.Count >= 4);
			foreach (string id in m_wavesStarted)
			{
				Assert.True(HasDifficulty(Wave(id), 1), "wave " + id + " at difficulty 1");
			}

			// BattleManager raises the difficulty: from now on only the waves of difficulty 5
			m_spawner.RaiseDifficulty(5);
			int before = m_wavesStarted.Count;
			Run(12f);
			Assert.True(m_wavesStarted.Count - before >= 5);
			bool harder = false;
			for (int i = before; i < m_wavesStarted.Count; i++)
			{
				WaveProperties wave = Wave(m_wavesStarted[i]);
				Assert.True(HasDifficulty(wave, 5), "wave " + m_wavesStarted[i] + " at difficulty 5");
				harder |= !HasDifficulty(wave, 1);
			}
			Assert.True(harder);

			// No two enemies share a cell
			HashSet<int> cells = new HashSet<int>();
			foreach (EnemyEntity enemy in m_spawner.m_enemies)
			{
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

			Assert.True(RunUntil(delegate()
			{
				foreach (EnemyEntity enemy in barbarians)
				{
					if (enemy.m_position.y != wallRow) return false;
				}
				return true;
			}, 30f), "the barbarians did not reach the wall");
			Run(1.5f);

			// They stand on their cells in front of the wall
			foreach (EnemyEntity enemy in barbarians)
			{
				Vector3 cell = NavigationGrid.GetLocator(enemy.m_position, enemy.m_size);
				Assert.True(Vector3.Distance(cell, enemy.transform.position) < 0.5f);
			}

			Run(5f);
			Assert.True(m_wallHits >= 6);
			Assert.True(m_player.m_player_wall.m_currentHealth < health);
			Assert.Equal(health - m_wallHits * 2, m_player.m_player_wall.m_currentHealth);
		}

		[Fact]
		public void ArchersStopInRangeAndShootTheWall()
		{
			int health = m_player.m_player_wall.m_currentHealth;
			List<EnemyEntity> archers = SpawnWave("8", 4);
			int range = NavigationGrid.m_grid_size.y - 5;

			Assert.True(RunUntil(delegate() { return m_wallHits >= 4; }, 40f), "the archers' arrows did not hit the wall");

			foreach (EnemyEntity enemy in archers)
			{
				Assert.Equal("Archer", enemy.m_name);
				Assert.True(enemy.m_position.y <= range);
			}
			Assert.Contains(archers, delegate(EnemyEntity enemy) { return enemy.m_position.y == range; });
			Assert.Equal(health - m_wallHits * 3, m_player.m_player_wall.m_currentHealth);
		}

		[Fact]
		public void BerserkersBurstOnTheWallAndDie()
		{
			int health = m_player.m_player_wall.m_currentHealth;
			List<EnemyEntity> berserkers = SpawnWave("5", 2);

			Assert.True(RunUntil(delegate() { return m_spawner.m_enemies.Count == 0; }, 30f));
			Assert.Equal(2, m_dead.Count);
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
			Run(0.1f);
			Assert.Single(m_dead);
			Assert.Same(enemy, m_dead[0]);
			Assert.Equal(new[] { "gold" }, m_pickups.ToArray());
			Assert.True(NavigationGrid.IsGridEmpty(cell, new Grid2(1, 1)));

			// The body lingers, then goes back to the pool
			Assert.True(enemy.m_is_alive);
			Run(1.5f);
			Assert.False(enemy.m_is_alive);
			Assert.Equal("PooledObjects", enemy.transform.parent.name);
			Assert.DoesNotContain(enemy, m_spawner.m_enemies);

			// Never drops with no chance at all
			EnemyEntity other = enemies[1];
			other.m_pickup_total_probability = 0f;
			other.TakeDamage(100f, DamageType.ARROW);
			Run(1.5f);
			Assert.Single(m_pickups);
			Assert.Empty(m_spawner.m_enemies);
			Assert.Contains("1", m_wavesEnded);

			// The next barbarian is the pooled one
			List<EnemyEntity> again = SpawnWave("1", 2);
			Assert.Contains(enemy, again);
			Assert.Equal(enemy.m_base_hitpoints, enemy.m_hitpoints);
		}

		[Fact]
		public void FireBurnsAnEnemyByPulsesUntilItGoesOut()
		{
			EnemyEntity enemy = SpawnWave("1", 1)[0];
			Run(0.1f);
			float hitpoints = enemy.m_hitpoints;
			Assert.Equal(0, EffectsOn(enemy));

			BuffFireEffect fire = new BuffFireEffect();
			fire.m_fireDamage = 2f;
			fire.m_fireLinger = 2.2f;
			fire.m_firePulse = 0.5f;
			enemy.ApplyBuff(fire);

			Run(1.1f);
			Assert.Equal(hitpoints - 4f, enemy.m_hitpoints);
			Assert.Equal(DamageType.ELEMENTAL_FIRE, enemy.m_last_damage_type);
			Assert.Equal(1, EffectsOn(enemy));

			Run(2f);
			Assert.Equal(hitpoints - 8f, enemy.m_hitpoints);
			Assert.Equal(0, EffectsOn(enemy));
			Run(1f);
			Assert.Equal(hitpoints - 8f, enemy.m_hitpoints);
		}

		[Fact]
		public void IceSlowsAnEnemyAndMayFreezeIt()
		{
			List<EnemyEntity> enemies = SpawnWave("1", 2);
			Run(0.1f);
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
			freeze.m_freeze_chance = 100f;
			frozen.ApplyBuff(freeze);
			Assert.True(frozen.m_is_immobilized);
			Vector3 place = frozen.transform.position;
			Grid2 cell = frozen.m_position;

			Run(1.5f);
			Assert.Equal(place, frozen.transform.position);
			Assert.Equal(cell.y, frozen.m_position.y);

			Run(1f);
			Assert.Equal(speed, slowed.m_speed);
			Assert.False(frozen.m_is_immobilized);
			Run(2f);
			Assert.True(frozen.m_position.y > cell.y);

			// Frozen and hit: it shatters
			BuffIceEffect shatter = new BuffIceEffect();
			shatter.m_speed_factor = 0.5f;
			shatter.m_ice_linger = 2f;
			shatter.m_freeze_chance = 100f;
			shatter.m_shatter_chance = 100f;
			slowed.ApplyBuff(shatter);
			slowed.TakeDamage(1f, DamageType.ARROW);
			Run(0.2f);
			Assert.True(slowed.m_hitpoints <= 0f);
			Assert.Contains(slowed, m_dead);
		}

		// ------------------------------------------------------------------ rules

		[Fact]
		public void TheSpawnerKeepsTheEnemyCaps()
		{
			// Difficulty 2: waves of 2 and 3 that skip when they do not fit
			StartSpawning(2, 600f, 2, 3);
			int most = 0;
			for (int i = 0; i < 300; i++)
			{
				Run(FRAME);
				most = Math.Max(most, m_spawner.m_enemies.Count);
			}
			Assert.Equal(3, most);

			// A wave a thousand minutes: the first comes at the start, once the field has room
			KillAll();
			m_spawner.SetDifficulty(2, 0.001f, 2, 3, 1f);
			int started = m_wavesStarted.Count;
			Run(3f);
			Assert.Equal(started + 1, m_wavesStarted.Count);

			// Then fewer than the minimum on the way: the next comes at once, whatever the rate
			KillAll();
			Run(3f);
			Assert.Equal(started + 2, m_wavesStarted.Count);
			Assert.True(m_spawner.m_enemies.Count >= 2);

			// Before the final wave no more waves start; the final wave ignores the battle cap
			m_spawner.DelayBeforeFinalWave();
			started = m_wavesStarted.Count;
			KillAll();
			Run(3f);
			Assert.Equal(started, m_wavesStarted.Count);
			Assert.Empty(m_spawner.m_enemies);

			m_spawner.SpawnFinalWave(m_battles[1].FinalWave);
			Assert.True(RunUntil(delegate() { return m_spawner.m_enemies.Count == 6; }, 5f));
			Assert.Equal("101", m_wavesStarted[m_wavesStarted.Count - 1]);
		}

		[Fact]
		public void AnEnemyWaitsBehindABlockedRowAndGoesThroughAGap()
		{
			EnemyEntity enemy = SpawnWave("1", 1)[0];
			Run(0.1f);
			Grid2 one = new Grid2(1, 1);

			// A row taken from side to side
			const int ROW = 5;
			for (int x = 0; x < NavigationGrid.m_grid_size.x; x++)
			{
				NavigationGrid.OccupyGrid(new Grid2(x, ROW), one);
			}
			Run(10f);
			Assert.Equal(ROW - 1, enemy.m_position.y);

			// A gap at the edge: it goes round through it
			NavigationGrid.FreeGrid(new Grid2(0, ROW), one);
			Assert.True(RunUntil(delegate() { return enemy.m_position.y == NavigationGrid.m_grid_size.y - 1; }, 20f));
		}

		[Fact]
		public void ABuffMetAgainStartsOverAndAnEmitterBuffsItsNeighbours()
		{
			List<EnemyEntity> enemies = SpawnWave("1", 2);
			Run(0.1f);
			EnemyEntity first = enemies[0];
			EnemyEntity second = enemies[1];
			float hitpoints = first.m_hitpoints;

			BuffFireEffect fire = new BuffFireEffect();
			fire.m_fireDamage = 1f;
			fire.m_fireLinger = 1f;
			fire.m_firePulse = 0.5f;
			first.ApplyBuff(fire);
			Run(0.8f);
			first.ApplyBuff(fire);		// refreshed: burns one more second from now
			Run(1.5f);
			Assert.Equal(hitpoints - 3f, first.m_hitpoints);

			// The first one chills the enemies around it, not itself
			BuffIceEffect chill = new BuffIceEffect();
			chill.m_buffId = "ICE_AURA";
			chill.m_speed_factor = 0.5f;
			chill.m_ice_linger = 0.5f;
			BaseBuffEmitter emitter = new BaseBuffEmitter();
			emitter.m_buff = chill;
			emitter.m_radius = 50f;
			emitter.m_frequency = 0.25f;
			emitter.m_emissionOrigin = first;
			first.m_buff_emitter = emitter;
			float speed = second.m_speed;

			Run(0.2f);
			Assert.Equal(speed * 0.5f, second.m_speed);
			Assert.Equal(speed, first.m_speed);

			// Re-emitted every quarter second: it stays chilled while the emitter lives
			Run(1.5f);
			Assert.Equal(speed * 0.5f, second.m_speed);
			first.TakeDamage(1000f, DamageType.SUPER);
			Run(1.5f);
			Assert.Equal(speed, second.m_speed);
		}
	}
}
