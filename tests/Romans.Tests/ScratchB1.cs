using System;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Romans.Tests
{
	[Collection("Game")]
	public class ScratchB1
	{
		private readonly ITestOutputHelper m_out;
		public ScratchB1(ITestOutputHelper output) { m_out = output; }

		[Fact]
		public void ScratchBattle()
		{
			string p = GameHost.NewProfileFolder();
			Assert.True(GameHost.StartToMenu(p));
			ResourcePool.ClearPool();
			int started = 0, ended = 0, hits = 0;
			EventManager.OnWaveStarted += delegate(string id) { started++; };
			EventManager.OnWaveEnded += delegate(string id) { ended++; };
			EventManager.OnPlayerTakeDamage += delegate(int d) { hits++; };
			GameManager.instance.EnterGameScene(1);
			BattleManager bm = null;
			for (int t = 0; t < 130; t++)
			{
				GameHost.Wait(1f);
				if (bm == null) bm = UnityEngine.Object.FindObjectOfType(typeof(BattleManager)) as BattleManager;
				if (bm != null && bm.m_spawner != null && t % 5 == 0)
				{
					m_out.WriteLine(t + "s state=" + bm.State + " diff=" + bm.m_difficulty + " enemies=" + bm.m_spawner.m_enemies.Count +
						" queued=" + bm.m_spawner.m_enqueued_waves.Count + " range=" + bm.m_spawner.m_enemies_count_range.min + ":" + bm.m_spawner.m_enemies_count_range.max +
						" rate=" + bm.m_spawner.m_wave_spawnrate + " speed=" + bm.m_spawner.m_enemiesSpeed +
						" started=" + started + " ended=" + ended + " hits=" + hits + " wall=" + (bm.m_player != null ? bm.m_player.m_player_wall.m_currentHealth.ToString() : "-") +
						" exc=" + (EngineHost.LastException == null ? "" : EngineHost.LastException.GetType().Name + ": " + EngineHost.LastException.Message));
				}
				if (false)
				{
					// the player shoots everything now and then
					foreach (EnemyEntity e in bm.m_spawner.m_enemies.ToArray()) if (e.m_position.y > 6) e.TakeDamage(100f, DamageType.ARROW);
				}
			}
			if (EngineHost.LastException != null) m_out.WriteLine(EngineHost.LastException.ToString());
		}
	}
}
