using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Romans.Tests
{
	// The host's part for tests, as example/ does it: a scene is the list of prefabs in Resources/Scenes/<name>.txt,
	// frames run at 30 per second, and a tap on a named NGUI button goes through UICamera.Click.
	public static class GameHost
	{
		public const float FPS = 30f;
		public const string FIRST_SCENE = "Splash";

		// The folder holding Romans.sln, above the test assembly (or, when it was built elsewhere, above this source file)
		public static string RepoRoot()
		{
			string root = FindSolutionAbove(AppContext.BaseDirectory);
			if (root == null)
			{
				root = FindSolutionAbove(Path.GetDirectoryName(SourceFile()));
			}
			if (root == null)
			{
				throw new InvalidOperationException("no Romans.sln above " + AppContext.BaseDirectory);
			}
			return root;
		}

		private static string SourceFile([CallerFilePath] string path = "")
		{
			return path;
		}

		private static string FindSolutionAbove(string folder)
		{
			DirectoryInfo dir = string.IsNullOrEmpty(folder) ? null : new DirectoryInfo(folder);
			while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Romans.sln")))
			{
				dir = dir.Parent;
			}
			return (dir != null) ? dir.FullName : null;
		}

		// A new, empty folder for the player's profile
		public static string NewProfileFolder()
		{
			string path = Path.Combine(Path.GetTempPath(), "romans-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		// Starts the game from its first scene as a new process would, with the profile kept in persistentPath
		public static void Start(string persistentPath)
		{
			EngineHost.Reset();
			Application.dataPath = Path.Combine(RepoRoot(), "src", "Assets");
			Application.persistentDataPath = persistentPath;
			Directory.CreateDirectory(persistentPath);

			// The game's static state as a new process has it (what loading a profile and the settings does not set again)
			ProfileWorld.FreshProcess();
			PlayerData.m_socialNetworksEnabled = true;
			GameSettings.NOTIFICATIONS.Clear();
			GameManager.DEBUG_ENABLED = false;
			typeof(StringManager).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			GameManager.instance = null;
			MenuManager.instance = null;
			I18NManager.instance = null;

			EngineHost.LevelLoader = LoadScene;
			LoadScene(FIRST_SCENE);
		}

		// Starts the game and runs it until the first menu screen shows (the splash takes 6 seconds); false if it never does
		public static bool StartToMenu(string persistentPath)
		{
			Start(persistentPath);
			return RunUntil(delegate() { return CurrentScreen() != null; }, 15f);
		}

		public static void LoadScene(string name)
		{
			string list = File.ReadAllText(Path.Combine(Application.dataPath, "Resources", "Scenes", name + ".txt"));
			foreach (string line in list.Split('\n'))
			{
				string path = line.Trim();
				if (path.Length == 0)
				{
					continue;
				}
				GameObject prefab = Resources.Load(path) as GameObject;
				if (prefab == null)
				{
					throw new InvalidOperationException("scene " + name + ": no prefab " + path);
				}
				// Objects of a scene keep their own names, from their Awake on: the copy is made inactive, named,
				// then activated (Awake runs then), as Unity wakes a scene's objects
				bool active = prefab.activeSelf;
				prefab.SetActive(false);
				GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
				prefab.SetActive(active);
				go.name = prefab.name;
				go.SetActive(active);
			}
		}

		public static void Wait(float seconds)
		{
			EngineHost.Run(seconds, FPS);
		}

		// Runs frames until the condition holds; false if it still does not after maxSeconds
		public static bool RunUntil(Func<bool> condition, float maxSeconds)
		{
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
			foreach (GameObject go in EngineHost.AllObjects)
			{
				if (go != null && go.name == name && go.activeInHierarchy && go.collider != null && go.collider.enabled)
				{
					UICamera.Click(go);
					Wait(1f / FPS);
					return true;
				}
			}
			return false;
		}

		// A key pressed for a frame and let go
		public static void Key(KeyCode key)
		{
			EngineHost.SetKey(key, true);
			Wait(1f / FPS);
			EngineHost.SetKey(key, false);
			Wait(1f / FPS);
		}

		public static MenuScreen CurrentScreen()
		{
			return (MenuManager.instance != null) ? MenuManager.instance.GetCurrentScreen() : null;
		}

		public static string CurrentScreenName()
		{
			MenuScreen screen = CurrentScreen();
			return (screen != null) ? screen.name : null;
		}
	}
}
