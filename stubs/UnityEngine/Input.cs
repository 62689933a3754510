// Stand-in for UnityEngine.Input (Unity engine): keys and touches as EngineHost was told them (no mouse: it rests at 0 with
// no button down). A key that went down since the last frame reports GetKeyDown during the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static HashSet<int> s_held = new HashSet<int>();
		private static HashSet<int> s_pendingDown = new HashSet<int>();
		private static HashSet<int> s_pendingUp = new HashSet<int>();
		private static HashSet<int> s_down = new HashSet<int>();
		private static HashSet<int> s_up = new HashSet<int>();
		private static Touch[] s_touches = new Touch[0];
		private static Vector3 s_mousePosition;
		private static bool s_multiTouchEnabled = true;

		public static bool GetKey(KeyCode key)
		{
			return s_held.Contains((int)key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_down.Contains((int)key);
		}

		public static bool anyKey
		{
			get { return s_held.Count > 0; }
		}

		// mouse buttons are kept beside the keys as -1 - button
		public static bool GetMouseButton(int button)
		{
			return s_held.Contains(-1 - button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_down.Contains(-1 - button);
		}

		public static bool GetMouseButtonUp(int button)
		{
			return s_up.Contains(-1 - button);
		}

		public static Vector3 mousePosition
		{
			get { return s_mousePosition; }
		}

		// no axes are fed: every axis rests at 0
		public static float GetAxis(string axisName)
		{
			return 0f;
		}

		public static Vector3 acceleration
		{
			get { return new Vector3(0f, 0f, 0f); }
		}

		public static Touch[] touches
		{
			get { return (Touch[])s_touches.Clone(); }
		}

		public static int touchCount
		{
			get { return s_touches.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return s_touches[index];
		}

		// ---- fed by EngineHost

		internal static void SetKey(KeyCode key, bool down)
		{
			SetButton((int)key, down);
		}

		private static void SetButton(int key, bool down)
		{
			if (down && s_held.Add(key))
			{
				s_pendingDown.Add(key);
			}
			else if (!down && s_held.Remove(key))
			{
				s_pendingUp.Add(key);
			}
		}

		internal static void SetTouches(Touch[] touches)
		{
			s_touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
		}

		internal static void NewFrame()
		{
			HashSet<int> t = s_down;
			s_down = s_pendingDown;
			s_pendingDown = t;
			s_pendingDown.Clear();
			t = s_up;
			s_up = s_pendingUp;
			s_pendingUp = t;
			s_pendingUp.Clear();
		}

		internal static void Reset()
		{
			s_held.Clear();
			s_pendingDown.Clear();
			s_pendingUp.Clear();
			s_down.Clear();
			s_up.Clear();
			s_touches = new Touch[0];
			s_mousePosition = new Vector3(0f, 0f, 0f);
			s_multiTouchEnabled = true;
		}
	}
}
