using UnityEngine;
using System.Collections.Generic;
using System.Xml.Linq;

// The battle's spawner, driven by BattleManager. It knows the wave files listed in Battles/Battles1
// (<battles><waves><wave>Waves/Wave01</wave>...</waves>), and while spawning is on it starts a wave every
// 60 / m_wave_spawnrate seconds, or at once while fewer than m_enemies_count_range.min enemies are on the way,
// picked at random (by probability) among the waves of the current difficulty. A started wave spawns its
// enemies after their delays on free cells of the back rows, within the caps (the battle's
// m_enemies_count_range.max unless the wave ignores it, and the wave's own enemy cap; what happens at the cap
// is the wave's onenemycap), and raises OnWaveStarted / OnWaveEnded with its id (the wave's <id>, else its file).
public class SpawnManager
{
	public class EnqueuedWave
	{
		public string m_id;
		public WaveProperties m_properties;
		public WAVE_STATE m_state;
		public List<EnemyInstanceProperties> m_pending;		// still to spawn, the next one last
		public List<EnemyEntity> m_enemies;					// spawned and still alive
		public float m_start_time;
		public bool m_forced;									// final wave or asked by id: only its own cap counts
	}

	public List<EnemyEntity> m_enemies = new List<EnemyEntity>();
	public List<EnqueuedWave> m_enqueued_waves = new List<EnqueuedWave>();

	public RangeInt m_enemies_count_range;
	public float m_enemiesSpeed = 1.0f;			// enemies spawn at this times their speed
	public float m_wave_spawnrate;				// waves a minute
	public int m_difficulty;

	private List<string> m_waves = new List<string>();
	private List<string> m_mandatory_pending = new List<string>();
	private List<string> m_spawned_once = new List<string>();

	private bool m_spawning;
	private bool m_final_wave_delay;
	private float m_next_wave_time;

	public void FromXML(XElement node)
	{
		m_waves.Clear();

		foreach (XElement element in XMLHelper.GetElements("waves/wave", node))
		{
			string file = element.Value.Trim();
			PropertiesManager.LoadWaveProperties(file);

			WaveProperties wave = PropertiesManager.GetWaveProperties(file);
			if (IsUsable(wave))
			{
				m_waves.Add(file);
			}
			else if (GameManager.DEBUG_ENABLED)
			{
				Debug.Log("SpawnManager: wave " + file + " has no difficulty or no enemies");
			}
		}
	}

	// Battle start: the difficulty, spawn rate, enemy capacity and speed to begin with

	public void SetDifficulty(int difficulty, float spawnRate, int minCapacity, int maxCapacity, float speed)
	{
		m_difficulty = difficulty;
		m_wave_spawnrate = spawnRate;
		m_enemies_count_range = new RangeInt(minCapacity, maxCapacity);
		m_enemiesSpeed = speed;

		m_spawned_once.Clear();
		m_mandatory_pending.Clear();
		m_final_wave_delay = false;
		m_next_wave_time = Time.time;

		QueueMandatoryWaves();
	}

	public void RaiseDifficulty(int difficulty)
	{
		m_difficulty = difficulty;
		QueueMandatoryWaves();
	}

	public void EnableSpawning()
	{
		m_spawning = true;
		m_final_wave_delay = false;
	}

	public void DisableSpawning()
	{
		m_spawning = false;
		m_enqueued_waves.Clear();
		m_mandatory_pending.Clear();
	}

	// No new waves before the final one; the waves that have not begun are dropped unless persistent
	public void DelayBeforeFinalWave()
	{
		m_final_wave_delay = true;
		m_mandatory_pending.Clear();

		for (int i = m_enqueued_waves.Count - 1; i >= 0; i--)
		{
			EnqueuedWave wave = m_enqueued_waves[i];
			if (wave.m_state == WAVE_STATE.ENQUEUED && !wave.m_forced && !wave.m_properties.m_is_persistent)
			{
				m_enqueued_waves.RemoveAt(i);
			}
		}
	}

	public void SpawnFinalWave(string wave)
	{
		m_final_wave_delay = true;

		if (string.IsNullOrEmpty(wave))
			return;

		PropertiesManager.LoadWaveProperties(wave);
		if (!IsUsable(PropertiesManager.GetWaveProperties(wave)))
		{
			if (GameManager.DEBUG_ENABLED)
				Debug.Log("SpawnManager: final wave " + wave + " has no difficulty or no enemies");
			return;
		}

		Enqueue(wave, true);
	}

	// A wave of the battle by its id (or file name), whatever the difficulty
	public void SpawnWaveByID(string waveId)
	{
		foreach (string file in m_waves)
		{
			if (file == waveId || GetWaveId(file, PropertiesManager.GetWaveProperties(file)) == waveId)
			{
				Enqueue(file, true);
				return;
			}
		}

		if (GameManager.DEBUG_ENABLED)
			Debug.Log("SpawnManager: no wave with id " + waveId);
	}

	public void Update()
	{
		RemoveDeadEnemies();

		if (m_spawning && !m_final_wave_delay)
		{
			StartNewWave();
		}

		UpdateWaves();
	}

	// --------------------------------------------------------------------

	private static bool IsUsable(WaveProperties wave)
	{
		return wave != null && wave.m_difficulty != null && wave.m_difficulty.Count > 0 && wave.m_enemies != null && wave.m_enemies.Count > 0;
	}

	private static string GetWaveId(string file, WaveProperties wave)
	{
		if (wave != null && wave.m_waveId >= 0)
			return wave.m_waveId.ToString();

		return file;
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

	private void RemoveDeadEnemies()
	{
		for (int i = m_enemies.Count - 1; i >= 0; i--)
		{
			if (m_enemies[i] == null || !m_enemies[i].m_is_alive)
				m_enemies.RemoveAt(i);
		}

		foreach (EnqueuedWave wave in m_enqueued_waves)
		{
			for (int i = wave.m_enemies.Count - 1; i >= 0; i--)
			{
				if (wave.m_enemies[i] == null || !wave.m_enemies[i].m_is_alive)
					wave.m_enemies.RemoveAt(i);
			}
		}
	}

	// Enemies on the field and enemies of started or waiting waves still to come
	private int CountEnemiesOnTheWay()
	{
		int count = m_enemies.Count;
		foreach (EnqueuedWave wave in m_enqueued_waves)
		{
			count += wave.m_pending.Count;
		}
		return count;
	}

	private bool IsExclusiveWaveRunning(EnqueuedWave except)
	{
		foreach (EnqueuedWave wave in m_enqueued_waves)
		{
			if (wave != except && wave.m_properties.m_exclusive && (wave.m_state == WAVE_STATE.ENQUEUED || wave.m_state == WAVE_STATE.SPAWNING))
				return true;
		}
		return false;
	}

	private bool IsOtherWaveSpawning(EnqueuedWave except)
	{
		foreach (EnqueuedWave wave in m_enqueued_waves)
		{
			if (wave != except && wave.m_state == WAVE_STATE.SPAWNING)
				return true;
		}
		return false;
	}

	private void QueueMandatoryWaves()
	{
		foreach (string file in m_waves)
		{
			WaveProperties wave = PropertiesManager.GetWaveProperties(file);
			if (wave.m_is_mandatory && HasDifficulty(wave, m_difficulty) && !m_spawned_once.Contains(file) && !m_mandatory_pending.Contains(file))
			{
				m_mandatory_pending.Add(file);
			}
		}
	}

	private void StartNewWave()
	{
		if (IsExclusiveWaveRunning(null))
			return;

		int on_the_way = CountEnemiesOnTheWay();
		bool due = Time.time >= m_next_wave_time || m_mandatory_pending.Count > 0;
		bool too_few = on_the_way < m_enemies_count_range.min;

		if (!due && !too_few)
			return;

		// Full: the wave waits for room
		if (on_the_way >= m_enemies_count_range.max)
			return;

		string file = PickWave();

		m_next_wave_time = Time.time + (m_wave_spawnrate > 0.0f ? 60.0f / m_wave_spawnrate : float.MaxValue);

		if (file != null)
		{
			Enqueue(file, false);
		}
	}

	private string PickWave()
	{
		if (m_mandatory_pending.Count > 0)
		{
			string mandatory = m_mandatory_pending[0];
			m_mandatory_pending.RemoveAt(0);
			return mandatory;
		}

		List<string> candidates = new List<string>();
		float total = 0.0f;
		foreach (string file in m_waves)
		{
			WaveProperties wave = PropertiesManager.GetWaveProperties(file);
			if (wave.m_is_mandatory || !HasDifficulty(wave, m_difficulty))
				continue;
			if (wave.m_isOnce && m_spawned_once.Contains(file))
				continue;

			candidates.Add(file);
			total += wave.m_probability;
		}

		if (candidates.Count == 0)
			return null;

		float pick = Random.Range(0.0f, total);
		foreach (string file in candidates)
		{
			pick -= PropertiesManager.GetWaveProperties(file).m_probability;
			if (pick < 0.0f)
				return file;
		}
		return candidates[candidates.Count - 1];
	}

	private void Enqueue(string file, bool forced)
	{
		WaveProperties properties = PropertiesManager.GetWaveProperties(file);

		EnqueuedWave wave = new EnqueuedWave();
		wave.m_id = GetWaveId(file, properties);
		wave.m_properties = properties;
		wave.m_state = WAVE_STATE.ENQUEUED;
		wave.m_pending = new List<EnemyInstanceProperties>(properties.m_enemies);
		wave.m_enemies = new List<EnemyEntity>();
		wave.m_forced = forced;

		m_enqueued_waves.Add(wave);

		if (properties.m_isOnce || properties.m_is_mandatory)
		{
			m_spawned_once.Add(file);
		}
	}

	private void UpdateWaves()
	{
		for (int i = 0; i < m_enqueued_waves.Count; i++)
		{
			EnqueuedWave wave = m_enqueued_waves[i];
			switch (wave.m_state)
			{
				case WAVE_STATE.ENQUEUED:
					TryStartWave(wave);
					break;

				case WAVE_STATE.SPAWNING:
					SpawnDueEnemies(wave);
					break;

				case WAVE_STATE.WAITING_FINISHED:
					if (wave.m_enemies.Count == 0)
					{
						wave.m_state = WAVE_STATE.FINISHED_SPAWNING;
						EventManager.RaiseOnWaveEnded(wave.m_id);
					}
					break;
			}
		}

		for (int i = m_enqueued_waves.Count - 1; i >= 0; i--)
		{
			if (m_enqueued_waves[i].m_state == WAVE_STATE.FINISHED_SPAWNING)
				m_enqueued_waves.RemoveAt(i);
		}
	}

	// The most enemies the field may hold for this wave to go on spawning
	private int GetCap(EnqueuedWave wave)
	{
		int cap = wave.m_properties.m_enemy_cap;
		if (!wave.m_forced && !wave.m_properties.m_ignoreBattleCap && m_enemies_count_range.max < cap)
		{
			cap = m_enemies_count_range.max;
		}
		return cap;
	}

	private void TryStartWave(EnqueuedWave wave)
	{
		WaveProperties properties = wave.m_properties;

		if (!wave.m_forced && IsExclusiveWaveRunning(wave))
			return;

		if (properties.m_exclusive && IsOtherWaveSpawning(wave))
			return;

		if (properties.m_required_clear_rows > 0 && !NavigationGrid.AreRowsClear(properties.m_required_clear_rows))
			return;

		// A skipping wave that does not fit under the cap is dropped whole
		if (properties.m_on_enemy_cap == ON_WAVE_ENEMY_CAP.SKIP && m_enemies.Count + wave.m_pending.Count > GetCap(wave))
		{
			wave.m_state = WAVE_STATE.FINISHED_SPAWNING;
			return;
		}

		wave.m_state = WAVE_STATE.SPAWNING;
		wave.m_start_time = Time.time;

		if (properties.m_ufo_enabled)
		{
			StartUfo(properties);
		}

		EventManager.RaiseOnWaveStarted(wave.m_id);

		SpawnDueEnemies(wave);
	}

	private void SpawnDueEnemies(EnqueuedWave wave)
	{
		float elapsed = Time.time - wave.m_start_time;

		while (wave.m_pending.Count > 0)
		{
			int last = wave.m_pending.Count - 1;
			EnemyInstanceProperties next = wave.m_pending[last];
			if (elapsed < next.m_spawn_delay)
				break;

			if (m_enemies.Count >= GetCap(wave))
			{
				ON_WAVE_ENEMY_CAP action = wave.m_properties.m_on_enemy_cap;
				if (action == ON_WAVE_ENEMY_CAP.WAIT)
				{
					return;
				}
				if (action == ON_WAVE_ENEMY_CAP.PARTIAL)
				{
					wave.m_pending.RemoveAt(last);
					continue;
				}
				if (action == ON_WAVE_ENEMY_CAP.SKIP)
				{
					wave.m_pending.Clear();
					break;
				}
				// SPAWN: past the cap
			}

			if (!SpawnEnemy(wave, next))
				return;			// no free cell: next frame

			wave.m_pending.RemoveAt(last);
		}

		if (wave.m_pending.Count == 0)
		{
			wave.m_state = WAVE_STATE.WAITING_FINISHED;
		}
	}

	private bool SpawnEnemy(EnqueuedWave wave, EnemyInstanceProperties instance)
	{
		EnemyProperties properties = PropertiesManager.GetEnemyProperties(instance.m_enemyID);

		Grid2 cell;
		if (!FindSpawnCell(instance, properties.m_size, out cell))
			return false;

		EnemyEntity enemy = ResourcePool.GetResource(properties.m_model) as EnemyEntity;
		if (enemy == null)
		{
			Debug.LogWarning("SpawnManager: no enemy prefab " + properties.m_model);
			return true;
		}

		NavigationGrid.OccupyGrid(cell, properties.m_size);
		enemy.transform.position = NavigationGrid.GetLocator(cell, properties.m_size);
		enemy.transform.rotation = GetRotationTowardsWall(cell);

		enemy.FromProperties(instance, cell);
		enemy.m_speed = enemy.m_base_speed * m_enemiesSpeed;

		SoundManager.PlaySound(enemy.audio, enemy.m_sound_spawn);

		if (!m_enemies.Contains(enemy))
			m_enemies.Add(enemy);
		wave.m_enemies.Add(enemy);

		return true;
	}

	// The wanted cell of the wanted row, else the free cell of that row nearest to it
	private bool FindSpawnCell(EnemyInstanceProperties instance, Grid2 size, out Grid2 cell)
	{
		int x;
		int y = instance.m_row;
		if (instance.m_has_column)
		{
			x = instance.m_column;
			NavigationGrid.RelativeToCenter(ref x, ref y, size);
		}
		else
		{
			x = Random.Range(0, NavigationGrid.m_grid_size.x - size.x + 1);
			NavigationGrid.ClampToGrid(ref x, ref y, size);
		}

		int last = NavigationGrid.m_grid_size.x - size.x;
		for (int offset = 0; offset <= last; offset++)
		{
			cell = new Grid2(x - offset, y);
			if (cell.x >= 0 && NavigationGrid.IsGridEmpty(cell, size))
				return true;

			cell = new Grid2(x + offset, y);
			if (cell.x <= last && NavigationGrid.IsGridEmpty(cell, size))
				return true;
		}

		cell = new Grid2(x, y);
		return false;
	}

	private static Quaternion GetRotationTowardsWall(Grid2 cell)
	{
		Grid2 one = new Grid2(1, 1);
		Vector3 direction = NavigationGrid.GetLocator(new Grid2(cell.x, NavigationGrid.m_grid_size.y - 1), one) - NavigationGrid.GetLocator(new Grid2(cell.x, 0), one);
		direction.y = 0.0f;
		if (direction.sqrMagnitude < 0.0001f)
			return Quaternion.identity;

		return Quaternion.LookRotation(direction);
	}

	private static void StartUfo(WaveProperties properties)
	{
		UFOEntity ufo = ResourcePool.GetResource(properties.m_ufo_model) as UFOEntity;
		if (ufo == null)
			return;

		ufo.m_behaviour = properties.m_ufo_behaviour;
		ufo.Initialize();
	}
}
