/*
 * Drives whole battles the way a player would and checks game state, HUD and events after each
 * step. The constructor prunes stale event listeners, clears the pool, starts the game to the menu
 * with a new profile folder, and subscribes two handlers; Dispose removes them, puts the time
 * scale back and resets again. The world helpers look objects up on every call, so they always
 * follow the current scene. The input helpers turn world positions into screen points and feed
 * synthetic touches one frame at a time. The hit handler appends to two lists together, so an
 * index found in one gives the matching entry in the other. The Game collection keeps these tests
 * from running in parallel with others that share the same static state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Romans.Tests
{
	// A battle as a player has it: the game starts from its first scene, a battle is entered from the map's call
	// (GameManager.EnterGameScene), and the player taps, swipes, presses and clicks HUD buttons on the screen.
	[Collection("Game")]
	public class BattleTests : IDisposable
	{
		/// <summary>
		/// One simulated frame; gesture lengths become frame counts with it, e.g. a 0.3 s swipe is
		/// round(0.3 / (1/30)) = 9 frames.
		/// </summary>
		private const float FRAME = 1f / 30f;

		/// <summary>
		/// Filled in step with m_hitPoints by OnProjectileHit, so index i of both lists describes
		/// the same hit.
		/// </summary>
		private readonly List<DamageType> m_hits = new List<DamageType>();
		private readonly List<Vector3> m_hitPoints = new List<Vector3>();
		/// <summary>
		/// xUnit builds a new instance for each test, so this count and the lists start empty in
		/// every test.
		/// </summary>
		private int m_notEnoughMana;
		/// <summary>
		/// A snapshot taken while the event is raised, since the overlay only blinks and may be off
		/// by the time the test asserts.
		/// </summary>
		private bool m_manaBarRed;

		public BattleTests()
		{
			EngineHost.Reset();
			// Runs before the game starts, so the listeners the new game adds are never pruned.
			FreshEvents();
			ResourcePool.ClearPool();
			// Each test gets a new profile, which is why a test can expect a new player with only
			// ice unlocked.
			Assert.True(GameHost.StartToMenu(GameHost.NewProfileFolder()));
			EventManager.OnPlayerProjectileHit += OnProjectileHit;
			EventManager.OnNotEnoughMana += OnNotEnoughMana;
		}

		/// <summary>
		/// EventManager's events are static, so a handler left attached would keep this instance
		/// alive and keep counting in later tests.
		/// </summary>
		public void Dispose()
		{
			EventManager.OnPlayerProjectileHit -= OnProjectileHit;
			EventManager.OnNotEnoughMana -= OnNotEnoughMana;
			// Pause, revive and tutorial tests leave the time scale at 0 or 0.2.
			Time.timeScale = 1f;
			EngineHost.Reset();
			ResourcePool.ClearPool();
		}

		// The listeners the objects of earlier tests left behind go (ManaBar and AnalyticsData, plain objects, never let go of
		// theirs); those of static classes stay, as in one process
		private static void FreshEvents()
		{
			// Covers every static field, public or not; a field that is not a delegate, or an
			// event with no listeners, gives null and is skipped.
			foreach (FieldInfo f in typeof(EventManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
			{
				Delegate d = f.GetValue(null) as Delegate;
				if (d == null)
				{
					continue;
				}
				// Built up from null with Delegate.Combine; if every listener is stale, the field
				// is set back to null, the same as having no listeners.
				Delegate kept = null;
				foreach (Delegate h in d.GetInvocationList())
				{
					object target = h.Target;
					// Static handlers have a null Target and are kept. The cast is needed so
					// Unity's overloaded == applies, which reports a destroyed object as null; a
					// plain reference check would not.
					bool stale = target is ManaBar || target is AnalyticsData || (target is UnityEngine.Object && (UnityEngine.Object)target == null);
					if (!stale)
					{
						kept = Delegate.Combine(kept, h);
					}
				}
				f.SetValue(null, kept);
			}
		}

		/// <summary>
		/// Only the point and the damage type are kept; radius and damage are ignored.
		/// </summary>
		private void OnProjectileHit(Vector3 point, float radius, float damage, DamageType type)
		{
			m_hits.Add(type);
			m_hitPoints.Add(point);
		}

		private void OnNotEnoughMana(float mana)
		{
			// The mana value passed in is ignored; only the number of raises is counted.
			m_notEnoughMana++;
			// the mana bar (which heard it first) blinks red
			m_manaBarRed = HudPart("ManaBar1").transform.Find("ManaBarRedOverlay").gameObject.activeInHierarchy;
		}

		// ---------------------------------------------------------------- the world as the test sees it

		private static BattleManager Battle
		{
			// Looked up again on every access; it returns null when no BattleManager exists, and
			// Player then throws.
			get { return UnityEngine.Object.FindObjectOfType(typeof(BattleManager)) as BattleManager; }
		}

		private static PlayerManager Player
		{
			get { return Battle.m_player; }
		}

		private static ScreenGame Hud
		{
			get { return MenuManager.instance.GetScreen("ScreenGame") as ScreenGame; }
		}

		private static GameObject HudPart(string name)
		{
			// Returns null when nothing matches, so Visible reports a missing part as hidden
			// instead of throwing.
			Transform t = UnityEx.FindChild(Hud.transform, name, true);
			return t != null ? t.gameObject : null;
		}

		private static bool Visible(string name)
		{
			GameObject go = HudPart(name);
			return go != null && go.activeInHierarchy;
		}

		/// <summary>
		/// Scans every object the engine host holds and keeps components of type T that are both
		/// alive and active in the hierarchy, so an inactive projectile never counts.
		/// </summary>
		private static List<T> Alive<T>() where T : GameEntity
		{
			List<T> list = new List<T>();
			foreach (GameObject go in EngineHost.AllObjects)
			{
				T e = go.GetComponent<T>();
				if (e != null && e.m_is_alive && go.activeInHierarchy)
				{
					list.Add(e);
				}
			}
			return list;
		}

		/// <summary>
		/// Goes by hitpoints rather than m_is_alive, so an enemy still in the spawner's list but at
		/// 0 or less is left out.
		/// </summary>
		private static List<EnemyEntity> Enemies()
		{
			List<EnemyEntity> list = new List<EnemyEntity>();
			foreach (EnemyEntity e in Battle.m_spawner.m_enemies)
			{
				if (e.m_hitpoints > 0)
				{
					list.Add(e);
				}
			}
			return list;
		}

		// ---------------------------------------------------------------- the player's hands

		private static void StartBattle(int battle)
		{
			// Returns only once the battle is ACTIVE (within 5 s), so each test's input lands in a
			// running battle.
			GameManager.instance.EnterGameScene(battle);
			Assert.True(GameHost.RunUntil(delegate() { return Battle.State == BattleManager.BattleState.ACTIVE; }, 5f));
		}

		private static Vector2 ScreenOf(Vector3 world)
		{
			Vector3 p = Camera.main.WorldToScreenPoint(world);
			// Depth is dropped; touches only need the screen x and y.
			return new Vector2(p.x, p.y);
		}

		// A finger that goes down at from, moves to to over the time held, and goes up (as example/ does it)
		private static void Touch(Vector2 from, Vector2 to, float seconds)
		{
			// E.g. 1.6 s gives 48 frames and FRAME gives 1. The finger is down for one frame, then
			// frames steps lerped by i/frames so the last step lands exactly on to, then it goes
			// up; frames + 3 frames pass in all.
			int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FRAME));
			EngineHost.SetTouches(new Touch(0, from, TouchPhase.Began));
			GameHost.Wait(FRAME);
			for (int i = 1; i <= frames; i++)
			{
				Vector2 at = Vector2.Lerp(from, to, (float)i / frames);
				// Stationary when start and end match, so a tap or press never reads as movement.
				EngineHost.SetTouches(new Touch(0, at, (from == to) ? TouchPhase.Stationary : TouchPhase.Moved));
				GameHost.Wait(FRAME);
			}
			EngineHost.SetTouches(new Touch(0, to, TouchPhase.Ended));
			GameHost.Wait(FRAME);
			// The finger is cleared and one more frame passes, so the next gesture does not see a
			// leftover touch.
			EngineHost.ClearTouches();
			GameHost.Wait(FRAME);
		}

		private static void TapField(Vector3 world)
		{
			Vector2 at = ScreenOf(world);
			// Nothing on the HUD may lie under the point; otherwise the HUD and not the field
			// would take the tap.
			Assert.Null(UICamera.Tap(at));
			Touch(at, at, FRAME);
		}

		private static void SwipeField(Vector3 from, Vector3 to)
		{
			Touch(ScreenOf(from), ScreenOf(to), 0.3f);
		}

		private static void PressField(Vector3 world, float seconds)
		{
			Vector2 at = ScreenOf(world);
			Touch(at, at, seconds);
		}

		// A tap on a HUD part where it is on the screen (what lies over it takes the tap)
		private static GameObject TapHud(string name)
		{
			// HUD parts are projected with the UI camera, found by its tag, not with Camera.main.
			// The object returned can be a cover such as FireLock rather than the named part.
			Camera ui = GameObject.FindWithTag("NguiCam").camera;
			Vector3 p = ui.WorldToScreenPoint(HudPart(name).transform.position);
			GameObject got = UICamera.Tap(new Vector2(p.x, p.y));
			GameHost.Wait(FRAME);
			return got;
		}

		// An enemy that has stopped (at the wall, hitting it)
		private static EnemyEntity StandingEnemy()
		{
			// Each enemy checked spends 0.2 s of game time inside the check, so the scan itself
			// moves the battle on. The first enemy that moved less than 0.01 in that time and is
			// nearer than z 20 is chosen.
			EnemyEntity found = null;
			Assert.True(GameHost.RunUntil(delegate()
			{
				foreach (EnemyEntity e in Enemies())
				{
					Vector3 before = e.transform.position;
					GameHost.Wait(0.2f);
					if (e.m_hitpoints > 0 && (e.transform.position - before).magnitude < 0.01f && e.transform.position.z < 20f)
					{
						found = e;
						return true;
					}
				}
				return false;
			}, 60f));
			return found;
		}

		// ================================================================ jobs

		[Fact]
		public void BattleStarts_StartOsf_WeaponsReady()
		{
			// a minute in the menus first: the battle's clocks start with it
			GameHost.Wait(60f);
			// A delay follows the scene change: 0.7 s later the battle still waits to start and
			// the HUD is in its first state.
			GameManager.instance.EnterGameScene(1);
			GameHost.Wait(0.7f);

			Assert.Equal("ScreenGame", GameHost.CurrentScreenName());
			Assert.Equal(BattleManager.BattleState.IDLE_BEFORE_START, Battle.State);
			Assert.Equal(ScreenGame.State.INITIAL, Hud.m_state);
			Assert.True(Visible("BattleIndexFrontLabel"));
			Assert.EndsWith(" 1", HudPart("BattleIndexFrontLabel").GetComponent<UILabel>().text);

			Assert.True(Player.m_input_active);
			Assert.Equal(WeaponBallista.WEAPON_STATE.IDLE, Player.m_weapon_ballista.m_state);
			// The ballista starts loaded, with arrow objects under its loc_Arrow child.
			Assert.NotEmpty(UnityEx.FindChild(Player.m_weapon_ballista.transform, "loc_Arrow").FindChilds());
			Assert.Equal(Player.m_player_wall.m_maxHealth, Player.m_player_wall.m_currentHealth);
			// A full wall shows 100 on the HUD.
			Assert.Equal("100", HudPart("LabelHealth").GetComponent<UILabel>().text);

			Assert.True(GameHost.RunUntil(delegate() { return Battle.State == BattleManager.BattleState.ACTIVE; }, 3f));
			GameHost.Wait(1f);
			Assert.Equal(ScreenGame.State.IDLE, Hud.m_state);

			// battle 1 ramps from difficulty 1, 5 waves a minute, 2 to 5 enemies, speed 1 (Battles1.xml)
			SpawnManager spawner = Battle.m_spawner;
			Assert.Equal(1, Battle.m_difficulty);
			Assert.Equal(5f, spawner.m_wave_spawnrate);
			Assert.Equal(2, spawner.m_enemies_count_range.min);
			Assert.Equal(5, spawner.m_enemies_count_range.max);
			Assert.Equal(1f, Battle.m_enemiesCurrentSpeed);
			// The first wave spawns within 10 s.
			Assert.True(GameHost.RunUntil(delegate() { return Battle.m_spawner.m_enemies.Count > 0; }, 10f));
		}

		[Fact]
		public void Tap_FiresBallista_ArrowKillsEnemy()
		{
			StartBattle(1);
			// A stopped enemy keeps the aim point still between taps and hits.
			EnemyEntity enemy = StandingEnemy();

			TapField(enemy.transform.position);
			// A critical arrow counts as a ballista hit too.
			Assert.True(GameHost.RunUntil(delegate() { return m_hits.Contains(DamageType.ARROW) || m_hits.Contains(DamageType.ARROW_CRITICAL); }, 3f));
			Assert.True(enemy.m_hitpoints < enemy.m_base_hitpoints);

			// again once reloaded, until it falls
			Assert.True(GameHost.RunUntil(delegate()
			{
				if (enemy.m_hitpoints <= 0)
				{
					return true;
				}
				// Taps only while the ballista can shoot; each TapField spends 4 frames, so the
				// loop keeps polling through reloads.
				if (Player.m_weapon_ballista.canShoot)
				{
					TapField(enemy.transform.position);
				}
				return false;
			}, 10f));
			Assert.True(Battle.m_killCount >= 1);
			Assert.True(Battle.m_score > 0);
		}

		[Fact]
		public void Swipe_FiresChosenPower_SpendsMana()
		{
			// Unlocked before the battle starts, so the fire button is not covered by its lock.
			PlayerData.m_fireUnlocked = true;
			StartBattle(1);
			// A battle starts with too little mana for a power; the refill makes one swipe
			// affordable.
			EventManager.RaiseOnTutorialRefillMana();
			float full = Player.m_weapon_ground.ammo;
			Assert.True(full >= Player.m_weapon_ground.m_cost);

			// fire chosen, then a tap on the ice button where it is on the screen chooses ice
			Assert.Equal("FireElementalButton", TapHud("FireElementalButton").name);
			Assert.Equal("mana_fire_small", HudPart("ManaIcons").GetComponent<UISprite>().spriteName);
			Assert.Equal("IceElementalButton", TapHud("IceElementalButton").name);
			// Ice is the WATER ground power type.
			Assert.Equal(GROUND_POWER_TYPE.WATER, Player.m_weapon_ground.currentType);
			Assert.Equal("mana_ice_small", HudPart("ManaIcons").GetComponent<UISprite>().spriteName);

			SwipeField(new Vector3(-3f, 0f, 12f), new Vector3(3f, 0f, 40f));

			List<WeaponGroundProjectileWater> ice = Alive<WeaponGroundProjectileWater>();
			Assert.Single(ice);
			Assert.Empty(Alive<WeaponGroundProjectileFire>());
			// Exactly one power's cost is spent.
			Assert.Equal(full - Player.m_weapon_ground.m_cost, Player.m_weapon_ground.ammo);

			// it lies across the arena, from one edge to another, and rolls out with icicles along it
			Transform power = ice[0].transform;
			// The power is stretched along z by the swipe; the scale must be a real positive
			// number.
			Assert.True(float.IsFinite(power.localScale.z) && power.localScale.z > 0f);
			Assert.InRange(power.position.z, 4.9f, 50.1f);
			GameHost.Wait(1.5f);
			// After 1.5 s the rolled-out collider spans more than 10 and less than 60 along z.
			Bounds area = power.collider.bounds;
			Assert.True(area.size.z > 10f && area.size.z < 60f);
			// Icicles are recognised by their name prefix.
			Assert.NotEmpty(Alive<GameEntity>().FindAll(delegate(GameEntity g) { return g.name.StartsWith("Icicle"); }));
		}

		[Fact]
		public void LongPress_FiresLightning()
		{
			StartBattle(1);
			// Enough gold for the purchase, which must take some of it.
			PlayerData.m_currencyGold = 1000;
			Assert.True(GameHost.Click("BuyLightningButton"));
			WeaponLightning lightning = Player.m_weapon_lightning;
			Assert.Equal(lightning.m_base_ammo, lightning.m_ammo);
			Assert.True(PlayerData.m_currencyGold < 1000);

			Vector3 target = new Vector3(0f, 0f, 30f);
			// Held for 48 frames at one point, with no movement.
			PressField(target, 1.6f);

			Assert.Contains(DamageType.LIGHTNING, m_hits);
			// The point stored at the first lightning hit's index; it is compared on the ground
			// plane only, so height is ignored.
			Vector3 struck = m_hitPoints[m_hits.IndexOf(DamageType.LIGHTNING)];
			Assert.True((new Vector3(struck.x, 0f, struck.z) - target).magnitude < 1f);
			Assert.True(lightning.m_ammo < lightning.m_base_ammo);

			// let go: it stops
			int strikes = m_hits.Count;
			GameHost.Wait(0.5f);
			Assert.Equal(strikes, m_hits.Count);
		}

		[Fact]
		public void Pickups_Apply()
		{
			StartBattle(1);
			PlayerWall wall = Player.m_player_wall;
			EventManager.RaiseOnPlayerTakeDamage(50);
			// Health after 50 damage, the base the health pickup is measured from.
			int hurt = wall.m_currentHealth;

			EventManager.RaiseOnEnemyPickup("health");
			GameHost.Wait(0.3f);
			Assert.True(wall.m_currentHealth > hurt);
			Assert.True(Visible("OSFPickupHealth") && HudPart("OSFPickupHealth").transform.Find("Icon").gameObject.activeInHierarchy);

			float mana = Player.m_weapon_ground.ammo;
			EventManager.RaiseOnEnemyPickup("mana");
			GameHost.Wait(FRAME);
			Assert.True(Player.m_weapon_ground.ammo > mana);

			int gold = PlayerData.m_currencyGold;
			EventManager.RaiseOnEnemyPickup("gold");
			GameHost.Wait(FRAME);
			Assert.True(PlayerData.m_currencyGold > gold);
			// The popup label shows exactly the gold gained, e.g. +12 for 12 gold.
			Assert.Equal("+" + (PlayerData.m_currencyGold - gold), GameHost.Find("PickUpGoldTextOsf(Clone)").transform.Find("Label").GetComponent<UILabel>().text);

			EventManager.RaiseOnEnemyPickup("shield");
			GameHost.Wait(FRAME);
			Assert.True(Player.m_is_invincible);
			Assert.True(HudPart("OSFPickupShield").transform.Find("Shield").gameObject.activeInHierarchy);
		}

		[Fact]
		public void Pause_Resume()
		{
			StartBattle(1);
			Assert.True(GameHost.Click("PauseButton"));
			Assert.Equal("ScreenPause", GameHost.CurrentScreenName());
			// The time scale is 0 while paused, so the battle timer must not move over the next
			// second.
			Assert.Equal(0f, Time.timeScale);
			Assert.False(Player.m_input_active);
			float clock = Battle.m_totalBattleTimer;
			GameHost.Wait(1f);
			Assert.Equal(clock, Battle.m_totalBattleTimer);

			Assert.True(GameHost.Click("ButtonResume"));
			Assert.Equal("ScreenGame", GameHost.CurrentScreenName());
			Assert.Equal(1f, Time.timeScale);
			Assert.True(Player.m_input_active);
			GameHost.Wait(0.5f);
			Assert.True(Battle.m_totalBattleTimer > clock);

			// the app going to the background pauses the battle too
			EngineHost.SetPaused(true);
			GameHost.Wait(FRAME);
			Assert.Equal("ScreenPause", GameHost.CurrentScreenName());
			EngineHost.SetPaused(false);
		}

		[Fact]
		public void Pause_Options_BackToPause()
		{
			StartBattle(1);
			Assert.True(GameHost.Click("PauseButton"));
			Assert.True(GameHost.Click("ButtonOptions"));
			Assert.Equal("ScreenOptions", GameHost.CurrentScreenName());

			// music turned off and on again in pause stays silent, and the battle stays stopped
			Assert.True(GameHost.Click("ButtonMusic"));
			Assert.True(GameHost.Click("ButtonMusic"));
			Assert.True(PlayerData.music);
			Assert.False(GameManager.instance.m_music.IsPlaying());
			float clock = Battle.m_totalBattleTimer;
			GameHost.Wait(1f);
			Assert.Equal(clock, Battle.m_totalBattleTimer);

			// Back from options returns to the pause screen, not to the battle, and time stays
			// stopped.
			Assert.True(GameHost.Click("ButtonBack"));
			Assert.Equal("ScreenPause", GameHost.CurrentScreenName());
			Assert.Equal(0f, Time.timeScale);
			Assert.True(GameHost.Click("ButtonResume"));
			Assert.Equal("ScreenGame", GameHost.CurrentScreenName());
			Assert.Equal(1f, Time.timeScale);
			Assert.True(Player.m_input_active);
		}

		[Fact]
		public void Pause_Quit_AsksFirst_BackToMap()
		{
			StartBattle(1);
			// Enemies must exist so that the empty list after quitting shows the quit cleared
			// them.
			Assert.True(GameHost.RunUntil(delegate() { return Enemies().Count > 0; }, 10f));
			Assert.True(GameHost.Click("PauseButton"));
			Assert.True(GameHost.Click("ButtonQuit"));
			Assert.Equal("ScreenQuitGame", GameHost.CurrentScreenName());

			// resume goes back to the pause; quit there ends the battle as lost and shows the map
			Assert.True(GameHost.Click("ButtonResume"));
			Assert.Equal("ScreenPause", GameHost.CurrentScreenName());
			// The first Quit opens the confirmation screen; the second confirms it.
			Assert.True(GameHost.Click("ButtonQuit"));
			Assert.True(GameHost.Click("ButtonQuit"));
			Assert.Equal("ScreenMap", GameHost.CurrentScreenName());
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(BattleManager.BattleState.IDLE, Battle.State);
			Assert.True(Battle.m_isLost);
			Assert.Empty(Enemies());
			Assert.False(Player.m_input_active);
			// A lost battle does not move the current battle on.
			Assert.Equal(1, PlayerData.m_currentBattle);
		}

		[Fact]
		public void WallFalls_Revive_GiveUp_Defeat_GameOver()
		{
			StartBattle(1);
			// Damage equal to the remaining health brings the wall to zero.
			EventManager.RaiseOnPlayerTakeDamage(Player.m_player_wall.m_currentHealth);
			GameHost.Wait(FRAME);

			Assert.Equal(BattleManager.BattleState.REVIVE, Battle.State);
			Assert.Equal(ScreenGame.State.REVIVE, Hud.m_state);
			Assert.True(Visible("ButtonRevive") && Visible("ButtonClose"));
			Assert.Equal(0f, Time.timeScale);
			Assert.False(Player.m_input_active);

			// reviving is bought with real money: unpaid, nothing changes
			Assert.True(GameHost.Click("ButtonRevive"));
			Assert.Equal(BattleManager.BattleState.REVIVE, Battle.State);

			Assert.True(GameHost.Click("ButtonClose"));
			Assert.Equal(BattleManager.BattleState.IDLE_BEFORE_END_LOSE, Battle.State);
			Assert.NotNull(GameHost.Find("BattleEndDefeatOsf(new)(Clone)"));
			Assert.True(Battle.m_isLost);

			Assert.True(GameHost.RunUntil(delegate() { return GameHost.CurrentScreenName() == "ScreenGameOver"; }, 5f));
			Assert.Equal(BattleManager.BattleState.IDLE, Battle.State);
			Assert.Equal(1, PlayerData.m_currentBattle);
		}

		[Fact]
		public void FinalWaveCleared_Victory()
		{
			StartBattle(1);
			// God mode keeps the wall standing for the up to 150 s the loop runs.
			EventManager.RaiseOnDebugGodMode();
			bool finalWaveShown = false;

			// the big lightning clears the field whenever the battle waits for it to be clear (before and in the final wave)
			Assert.True(GameHost.RunUntil(delegate()
			{
				// Or-assigned so a banner seen on any poll still counts after it has gone.
				finalWaveShown |= GameHost.Find("FinalWaveOsf(Clone)") != null;
				BattleManager.BattleState state = Battle.State;
				if (state == BattleManager.BattleState.IDLE_BEFORE_END_WIN)
				{
					return true;
				}
				if ((state == BattleManager.BattleState.WAITING_FINAL_WAVE || state == BattleManager.BattleState.FINAL_WAVE) && Enemies().Count > 0)
				{
					// Charges are reset before each click, so the button always has some to spend.
					PlayerData.m_DaZhaoGeShu = 3;
					GameHost.Click("BigLightningButton");
					GameHost.Wait(0.5f);
				}
				return false;
			}, 150f));
			Assert.True(finalWaveShown);
			Assert.NotNull(GameHost.Find("BattleEndVictoryOsf(new)(Clone)"));

			Assert.True(GameHost.RunUntil(delegate() { return GameHost.CurrentScreenName() == "ScreenGameOver"; }, 5f));
			Assert.False(Battle.m_isLost);
			// A win moves the current battle on to 2 and unlocks the first entry in the history.
			Assert.Equal(2, PlayerData.m_currentBattle);
			Assert.True(PlayerData.m_battlesHistory[0].unlocked);
		}

		// ================================================================ rules

		[Fact]
		public void NotEnoughMana_NothingFires()
		{
			StartBattle(1);
			// No refill here, so a new battle's mana is below the power's cost.
			Assert.True(Player.m_weapon_ground.ammo < Player.m_weapon_ground.m_cost);

			SwipeField(new Vector3(-3f, 0f, 12f), new Vector3(3f, 0f, 40f));

			Assert.Empty(Alive<WeaponGroundProjectile>());
			// One swipe raises exactly one not-enough-mana event.
			Assert.Equal(1, m_notEnoughMana);
			Assert.True(m_manaBarRed);
		}

		[Fact]
		public void LockedPower_StaysLocked()
		{
			// a new player (level 1) has ice only; fire chosen last time falls back to ice
			Assert.False(PlayerData.m_fireUnlocked);
			// Set before the battle starts; entering the battle must replace it because fire is
			// locked.
			Player.m_weapon_ground.currentType = GROUND_POWER_TYPE.FIRE;
			PlayerData.m_currentBattle = 6;
			StartBattle(6);
			Assert.Equal(GROUND_POWER_TYPE.WATER, Player.m_weapon_ground.currentType);
			Assert.True(Visible("FireLock") && Visible("EarthLock"));
			Assert.False(Visible("IceLock"));

			// the lock covers the button: tapping it offers the fire pack (unpaid) and ice stays
			Assert.Equal("FireLock", TapHud("FireElementalButton").name);
			GameHost.Wait(FRAME);
			Assert.Equal(GROUND_POWER_TYPE.WATER, Player.m_weapon_ground.currentType);
			Assert.False(PlayerData.m_fireUnlocked);
			Assert.True(Visible("FireLock"));
			// The fire offer does not pause the battle.
			Assert.Equal(1f, Time.timeScale);

			// from battle 6 the big lightning without charges offers a refill: unpaid, the battle goes on
			Assert.Equal(0, PlayerData.m_DaZhaoGeShu);
			Assert.Equal("BigLightningButton", TapHud("BigLightningButton").name);
			Assert.Equal(0, PlayerData.m_DaZhaoGeShu);
			Assert.Equal(1f, Time.timeScale);
			float clock = Battle.m_totalBattleTimer;
			GameHost.Wait(0.5f);
			Assert.True(Battle.m_totalBattleTimer > clock);

			// Mana refilled so the swipe can fire; it must still give ice and never fire.
			EventManager.RaiseOnTutorialRefillMana();
			SwipeField(new Vector3(-3f, 0f, 12f), new Vector3(3f, 0f, 40f));
			Assert.Single(Alive<WeaponGroundProjectileWater>());
			Assert.Empty(Alive<WeaponGroundProjectileFire>());
		}

		[Fact]
		public void Shield_BlocksWallDamage()
		{
			StartBattle(1);
			PlayerWall wall = Player.m_player_wall;

			// a hit shakes the camera (as the battle camera's controller), which settles back where it was
			Transform view = Camera.main.gameObject.AddComponent<CameraController>().transform;
			Vector3 still = view.position;
			EventManager.RaiseOnPlayerTakeDamage(10);
			Assert.True(GameHost.RunUntil(delegate() { return view.position != still; }, 0.3f));
			// Unity's Vector3 == compares within a small tolerance, so settling back need not be
			// bit-exact.
			Assert.True(GameHost.RunUntil(delegate() { return view.position == still; }, 1f));

			EventManager.RaiseOnEnemyPickup("shield");
			GameHost.Wait(FRAME);
			int health = wall.m_currentHealth;
			EventManager.RaiseOnPlayerTakeDamage(10);
			Assert.Equal(health, wall.m_currentHealth);

			// it wears off
			Assert.True(GameHost.RunUntil(delegate() { return !Player.m_is_invincible; }, 15f));
			EventManager.RaiseOnPlayerTakeDamage(10);
			Assert.Equal(health - 10, wall.m_currentHealth);
		}

		[Fact]
		public void KillStreak_FiveQuickKills_GiveGold()
		{
			StartBattle(1);
			// Waits for at least five living enemies, since five are taken from the list.
			Assert.True(GameHost.RunUntil(delegate() { return Enemies().Count >= 5; }, 30f));
			int streakGold = PlayerData.m_LianShaGold;
			int bonus = -1;
			// Records the gold only for streaks of five or more.
			EventManager.OnLevelManagerKillstreak += delegate(int streak, int gold) { if (streak >= 5) { bonus = gold; } };

			List<EnemyEntity> five = Enemies().GetRange(0, 5);
			foreach (EnemyEntity e in five)
			{
				e.TakeDamage(1000f, DamageType.ARROW);
			}
			// A few frames let the kills register and the HUD streak label update.
			GameHost.Wait(3 * FRAME);
			Assert.Equal(5, Battle.m_killstreak);
			Assert.True(Visible("LabelStreakCountFront"));
			Assert.Equal("5", HudPart("LabelStreakCountFront").GetComponent<UILabel>().text);

			// the streak ends when no kill follows in time
			Assert.True(GameHost.RunUntil(delegate() { return Battle.m_killstreak == 0; }, 5f));
			// 0.8 × 5^1.5 = 0.8 × 11.18 = 8.94, truncated to 8, then multiplied by battle 1's gold
			// multiplier and floored; with a multiplier of 1 that gives 8.
			int expected = Mathf.FloorToInt((int)(0.8f * Mathf.Pow(5, 1.5f)) * ScoreManager.GetGoldMultiplierForBattle(1));
			Assert.True(expected > 0);
			Assert.Equal(expected, bonus);
			Assert.Equal(streakGold + expected, PlayerData.m_LianShaGold);
		}

		[Fact]
		public void TutorialTrigger_Activated_FiresOnItsEvent_RunsCommand()
		{
			StartBattle(1);
			GameObject box = new GameObject("TutorialMessage");
			TutorialMessage message = box.AddComponent<TutorialMessage>();
			message.m_button = new GameObject("TutorialButton");
			message.m_pauseGame = true;
			// While the message is shown the game should run at 0.2 speed, checked below.
			message.m_pauseTimeScale = 0.2f;

			// Fires when the message is hidden and then runs the FILL_MANA command.
			TutorialTriggerMessageHidden trigger = new GameObject("Trigger").AddComponent<TutorialTriggerMessageHidden>();
			trigger.m_message = message;
			trigger.m_command = TutorialTriggerMessageHidden.TutorialCommand.FILL_MANA;
			int fired = 0;
			trigger.OnTriggerFired += delegate(TutorialTriggerBase t) { fired++; };
			// Watches another message, so showing this test's message must not fire it.
			TutorialTriggerMessageShown shown = new GameObject("TriggerShown").AddComponent<TutorialTriggerMessageShown>();
			shown.m_message = new GameObject("OtherMessage").AddComponent<TutorialMessage>();
			int shownFired = 0;
			shown.OnTriggerFired += delegate(TutorialTriggerBase t) { shownFired++; };
			// One frame lets the new components start before they are used.
			GameHost.Wait(FRAME);

			// not yet activated: nothing
			message.Show();
			// Neither trigger has been activated yet, so this show and hide must fire nothing.
			message.Hide();
			Assert.Equal(0, fired);

			trigger.Activate();
			shown.Activate();
			message.Show();
			Assert.Equal(0, shownFired);
			Assert.True(Battle.m_tutorial);
			Assert.False(Player.m_input_active);
			Assert.Equal(0.2f, Time.timeScale);

			// OK on the message hides it: the trigger fires and fills the mana
			EventManager.RaiseOnTutorialOkPressed();
			Assert.False(box.activeSelf);
			Assert.Equal(1, fired);
			Assert.True(Player.m_weapon_ground.IsFull());
			Assert.False(Battle.m_tutorial);
			Assert.True(Player.m_input_active);
			Assert.Equal(1f, Time.timeScale);

			// a wave's trigger waits for its wave: the first wave ending fires its trigger, not the final wave's
			TutorialTriggerWaveOver firstWave = new GameObject("TriggerFirstWave").AddComponent<TutorialTriggerWaveOver>();
			// Only these wave ids tell the two triggers apart.
			firstWave.m_waveId = "1";
			TutorialTriggerWaveOver finalWave = new GameObject("TriggerFinalWave").AddComponent<TutorialTriggerWaveOver>();
			finalWave.m_waveId = "101";
			int firstFired = 0;
			int finalFired = 0;
			firstWave.OnTriggerFired += delegate(TutorialTriggerBase t) { firstFired++; };
			finalWave.OnTriggerFired += delegate(TutorialTriggerBase t) { finalFired++; };
			GameHost.Wait(FRAME);
			firstWave.Activate();
			finalWave.Activate();
			// Each poll kills every living enemy until the first wave's trigger has fired.
			Assert.True(GameHost.RunUntil(delegate()
			{
				foreach (EnemyEntity e in Enemies())
				{
					e.TakeDamage(1000f, DamageType.ARROW);
				}
				return firstFired > 0;
			}, 20f));
			Assert.Equal(0, finalFired);
		}
	}
}
