// The host's part of the start: what Unity's player does for the game.
// It sets the paths, loads scenes (a scene is the list of prefabs in example/Scenes/<name>.txt),
// runs frames at 30 per second and turns the typed input lines into touches, keys and taps.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

public class GameHost
{
	public const float FPS = 30f;
	public const string FIRST_SCENE = "Splash";

	// src/Assets of the checkout: above the program, the working folder, or where this file was built from
	public static string FindAssets([CallerFilePath] string source = "")
	{
		foreach (string start in new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), Path.GetDirectoryName(source) })
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				if (File.Exists(Path.Combine(dir.FullName, "Romans.sln")))
				{
					return Path.Combine(dir.FullName, "src", "Assets");
				}
			}
		}
		return Path.Combine("src", "Assets");
	}

	// Starts the game from its first scene, with the profile kept in persistentPath.
	public static void Start(string persistentPath)
	{
		EngineHost.Reset();
		Application.dataPath = FindAssets();
		Application.persistentDataPath = persistentPath;
		Directory.CreateDirectory(persistentPath);
		EngineHost.LevelLoader = LoadScene;
		// the device's billing service (the activity's MainBuy) is there before the game starts
		PlatformStore.Install();
		LoadScene(FIRST_SCENE);
	}

	public static void LoadScene(string name)
	{
		string list = File.ReadAllText(Path.Combine(Application.dataPath, "../../example/Scenes/" + name + ".txt"));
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
				Debug.LogError("Scene " + name + ": no prefab " + path);
				continue;
			}
			// Objects of a scene keep their own names
			EngineHost.PlaceInScene(prefab);
		}
	}

	public static void Wait(float seconds)
	{
		EngineHost.Run(seconds, FPS);
	}

	// A tap on the named, visible NGUI button
	public static bool Click(string name)
	{
		foreach (GameObject go in EngineHost.AllObjects)
		{
			if (go.name == name && go.activeInHierarchy && go.collider != null && go.collider.enabled)
			{
				UICamera.Click(go);
				Wait(1f / FPS);
				return true;
			}
		}
		return false;
	}

	public static void Key(KeyCode key)
	{
		EngineHost.SetKey(key, true);
		Wait(1f / FPS);
		EngineHost.SetKey(key, false);
		Wait(1f / FPS);
	}

	// A finger that goes down at from, moves to to over the time held, and goes up
	public static void Touch(Vector2 from, Vector2 to, float seconds)
	{
		int frames = Mathf.Max(1, Mathf.RoundToInt(seconds * FPS));
		EngineHost.SetTouches(new Touch(0, from, TouchPhase.Began));
		Wait(1f / FPS);
		for (int i = 1; i <= frames; i++)
		{
			Vector2 at = Vector2.Lerp(from, to, (float)i / frames);
			EngineHost.SetTouches(new Touch(0, at, (from == to) ? TouchPhase.Stationary : TouchPhase.Moved));
			Wait(1f / FPS);
		}
		EngineHost.SetTouches(new Touch(0, to, TouchPhase.Ended));
		Wait(1f / FPS);
		EngineHost.ClearTouches();
		Wait(1f / FPS);
	}

	// A tap at a screen point: the UI takes it first, else the game's fingers do
	public static void Tap(Vector2 at)
	{
		if (UICamera.Tap(at) != null)
		{
			Wait(1f / FPS);
			return;
		}
		Touch(at, at, 1f / FPS);
	}

	public static MenuScreen CurrentScreen()
	{
		return (MenuManager.instance != null) ? MenuManager.instance.GetCurrentScreen() : null;
	}

	// The current screen's name and what a player sees on it
	public static string Screen()
	{
		MenuScreen screen = CurrentScreen();
		List<string> lines = new List<string>();
		lines.Add("screen: " + ((screen != null) ? screen.name : "none"));
		GameObject root = (screen != null) ? screen.gameObject : null;
		foreach (GameObject go in EngineHost.AllObjects)
		{
			if (!go.activeInHierarchy || (root != null && !IsUnder(go.transform, root.transform) && go.GetComponent<UIPanel>() == null))
			{
				continue;
			}
			UILabel label = go.GetComponent<UILabel>();
			if (label != null && label.enabled && !string.IsNullOrEmpty(label.text) && label.alpha > 0f)
			{
				lines.Add("  label " + go.name + ": " + label.text.Replace("\n", " "));
			}
			UISprite sprite = go.GetComponent<UISprite>();
			if (sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName) && sprite.alpha > 0f)
			{
				lines.Add("  sprite " + go.name + ": " + sprite.spriteName);
			}
		}
		return string.Join("\n", lines.ToArray());
	}

	private static bool IsUnder(Transform t, Transform root)
	{
		for (; t != null; t = t.parent)
		{
			if (t == root)
			{
				return true;
			}
		}
		return false;
	}

	private static Vector2 Point(string[] words, int first)
	{
		return new Vector2(float.Parse(words[first], CultureInfo.InvariantCulture), float.Parse(words[first + 1], CultureInfo.InvariantCulture));
	}

	// One typed input line; false when the game is over
	public static bool Command(string line)
	{
		string[] words = line.Trim().Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return true;
		}
		switch (words[0])
		{
		case "wait":
			Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
			break;
		case "click":
			if (!Click(words[1]))
			{
				System.Console.WriteLine("no visible button " + words[1]);
			}
			break;
		case "key":
			Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
			break;
		case "tap":
			Tap(Point(words, 1));
			break;
		case "swipe":
			Touch(Point(words, 1), Point(words, 3), 0.3f);
			break;
		case "press":
			Touch(Point(words, 1), Point(words, 1), float.Parse(words[3], CultureInfo.InvariantCulture));
			break;
		case "pause":
			EngineHost.SetPaused(true);
			break;
		case "resume":
			EngineHost.SetPaused(false);
			break;
		case "screen":
			System.Console.WriteLine(Screen());
			break;
		case "quit":
			Application.Quit();
			break;
		default:
			System.Console.WriteLine("unknown input: " + line);
			break;
		}
		return !EngineHost.QuitRequested;
	}
}
