/*
 * Sets up and resets the world that the profile tests run in, then tests saving and loading the
 * profile, the experience table, player segments, the scratch card, localized strings and session
 * averages. ProfileWorld.Start gives each test a new persistent folder with only a FileManager,
 * and ProfileWorld.Finish resets the statics and deletes the folder afterwards. Tests that need
 * the whole game call GameHost.StartToMenu on that same folder. PlayerData.Load appends to the
 * profile's lists, so FreshProcess must run before each repeated Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using UnityEngine;
using Xunit;

namespace Romans.Tests
{
	// The world the profile tests run in: the repo's data under Application.dataPath,
	// a fresh persistentDataPath, a FileManager, and the game's static state as a new process has it.
	internal static class ProfileWorld
	{
		/// <summary>
		/// Points Application.dataPath at the repo's assets and persistentDataPath at a new temp
		/// folder. It returns that folder, which Finish later deletes.
		/// </summary>
		public static string Start()
		{
			EngineHost.Reset();

			Application.dataPath = global::GameHost.FindAssets();
			string persistent = Path.Combine(Path.GetTempPath(), "romans-profile-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(persistent);
			Application.persistentDataPath = persistent;

			// The statics are reset before any game object is created here.
			NewProcess();

			// Tests read the data files through FileManager.m_instance once this component exists.
			new GameObject("FileManager").AddComponent<FileManager>();
			return persistent;
		}

		// Leaves the static state as a new process has it, for the tests that run next
		public static void Finish(string persistent)
		{
			EngineHost.Reset();
			NewProcess();
			try
			{
				// Only an IOException, such as one from a file still open, is swallowed, so it
				// does not fail the test.
				Directory.Delete(persistent, true);
			}
			catch (IOException)
			{
			}
		}

		// The game's static state as a new process has it (what loading a profile and the settings does not set again)
		public static void NewProcess()
		{
			// FreshProcess runs first, and then the values that Load and the settings do not set
			// again are reset.
			FreshProcess();
			PlayerData.m_socialNetworksEnabled = true;
			GameSettings.NOTIFICATIONS.Clear();
			GameManager.DEBUG_ENABLED = false;
			// The private static m_instance is cleared through reflection, because the language
			// tests rely on the next StringManager.Instance being built again.
			typeof(StringManager).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			// These singletons are cleared so that the next game start creates and registers new
			// ones.
			GameManager.instance = null;
			MenuManager.instance = null;
			I18NManager.instance = null;
		}

		// The profile's lists as a process that has not loaded a profile yet has them (PlayerData.Load appends to them).
		public static void FreshProcess()
		{
			// Without these Clear calls a second Load would append a second battle history and
			// push the count past BATTLES_SIZE. Clearing m_exception stops an earlier load failure
			// from lingering.
			PlayerData.m_battlesHistory.Clear();
			PlayerData.m_promotionsHistory.Clear();
			PlayerData.m_playerSegment.Clear();
			PlayerData.m_localNotificationsIds.Clear();
			PlayerData.m_showOnceWaves.Clear();
			PlayerData.m_exception = string.Empty;
		}
	}

	[Collection("Game")]
	public class ProfileTests : IDisposable
	{
		private readonly string m_persistent;

		/// <summary>
		/// Only the world is set up here and no game is started; tests that need GameManager start
		/// it themselves.
		/// </summary>
		public ProfileTests()
		{
			m_persistent = ProfileWorld.Start();
		}

		public void Dispose()
		{
			ProfileWorld.Finish(m_persistent);
		}

		/// <summary>
		/// This is the file that Save writes and Load reads.
		/// </summary>
		private string UserFile { get { return Path.Combine(m_persistent, "user.bin"); } }

		// ---- jobs ----

		[Fact]
		public void FirstStartCreatesTheDefaultProfile()
		{
			// The handler counts profile resets and is removed in the finally block, so nothing
			// stays attached to the static event.
			int resets = 0;
			EventManager.ResetProfileEventHandler onReset = delegate { resets++; };
			EventManager.OnResetProfile += onReset;
			try
			{
				// With no user.bin present, Load writes the default profile, raises one reset and
				// returns true. The lines below pin the defaults.
				Assert.True(PlayerData.Load());
			}
			finally
			{
				EventManager.OnResetProfile -= onReset;
			}

			Assert.True(File.Exists(UserFile));
			Assert.Equal(1, resets);
			Assert.Equal(150, PlayerData.m_currencyGold);
			Assert.Equal(0, PlayerData.m_currencyCrystals);
			Assert.Equal(1, PlayerData.m_playerLevel);
			Assert.Equal(0, PlayerData.m_playerTotalXp);
			Assert.Equal(1, PlayerData.m_currentBattle);
			Assert.Equal(12, PlayerData.m_CurrentTiLi);
			Assert.Equal(PlayerData.BATTLES_SIZE, PlayerData.m_battlesHistory.Count);
			Assert.Equal("Simplified Chinese", PlayerData.m_language);
			Assert.Equal(AndroidAPP.android_ID, PlayerData._deviceID);
		}

		[Fact]
		public void SavedProfileLoadsAsTheSamePlayer()
		{
			// The test relies on CreateDefault writing user.bin. The fields set afterwards cover
			// numbers, flags, one battle entry, a promotion history, a segment and the bonus days.
			PlayerData.CreateDefault();
			string userId = PlayerData.m_userID;
			PlayerData.m_currencyGold = 777;
			PlayerData.m_currencyCrystals = 12;
			PlayerData.m_playerLevel = 3;
			PlayerData.m_playerTotalXp = 260;
			PlayerData.m_currentBattle = 7;
			PlayerData.m_wallHealthLevel = 2;
			PlayerData.m_luckLevel = 1;
			PlayerData.m_fireUnlocked = true;
			PlayerData.m_selectedElemental = (int)GROUND_POWER_TYPE.WATER;
			PlayerData.m_battlesHistory[5].unlocked = true;
			PlayerData.m_battlesHistory[5].bestScore = 4321;
			PlayerData.m_promotionsHistory.Add("p1", new PromotionHistory(2, "2024-03-01"));
			PlayerData.m_playerSegment.Add("all");
			PlayerData.m_playerSegmentsCount = 1;
			PlayerData.m_bonusDays = 3;
			PlayerData.Save();

			ProfileWorld.FreshProcess();
			// Gold and level are zeroed so the assertions can pass only if Load restores them.
			PlayerData.m_currencyGold = 0;
			PlayerData.m_playerLevel = 0;

			Assert.True(PlayerData.Load());
			Assert.Equal(userId, PlayerData.m_userID);
			Assert.Equal(777, PlayerData.m_currencyGold);
			Assert.Equal(12, PlayerData.m_currencyCrystals);
			Assert.Equal(3, PlayerData.m_playerLevel);
			Assert.Equal(260, PlayerData.m_playerTotalXp);
			Assert.Equal(7, PlayerData.m_currentBattle);
			Assert.Equal(2, PlayerData.m_wallHealthLevel);
			Assert.Equal(1, PlayerData.m_luckLevel);
			Assert.True(PlayerData.m_fireUnlocked);
			Assert.Equal((int)GROUND_POWER_TYPE.WATER, PlayerData.m_selectedElemental);
			Assert.Equal(PlayerData.BATTLES_SIZE, PlayerData.m_battlesHistory.Count);
			Assert.Equal(4321, PlayerData.m_battlesHistory[5].bestScore);
			Assert.Equal(2, PlayerData.m_promotionsHistory["p1"].count);
			Assert.Equal(new List<string> { "all" }, PlayerData.m_playerSegment);
			Assert.Equal(3, PlayerData.m_bonusDays);

			// The same player as version 1 wrote it (its profile ended at the purchases sum), loaded by a new process: it saves again
			byte[] bytes = File.ReadAllBytes(UserFile);
			// BitConverter writes the int 1 into the first 4 bytes, where the profile's version is
			// read. The three dates are nulled so that the load of version 1 has to set them, and
			// the birth date comes back empty.
			BitConverter.GetBytes(1).CopyTo(bytes, 0);
			File.WriteAllBytes(UserFile, bytes);
			ProfileWorld.FreshProcess();
			PlayerData.m_LastPlayDate = null;
			PlayerData.m_lastScratchCardDate = null;
			PlayerData.m_birthDate = null;
			Assert.True(PlayerData.Load());
			PlayerData.Save();
			ProfileWorld.FreshProcess();
			Assert.True(PlayerData.Load());
			Assert.Equal(777, PlayerData.m_currencyGold);
			Assert.Equal(string.Empty, PlayerData.m_birthDate);
		}

		[Fact]
		public void DamagedProfileIsReportedByLoad()
		{
			PlayerData.CreateDefault();
			byte[] whole = File.ReadAllBytes(UserFile);
			// Half of the file is kept. Load then returns false and records a message containing
			// EndOfStream.
			byte[] cut = new byte[whole.Length / 2];
			Array.Copy(whole, cut, cut.Length);
			File.WriteAllBytes(UserFile, cut);

			ProfileWorld.FreshProcess();
			Assert.False(PlayerData.Load());
			Assert.Contains("EndOfStream", PlayerData.m_exception);
		}

		[Fact]
		public void ExperienceGivesXpForALevelAndTheLevelForXp()
		{
			// The game is started because the experience table is read from its data.
			Assert.True(GameHost.StartToMenu(m_persistent));

			// GetLevelForXp gives the highest level whose threshold is at or below the XP: 99
			// gives level 1 and 100 gives level 2.
			Assert.Equal(0, ExperienceManager.GetXpForLevel(1));
			Assert.Equal(100, ExperienceManager.GetXpForLevel(2));
			Assert.Equal(250, ExperienceManager.GetXpForLevel(3));
			Assert.Equal(1, ExperienceManager.GetLevelForXp(0));
			Assert.Equal(1, ExperienceManager.GetLevelForXp(99));
			Assert.Equal(2, ExperienceManager.GetLevelForXp(100));
			Assert.Equal(3, ExperienceManager.GetLevelForXp(250));

			// the table has 20 entries (the last 2360); past it each level costs 5% more than the one before
			int xp20 = ExperienceManager.GetXpForLevel(20);
			// 2360 × 1.05 = 2478, and 2478 × 1.05 = 2601.9, which the expected value takes as
			// 2601. 100 levels is well past the table and still round-trips.
			Assert.Equal(xp20 + 2478, ExperienceManager.GetXpForLevel(21));
			Assert.Equal(xp20 + 2478 + 2601, ExperienceManager.GetXpForLevel(22));
			Assert.Equal(20, ExperienceManager.GetLevelForXp(xp20 + 2477));
			Assert.Equal(21, ExperienceManager.GetLevelForXp(xp20 + 2478));
			Assert.Equal(21, ExperienceManager.GetLevelForXp(xp20 + 2478 + 2600));
			Assert.Equal(22, ExperienceManager.GetLevelForXp(xp20 + 2478 + 2601));
			Assert.Equal(100, ExperienceManager.GetLevelForXp(ExperienceManager.GetXpForLevel(100)));
		}

		[Fact]
		public void SegmentsHoldThePlayerWhoseRulesHold()
		{
			// the game at start puts a new player in the segments
			Assert.True(GameHost.StartToMenu(m_persistent));
			SegmentsManager segments = GameManager.instance.m_segmentManager;
			Assert.Equal(new List<string> { "all" }, PlayerData.m_playerSegment);
			Assert.Equal(1, PlayerData.m_playerSegmentsCount);

			// These purchase, install, session and last-opening values put the player in three
			// more segments. Both dates use the unpadded "yyyy-MM-d" day, and the list is sorted
			// because its order is not pinned.
			PlayerData.m_realMoneyPurchasesCount = 2;
			PlayerData.m_realMoneyPurchasesAmount = 36f;
			PlayerData.m_installDate = DateTime.Now.AddDays(-10).ToString("yyyy-MM-d");
			PlayerData.m_averageSessionDuration = 6f;
			PlayerData.m_lastOpeningDate = DateTime.Now.AddDays(-4).ToString("yyyy-MM-d HH:mm");
			segments.CheckPlayerSegment();

			List<string> got = new List<string>(PlayerData.m_playerSegment);
			got.Sort(StringComparer.Ordinal);
			Assert.Equal(new List<string> { "all", "payers", "returning", "veterans" }, got);
			Assert.Equal(4, PlayerData.m_playerSegmentsCount);
		}

		[Fact]
		public void ScratchCardPlaysOnTheProfile()
		{
			PlayerData.CreateDefault();
			ScratchCardManager card = new GameObject("ScratchCard").AddComponent<ScratchCardManager>();

			// The first game is day 1 with 1 scratch. Once that scratch is spent a second reveal
			// returns null, and FinishGame returns the 3 × 2 board once, then null.
			Assert.True(card.StartGame());
			Assert.Equal(1, PlayerData.m_bonusDays);
			Assert.Equal(1, card.GetLeftScratches());

			ScratchCardSlot slot = card.RevealSlot(2, 1);
			Assert.NotNull(slot);
			Assert.True(slot.revealed);
			Assert.Contains(slot.reward.goldBonus, new[] { 0, 50, 100 });
			Assert.Null(card.RevealSlot(0, 0));
			Assert.Equal(0, card.GetLeftScratches());

			ScratchCardSlot[,] board = card.FinishGame();
			Assert.Equal(3, board.GetLength(0));
			Assert.Equal(2, board.GetLength(1));
			Assert.Same(slot, board[2, 1]);
			Assert.Null(card.FinishGame());

			// the day's game is played: no second one until the delay has passed
			Assert.False(card.StartGame());

			// played yesterday (30 h ago, within 24-48 h): the streak goes on, up to day 5, the last day with rewards
			PlayerData.m_lastScratchCardDate = DateTime.Now.AddHours(-30).ToString("yyyy-MM-d HH:mm");
			// 30 hours ago continues the streak to day 2 with 2 scratches, and day 5 stays at 5.
			Assert.True(card.StartGame());
			Assert.Equal(2, PlayerData.m_bonusDays);
			Assert.Equal(2, card.GetLeftScratches());
			PlayerData.m_bonusDays = 5;
			PlayerData.m_lastScratchCardDate = DateTime.Now.AddHours(-30).ToString("yyyy-MM-d HH:mm");
			Assert.True(card.StartGame());
			Assert.Equal(5, PlayerData.m_bonusDays);

			// missed a day (60 h ago): back to day 1
			PlayerData.m_lastScratchCardDate = DateTime.Now.AddHours(-60).ToString("yyyy-MM-d HH:mm");
			// 60 hours ago falls outside 24 to 48 hours, so the streak restarts at day 1.
			Assert.True(card.StartGame());
			Assert.Equal(1, PlayerData.m_bonusDays);
		}

		[Fact]
		public void StringsGiveTheLaterLanguageOverEnglish()
		{
			Assert.True(GameHost.StartToMenu(m_persistent));
			Assert.Equal("等级", StringManager.Instance.GetString("LEVEL"));
			Assert.Equal("城墙", StringManager.Instance.GetString("STORE_WALL_TITLE"));
			// An unknown key gives null rather than the key itself.
			Assert.Null(StringManager.Instance.GetString("NO_SUCH_KEY"));

			// The instance is cleared before LoadLanguages so that the strings are rebuilt for
			// English.
			typeof(StringManager).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			PlayerData.m_language = "English";
			GameManager.instance.LoadLanguages();
			Assert.Equal("Level", StringManager.Instance.GetString("LEVEL"));
		}

		// ---- rules the jobs rest on ----

		[Fact]
		public void EveryStringKeyTheCodeAndDataAskForExistsInBothLanguages()
		{
			Assert.True(GameHost.StartToMenu(m_persistent));
			List<string> keys = new List<string> {
				"BATTLE", "LEVEL", "LEVEL_SHORT", "ARMORY_BATTLE_NUM", "GAME_OVER_TITLE", "TILI_TITLE",
				"FACEBOOK_MESSAGE_TITLE", "FACEBOOK_MESSAGE_BODY", "FACEBOOK_MESSAGE_LINK", "FACEBOOK_MESSAGE_IMAGE",
				"TWITTER_MESSAGE_TEXT", "TWITTER_MESSAGE_IMAGE", "STORE_MESSAGE_PURCHASING_TEXT",
				"STORE_MESSAGE_NO_CONNECTION_TEXT", "STORE_MESSAGE_NO_CONNECTION_TITLE",
				"STORE_MESSAGE_TRANSACTION_FAILED_TEXT", "STORE_MESSAGE_TRANSACTION_FAILED_TITLE",
				"STORE_MESSAGE_CONNECTING_TEXT", "ARMORY_CURRENCY_MARK", "BUTTON_MAX", "BUTTON_NO_OFFERS" };
			XDocument store = FileManager.m_instance.GetFile("Game/Store");
			foreach (XElement level in store.Descendants("level"))
			{
				foreach (string attribute in new[] { "title", "description", "promo_text" })
				{
					// Store levels whose attribute is empty or absent add no key.
					string key = XMLHelper.GetAttributeString(level, attribute, string.Empty);
					if (key != string.Empty)
					{
						keys.Add(key);
					}
				}
			}

			foreach (string language in new[] { "English", "Simplified Chinese" })
			{
				// Each language is loaded into a freshly built StringManager, so keys from the
				// other language cannot hide a missing one.
				typeof(StringManager).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
				PlayerData.m_language = language;
				GameManager.instance.LoadLanguages();
				foreach (string key in keys)
				{
					Assert.False(string.IsNullOrEmpty(StringManager.Instance.GetString(key)), language + " lacks " + key);
				}
			}
		}

		[Fact]
		public void EndedSessionsKeepTheAverageSessionMinutesThatSegmentsRead()
		{
			Assert.True(GameHost.StartToMenu(m_persistent));
			GameManager game = GameManager.instance;

			// Session time is in seconds: 600 s is 10 minutes, and averaging it with 1200 s (20
			// minutes) gives 15. The average survives a save and a load, compared to 3 decimals.
			game.m_sessionTime = 600f;
			game.EndSession();
			Assert.Equal(1, PlayerData.m_currentSession);
			Assert.Equal(10f, PlayerData.m_averageSessionDuration, 3);

			game.m_sessionTime = 1200f;
			game.EndSession();
			Assert.Equal(2, PlayerData.m_currentSession);
			Assert.Equal(15f, PlayerData.m_averageSessionDuration, 3);

			ProfileWorld.FreshProcess();
			Assert.True(PlayerData.Load());
			Assert.Equal(15f, PlayerData.m_averageSessionDuration, 3);
		}
	}
}
