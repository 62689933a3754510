using System;
using System.IO;
using UnityEngine;

namespace Romans.Tests
{
	// The host's part for tests, as example/ does it: a scene is the list of prefabs in example/Scenes/<name>.txt,
	// frames run at 30 per second, and a tap on a named NGUI button goes through UICamera.Click.
	public static class GameHost
	{
		public const float FPS = global::GameHost.FPS;

		// The folder holding Romans.sln
		public static string RepoRoot()
		{
			// The assets folder lies two levels below the repo root.
			return Path.GetDirectoryName(Path.GetDirectoryName(global::GameHost.FindAssets()));
		}

		// A new, empty folder for the player's profile
		public static string NewProfileFolder()
		{
			// The GUID name keeps test runs from sharing a profile.
			string path = Path.Combine(Path.GetTempPath(), "romans-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		// Starts the game from its first scene as a new process would, with the profile kept in persistentPath
		public static void Start(string persistentPath)
		{
			// Static state is reset first, so the new game sees nothing of an earlier one.
			ProfileWorld.NewProcess();
			global::GameHost.Start(persistentPath);
		}

		// Starts the game and runs it until the first menu screen shows (the splash takes 6 seconds); false if it never does
		public static bool StartToMenu(string persistentPath)
		{
			Start(persistentPath);
			return RunUntil(delegate() { return CurrentScreen() != null; }, 15f);
		}

		public static void LoadScene(string name)
		{
			global::GameHost.LoadScene(name);
		}

		public static void Wait(float seconds)
		{
			global::GameHost.Wait(seconds);
		}

		// Runs frames until the condition holds; false if it still does not after maxSeconds
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
			// At 30 frames per second, 15 s is 450 frames. The condition is checked before each
			// frame and once after the last, and true is returned without a step if it already
			// holds.
			int frames = (int)Math.Round(maxSeconds * FPS);
			for (int i = 0; i < frames; i++)
			{
				if (condition())
				{
					return true;
				}
				EngineHost.Step(1f / FPS);
			}
			return condition();
		}

		// The named object that is active in the scene, or null
		public static GameObject Find(string name)
		{
			foreach (GameObject go in EngineHost.AllObjects)
			{
				// Inactive objects of the same name are skipped, and the first active match in
				// AllObjects wins.
				if (go != null && go.name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		// A tap on the named, visible NGUI button (then one frame); false if there is none to tap
		public static bool Click(string name)
		{
			return global::GameHost.Click(name);
		}

		// A key pressed for a frame and let go
		public static void Key(KeyCode key)
		{
			global::GameHost.Key(key);
		}

		public static MenuScreen CurrentScreen()
		{
			return global::GameHost.CurrentScreen();
		}

		public static string CurrentScreenName()
		{
			MenuScreen screen = CurrentScreen();
			return (screen != null) ? screen.name : null;
		}
	}
}
