using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Romans.Tests
{
	// The menu jobs, each through the game's own code from its first scene, as the example runs it.
	[Collection("Game")]
	public class MenuTests
	{
		/// <summary>
		/// Each test starts a fresh game with its own profile and fails at once unless the main
		/// menu shows.
		/// </summary>
		private static string StartToMainMenu()
		{
			string profile = GameHost.NewProfileFolder();
			Assert.True(GameHost.StartToMenu(profile), "no menu screen after the splash");
			Assert.Equal("ScreenMainMenu", GameHost.CurrentScreenName());
			return profile;
		}

		/// <summary>
		/// Transform.Find also finds inactive children, unlike GameHost.Find, so hidden parts can
		/// be checked.
		/// </summary>
		private static GameObject Child(string screen, string path)
		{
			Transform t = MenuManager.instance.GetScreen(screen).transform.Find(path);
			Assert.True(t != null, screen + " has no " + path);
			return t.gameObject;
		}

		[Fact]
		public void StartUp_SplashLoadsDataAndScenes_ThenMainMenu()
		{
			string profile = GameHost.NewProfileFolder();
			GameHost.Start(profile);
			Assert.NotNull(GameHost.Find("ScreenSplash"));
			// Settings whose rate-us node lists no battles: no battle asks for a rating
			FileManager.m_instance.GetFile("Game/Game").Root.Element("rateus").Attribute("battles").Remove();

			// Still the splash after the logos: the first menu waits for the end of the story picture (6 s)
			GameHost.Wait(5f);
			Assert.Null(GameHost.CurrentScreen());
			Assert.NotNull(GameHost.Find("ScreenSplash"));

			// Another 5 s on top of the 5 already waited covers the 6 s the story picture takes.
			Assert.True(GameHost.RunUntil(delegate() { return GameHost.CurrentScreen() != null; }, 5f));
			Assert.Equal("ScreenMainMenu", GameHost.CurrentScreenName());
			Assert.Null(GameHost.Find("ScreenSplash"));
			// The profile is written during start-up, before any setting is changed.
			Assert.True(File.Exists(Path.Combine(profile, "user.bin")), "no profile written");
			Assert.NotNull(GameManager.instance.m_music);
			Assert.NotNull(MenuManager.instance.GetScreen("ScreenOptions"));
			Assert.True(GameManager.instance.m_music.IsPlaying(), "menu music not playing");
			Assert.Empty(GameSettings.m_rateusBattles);
		}

		[Fact]
		public void StartUp_OnACommaDecimalDevice_ReadsTheDataAsWritten()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			// German culture writes a tenth as "0,1". The values checked below show the data is
			// read the same way under any culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			int swipes = 0;
			// EventManager's events are static, so the handler is removed in finally, and the
			// culture restored, even when an assert fails.
			EventManager.InputTwoVectorEventHandler onSwipe = delegate { swipes++; };
			EventManager.OnInputTwoVector += onSwipe;
			try
			{
				// a new process: no pooled objects of earlier games
				ResourcePool.ClearPool();
				StartToMainMenu();
				Assert.Equal(0.1f, GameSettings.m_killstreak_gain);
				Assert.Equal(-9.8f, MathEx.fGravity);

				// A battle: the upgrade tables and the swipe timing are read when it starts
				GameManager.instance.EnterGameScene(1);
				BattleManager battle = UnityEngine.Object.FindObjectOfType(typeof(BattleManager)) as BattleManager;
				// Waiting for ACTIVE makes sure the battle's start has read the tables checked
				// below.
				Assert.True(GameHost.RunUntil(delegate() { return battle.State == BattleManager.BattleState.ACTIVE; }, 5f));
				Assert.Equal(0.1f, PropertiesManager.m_permanent.GetProperty("scavenge").GetModifier(1));
				Assert.Equal(0.1f, battle.m_player.m_weapon_lightning.m_base_pulse_time);

				// A finger held still for 0.7 s and then flicked across the field is no swipe (swipes end by 0.6 s)
				Vector3 from = Camera.main.WorldToScreenPoint(new Vector3(-8f, 0f, 8f));
				Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(8f, 0f, 50f));
				// The touch begins, stays still for 0.7 s, moves for one frame, then is released
				// with one more frame so its end is handled.
				EngineHost.SetTouches(new Touch(0, new Vector2(from.x, from.y), TouchPhase.Began));
				GameHost.Wait(0.7f);
				EngineHost.SetTouches(new Touch(0, new Vector2(to.x, to.y), TouchPhase.Moved));
				GameHost.Wait(1f / GameHost.FPS);
				EngineHost.ClearTouches();
				GameHost.Wait(1f / GameHost.FPS);
				Assert.Equal(0, swipes);
			}
			finally
			{
				EventManager.OnInputTwoVector -= onSwipe;
				CultureInfo.CurrentCulture = culture;
			}
		}

		[Fact]
		public void SecondStart_LoadsSavedProfile()
		{
			string profile = StartToMainMenu();
			bool music = PlayerData.music;
			Assert.True(GameHost.Click("ButtonOptions"));
			Assert.True(GameHost.Click("ButtonMusic"));
			Assert.Equal(!music, PlayerData.music);
			// Pausing stands for going to the background, which saves the profile. Without it the
			// toggled setting would not be on disk for the second start.
			EngineHost.SetPaused(true);

			// StartToMenu resets the static state first, so the value checked below comes from the
			// file.
			Assert.True(GameHost.StartToMenu(profile));
			Assert.Equal(!music, PlayerData.music);
			Assert.True(GameHost.Click("ButtonOptions"));
			Assert.Equal(music ? "label_musicon" : "label_musicoff", GameHost.Find("SpriteMusic").GetComponent<UISprite>().spriteName);
		}

		[Fact]
		public void MainMenu_Play_LeadsToMap()
		{
			StartToMainMenu();
			Assert.True(GameHost.Click("ButtonPlay"));
			Assert.True(GameHost.RunUntil(delegate() { return GameHost.CurrentScreenName() == "ScreenMap"; }, 3f),
				"still on " + GameHost.CurrentScreenName());
		}

		[Fact]
		public void MainMenu_Options_HelpPages_AboutPanel()
		{
			StartToMainMenu();
			Assert.True(GameHost.Click("ButtonOptions"));
			Assert.Equal("ScreenOptions", GameHost.CurrentScreenName());
			Assert.True(GameHost.Click("ButtonBack"));
			Assert.Equal("ScreenMainMenu", GameHost.CurrentScreenName());

			// The achievements button opens ScreenAbout.
			Assert.True(GameHost.Click("ButtonAchievements"));
			Assert.Equal("ScreenAbout", GameHost.CurrentScreenName());
			Assert.True(GameHost.Click("ButtonBack"));
			Assert.Equal("ScreenMainMenu", GameHost.CurrentScreenName());

			GameObject about = Child("ScreenMainMenu", "GuanYuPanel");
			// The panel starts hidden and is toggled on the main menu without changing screen.
			Assert.False(about.activeSelf);
			Assert.True(GameHost.Click("ButtonMoreGames"), "no More games button");
			Assert.True(about.activeSelf);
			Assert.True(GameHost.Click("ButtonCloseAbout"));
			Assert.False(about.activeSelf);
			Assert.Equal("ScreenMainMenu", GameHost.CurrentScreenName());
		}

		[Fact]
		public void MainMenu_Escape_AsksToQuit_ResumeGoesBack()
		{
			StartToMainMenu();
			GameHost.Key(KeyCode.Escape);
			Assert.Equal("ScreenQuitApplication", GameHost.CurrentScreenName());
			// A second on the quit screen ends nothing; only its buttons decide.
			GameHost.Wait(1f);
			Assert.False(EngineHost.QuitRequested);
			Assert.True(GameHost.Click("ButtonResume"));
			Assert.Equal("ScreenMainMenu", GameHost.CurrentScreenName());
		}

		[Fact]
		public void Options_Toggles_CreditsAndHelpPages_Back()
		{
			StartToMainMenu();
			Assert.True(GameHost.Click("ButtonOptions"));
			UISprite musicSprite = GameHost.Find("SpriteMusic").GetComponent<UISprite>();
			UISprite soundSprite = GameHost.Find("SpriteSound").GetComponent<UISprite>();
			// A new profile has music and sound on.
			Assert.True(PlayerData.music && PlayerData.sound);
			Assert.Equal("label_musicoff", musicSprite.spriteName);
			Assert.Equal("label_soundoff", soundSprite.spriteName);

			Assert.True(GameHost.Click("ButtonMusic"));
			Assert.False(PlayerData.music);
			Assert.Equal("label_musicon", musicSprite.spriteName);
			// Music stops at once when switched off.
			Assert.False(GameManager.instance.m_music.IsPlaying());
			Assert.True(GameHost.Click("ButtonSound"));
			Assert.False(PlayerData.sound);
			Assert.Equal("label_soundon", soundSprite.spriteName);
			bool notifications = PlayerData.m_notificationsEnabled;
			Assert.True(GameHost.Click("ButtonNotifications"));
			Assert.Equal(!notifications, PlayerData.m_notificationsEnabled);

			// Credits and back
			Assert.True(GameHost.Click("ButtonCredits"));
			Assert.Equal("ScreenCredits", GameHost.CurrentScreenName());
			Assert.True(GameHost.Click("ButtonBack"));
			Assert.Equal("ScreenOptions", GameHost.CurrentScreenName());

			// Help pages: the arrows turn the pages round, a dot per page
			Assert.True(GameHost.Click("ButtonAbout"));
			Assert.Equal("ScreenAbout", GameHost.CurrentScreenName());
			UISprite page = Child("ScreenAbout", "HelpSprite").GetComponent<UISprite>();
			Assert.Equal("Help_Sprite1", page.spriteName);
			Assert.True(GameHost.Click("ButtonRightArrow"));
			Assert.Equal("Help_Sprite2", page.spriteName);
			Assert.Equal("Help_Point_On", Child("ScreenAbout", "Points/Point2").GetComponent<UISprite>().spriteName);
			Assert.Equal("Help_Point_Off", Child("ScreenAbout", "Points/Point1").GetComponent<UISprite>().spriteName);
			Assert.True(GameHost.Click("ButtonLeftArrow"));
			// Left from page 2 goes to page 1, then round to page 3, the last page.
			Assert.True(GameHost.Click("ButtonLeftArrow"));
			Assert.Equal("Help_Sprite3", page.spriteName);
			Assert.True(GameHost.Click("ButtonBack"));
			Assert.Equal("ScreenOptions", GameHost.CurrentScreenName());

			// Back from the credits and help pages leaves the options a menu's (not the battle pause's): music comes back on
			Assert.True(GameHost.Click("ButtonMusic"));
			Assert.True(PlayerData.music);
			Assert.True(GameManager.instance.m_music.IsPlaying(), "music not back on");

			Assert.True(GameHost.Click("ButtonBack"));
			Assert.Equal("ScreenMainMenu", GameHost.CurrentScreenName());
		}

		[Fact]
		public void AgeGate_EmptyPickerMarkedRed_ThenDateKept()
		{
			string profile = StartToMainMenu();
			Assert.NotNull(GameHost.Find("FacebookArea"));
			MenuManager.instance.SetScreen("ScreenAgeGate");
			// A short wait lets the screen change take hold.
			GameHost.Wait(0.1f);
			Assert.Equal("ScreenAgeGate", GameHost.CurrentScreenName());
			Assert.True(GameHost.Find("DateSelectionArea") != null);

			// The year starts at 2000; month and day are empty
			UILabel month = Child("ScreenAgeGate", "DateSelectionArea/MonthPicker/Label").GetComponent<UILabel>();
			UILabel day = Child("ScreenAgeGate", "DateSelectionArea/DayPicker/Label").GetComponent<UILabel>();
			// With month and day empty, Continue marks them red, stores no date and stays on the
			// picker.
			Assert.True(GameHost.Click("ButtonContinue"));
			Assert.Equal(Color.red, month.color);
			Assert.Equal(Color.red, day.color);
			Assert.Equal(string.Empty, PlayerData.m_birthDate);
			Assert.NotNull(GameHost.Find("DateSelectionArea"));

			// The latest year the picker offers (ScreenAgeGate lists 2018 back to 1920): a child under 13
			Assert.True(DateTime.Now.Year - 2018 < 13, "no year under 13 to pick any more");
			Assert.True(GameHost.Click("YearPicker"));
			Assert.True(GameHost.Click("2018"));
			Assert.True(GameHost.Click("MonthPicker"));
			Assert.True(GameHost.Click("5"));
			Assert.Equal("5", month.text);
			Assert.Equal(Color.black, month.color);
			Assert.True(GameHost.Click("DayPicker"));
			Assert.True(GameHost.Click("17"));
			Assert.True(GameHost.Click("ButtonContinue"));
			// The date is stored as year-month-day with no leading zeros.
			Assert.Equal("2018-5-17", PlayerData.m_birthDate);
			// A birth year under 13 turns social networks off, which is why the Facebook area is
			// gone later.
			Assert.False(PlayerData.m_socialNetworksEnabled);
			Assert.NotNull(GameHost.Find("MessageArea"));
			Assert.Null(GameHost.Find("DateSelectionArea"));

			// Message, then the story picture; a tap on it goes on to the main menu
			Assert.True(GameHost.Click("ButtonContinue"));
			Assert.True(GameHost.Click("StoryTexture"));
			Assert.Equal("ScreenMainMenu", GameHost.CurrentScreenName());
			Assert.Null(GameHost.Find("FacebookArea"));

			// Kept: saved with the profile when the app goes to the background
			EngineHost.SetPaused(true);
			// With the field and the lists cleared, the date can only come back from the file.
			PlayerData.m_birthDate = string.Empty;
			ProfileWorld.FreshProcess();
			Assert.True(PlayerData.Load());
			Assert.Equal("2018-5-17", PlayerData.m_birthDate);
		}

		[Fact]
		public void Background_SavesProfile_LongAbsenceEndsSession()
		{
			StartToMainMenu();
			Assert.True(GameHost.Click("ButtonOptions"));
			Assert.True(GameHost.Click("ButtonSound"));
			Assert.False(PlayerData.sound);
			int sessions = PlayerData.m_currentSession;

			// Back without having gone to the background (the engine's resume at launch): the same session
			EngineHost.SetPaused(false);
			Assert.Equal(sessions, PlayerData.m_currentSession);

			// To the background and back at once: saved, same session
			EngineHost.SetPaused(true);
			EngineHost.SetPaused(false);
			Assert.Equal(sessions, PlayerData.m_currentSession);
			PlayerData.sound = true;
			ProfileWorld.FreshProcess();
			Assert.True(PlayerData.Load());
			Assert.False(PlayerData.sound);

			// Away for longer than the session timeout: the session ends (and is saved)
			GameHost.Wait(2f);
			// The 2 s run just before give the session a length, so the average below is above
			// zero.
			EngineHost.SetPaused(true);
			// This is one minute past the timeout, which is counted in minutes, and it is set
			// between pause and resume.
			GameManager.instance.m_pauseTime = DateTime.Now.AddMinutes(-(GameManager.SESSION_TIMEOUT + 1));
			EngineHost.SetPaused(false);
			Assert.Equal(sessions + 1, PlayerData.m_currentSession);
			Assert.True(PlayerData.m_averageSessionDuration > 0f);
			ProfileWorld.FreshProcess();
			Assert.True(PlayerData.Load());
			Assert.Equal(sessions + 1, PlayerData.m_currentSession);
		}

		// GameManager ends the process when the application quits (as on the device), so quitting runs in the example program.
		[Fact]
		public async Task QuitScreen_Quit_EndsSessionAndSaves()
		{
			string profile = GameHost.NewProfileFolder();
			string example = ExampleProgram();

			// The example reads its commands from standard input, and closing the input ends the
			// script.
			ProcessStartInfo info = new ProcessStartInfo("dotnet");
			info.ArgumentList.Add(example);
			info.ArgumentList.Add(profile);
			info.WorkingDirectory = GameHost.RepoRoot();
			info.RedirectStandardInput = true;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;
			info.UseShellExecute = false;
			using (Process process = Process.Start(info))
			{
				process.StandardInput.WriteLine("wait 8");
				process.StandardInput.WriteLine("screen");
				process.StandardInput.WriteLine("key Escape");
				process.StandardInput.WriteLine("click ButtonQuit");
				process.StandardInput.WriteLine("wait 2");
				process.StandardInput.WriteLine("screen");
				process.StandardInput.Close();
				// Both streams are read at once, before waiting, so a full pipe cannot stall the
				// child.
				Task<string> output = process.StandardOutput.ReadToEndAsync();
				Task<string> errors = process.StandardError.ReadToEndAsync();
				Assert.True(process.WaitForExit(60000), "the example did not end");
				// The main menu, then the end on the quit screen's button: the last "screen" line was never read
				string seen = await output;
				string problems = await errors;
				Assert.True(seen.Contains("screen: ScreenMainMenu"), "no main menu seen: " + seen + problems);
				Assert.DoesNotContain("screen: ScreenQuitApplication", seen);
			}

			// The profile the quit saved: one session ended
			EngineHost.Reset();
			Application.persistentDataPath = profile;
			ProfileWorld.FreshProcess();
			Assert.True(File.Exists(Path.Combine(profile, "user.bin")));
			Assert.True(PlayerData.Load());
			// Exactly one session, the one ended by the quit.
			Assert.Equal(1, PlayerData.m_currentSession);
		}

		// The example program's assembly: beside the tests or built with them, else built now
		private static string ExampleProgram()
		{
			string here = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
			string repo = GameHost.RepoRoot();
			DirectoryInfo config = new DirectoryInfo(here);
			string[] candidates = new string[]
			{
				// referenced by the tests: copied beside them
				Path.Combine(here, "Romans.Example.dll"),
				// artifacts layout: <artifacts>/bin/Romans.Tests/<config> -> <artifacts>/bin/Romans.Example/<config>
				Path.Combine(config.Parent.Parent.FullName, "Romans.Example", config.Name, "Romans.Example.dll"),
				// default layout: tests/Romans.Tests/bin/<Config>/<tfm> -> example/bin/<Config>/<tfm>
				Path.Combine(repo, "example", "bin", config.Parent.Name, config.Name, "Romans.Example.dll"),
			};
			// The first file found wins, in the order listed.
			foreach (string candidate in candidates)
			{
				if (File.Exists(candidate))
				{
					return candidate;
				}
			}

			// This is a fixed folder, so later runs reuse the build.
			string artifacts = Path.Combine(Path.GetTempPath(), "romans-example-build");
			ProcessStartInfo info = new ProcessStartInfo("dotnet");
			info.ArgumentList.Add("build");
			info.ArgumentList.Add(Path.Combine(repo, "example", "Romans.Example.csproj"));
			info.ArgumentList.Add("--artifacts-path");
			info.ArgumentList.Add(artifacts);
			info.RedirectStandardOutput = true;
			info.UseShellExecute = false;
			using (Process build = Process.Start(info))
			{
				// The output is drained before WaitForExit so a full pipe cannot block the build.
				build.StandardOutput.ReadToEnd();
				build.WaitForExit();
				Assert.True(build.ExitCode == 0, "the example program did not build");
			}
			// The artifacts layout puts the default Debug build under a lowercase "debug" folder.
			string built = Path.Combine(artifacts, "bin", "Romans.Example", "debug", "Romans.Example.dll");
			Assert.True(File.Exists(built), "no " + built);
			return built;
		}
	}
}
