// Stand-in for UnityEngine.YieldInstruction, Coroutine, WaitForSeconds, AsyncOperation and WWW (Unity engine): what a
// coroutine can wait for. EngineHost runs the coroutines each frame. WWW has no network: it fails at once with an error.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal object m_wait;
		internal float m_resumeTime;
		internal int m_lastFrame;
		internal bool m_done;
	}

	// waits in game time (scaled by Time.timeScale)
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds)
		{
			m_seconds = seconds;
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_done;

		public bool isDone
		{
			get { return m_done; }
		}

		public float progress
		{
			get { return m_done ? 1f : 0f; }
		}
	}

	// no network here: every request is over at once, with an error
	public sealed class WWW : IDisposable
	{
		private string m_url;
		private string m_error;

		public WWW(string url)
		{
			m_url = url;
			m_error = "Could not resolve host: no network (" + url + ")";
		}

		public bool isDone
		{
			get { return true; }
		}

		public string error
		{
			get { return m_error; }
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
		}

		public void Dispose()
		{
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s).Replace("%20", "+");
		}
	}
}
