// Stand-in for UnityEngine.Application (Unity engine): paths set by the host; level loads handed to EngineHost.LevelLoader
// on the next frame; Quit only raises EngineHost.QuitRequested (and sends OnApplicationQuit); OpenURL keeps the URL it
// was given (lastOpenedURL) and does nothing else; CaptureScreenshot does nothing.
namespace UnityEngine
{

	public static class Application
	{
		private static string s_dataPath = "Assets";
		private static string s_persistentDataPath = ".";
		private static SystemLanguage s_systemLanguage = SystemLanguage.English;
		private static int s_targetFrameRate = -1;
		internal static string s_loadedLevelName = "";
		private static string s_lastOpenedURL;

		public static string dataPath
		{
			get { return s_dataPath; }
			set { s_dataPath = value; }
		}

		public static string persistentDataPath
		{
			get { return s_persistentDataPath; }
			set { s_persistentDataPath = value; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return s_systemLanguage; }
			set { s_systemLanguage = value; }
		}

		public static int targetFrameRate
		{
			get { return s_targetFrameRate; }
			set { s_targetFrameRate = value; }
		}

		public static string lastOpenedURL
		{
			get { return s_lastOpenedURL; }
		}

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			return EngineHost.QueueLevelLoad(levelName, true);
		}

		public static void Quit()
		{
			EngineHost.QuitRequested = true;
			EngineHost.Broadcast("OnApplicationQuit", null);
		}

		public static void OpenURL(string url)
		{
			s_lastOpenedURL = url;
		}

		public static void CaptureScreenshot(string filename)
		{
		}

		internal static void Reset()
		{
			s_loadedLevelName = "";
			s_lastOpenedURL = null;
			s_targetFrameRate = -1;
		}
	}

	public static class Screen
	{
		public static int width
		{
			get { return EngineHost.ScreenWidth; }
		}

		public static int height
		{
			get { return EngineHost.ScreenHeight; }
		}
	}

	// Stand-in for UnityEngine.Debug: writes to Console.Out, warnings and errors prefixed "[Warning] " / "[Error] "
	public static class Debug
	{
		public static void Log(object message)
		{
			System.Console.Out.WriteLine(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			Log("[Warning] " + message);
		}

		public static void LogError(object message)
		{
			Log("[Error] " + message);
		}
	}
}
