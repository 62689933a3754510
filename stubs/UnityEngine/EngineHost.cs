// Not part of Unity: the host's handle on the engine stand-in, and the engine's frame loop.
//
// Host API (namespace UnityEngine, static class EngineHost):
//   Reset()                      destroys every scene object (OnDisable/OnDestroy sent), clears Time, Input, Invoke calls,
//                                coroutines, pending destroys and level loads, the Resources cache, QuitRequested, LastException
//   Step(float deltaTime)        one frame: level loads asked for last frame (LevelLoader), Start for new behaviours, Update,
//                                Invoke calls, coroutines, LateUpdate, OnGUI, trigger/collision messages, Destroy
//                                calls that are due. Time.deltaTime = deltaTime * timeScale; Time.time, realtimeSinceStartup
//                                (unscaled), frameCount advance. Awake/OnEnable run at once when an object is created or activated.
//   Run(float seconds, float fps = 30f)   Step(1/fps) repeatedly
//   LevelLoader                  Action<string> set by the host; Application.LoadLevel/LoadLevelAdditive(Async)(name) calls it on
//                                the next frame (LoadLevel first destroys the objects not kept by DontDestroyOnLoad)
//   SetPaused(bool paused)       OnApplicationPause(paused) to every MonoBehaviour of an active object
//   QuitRequested                set by Application.Quit (which also sends OnApplicationQuit)
//   SetKey(KeyCode, bool down)   GetKey follows it; GetKeyDown/GetKeyUp are true during the next frame
//   SetTouches(params Touch[]) / ClearTouches()     Input.touches / touchCount / GetTouch from the next call on
//   ScreenWidth / ScreenHeight   Screen.width/height (default 1280 x 800)
//   PlaceInScene(GameObject prefab)  a copy of the prefab as a scene's object: it keeps the prefab's name (no "(Clone)")
//                                when its Awake/OnEnable run (Instantiate names the copy "NAME(Clone)", as Unity does)
//   AllObjects                   every GameObject in the scene (active or not), in creation order (for screen dumps)
//   LastException                the last exception a message, Invoke or coroutine threw (Unity logs it and goes on; so does this)
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static Action<string> LevelLoader;
		public static bool QuitRequested;
		public static int ScreenWidth = 1280;
		public static int ScreenHeight = 800;
		public static Exception LastException;

		private class InvokeCall
		{
			public MonoBehaviour m_owner;
			public string m_method;
			public float m_time;
			public float m_repeat;
		}

		private class LevelLoad
		{
			public string m_name;
			public bool m_additive;
			public AsyncOperation m_operation;
		}

		private class DelayedDestroy
		{
			public Object m_target;
			public float m_time;
		}

		private static List<GameObject> s_scene = new List<GameObject>();
		private static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		private static List<InvokeCall> s_invokes = new List<InvokeCall>();
		private static List<Coroutine> s_coroutines = new List<Coroutine>();
		private static List<DelayedDestroy> s_destroys = new List<DelayedDestroy>();
		private static List<LevelLoad> s_loads = new List<LevelLoad>();
		private static Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		private static Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		// ================= host API

		public static IEnumerable<GameObject> AllObjects
		{
			get { return s_scene.ToArray(); }
		}

		public static void Reset()
		{
			foreach (GameObject go in s_scene.ToArray())
			{
				if (!go.m_destroyed && go.m_transform.m_parent == null)
				{
					DestroyNow(go);
				}
			}
			s_scene.Clear();
			s_behaviours.Clear();
			s_invokes.Clear();
			s_coroutines.Clear();
			s_destroys.Clear();
			s_loads.Clear();
			Physics.Reset();
			Time.Reset();
			Input.Reset();
			Resources.ClearCache();
			Application.Reset();
			QuitRequested = false;
			LastException = null;
		}

		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.NewFrame();
			RunLevelLoads();

			MonoBehaviour[] list = s_behaviours.ToArray();
			foreach (MonoBehaviour mb in list)
			{
				if (mb.m_live && !mb.m_started && !mb.m_destroyed)
				{
					mb.m_started = true;
					SendMessageTo(mb, "Start", null);
				}
			}
			foreach (MonoBehaviour mb in list)
			{
				if (mb.m_live && mb.m_started && !mb.m_destroyed)
				{
					SendMessageTo(mb, "Update", null);
				}
			}
			RunInvokes();
			RunCoroutines();
			foreach (MonoBehaviour mb in list)
			{
				if (mb.m_live && mb.m_started && !mb.m_destroyed)
				{
					SendMessageTo(mb, "LateUpdate", null);
				}
			}
			foreach (MonoBehaviour mb in list)
			{
				if (mb.m_live && mb.m_started && !mb.m_destroyed)
				{
					SendMessageTo(mb, "OnGUI", null);
				}
			}
			Physics.SendContactMessages();
			RunDestroys();
		}

		public static void Run(float seconds, float fps = 30f)
		{
			int frames = (int)Math.Round(seconds * fps);
			for (int i = 0; i < frames; i++)
			{
				Step(1f / fps);
			}
		}

		public static void SetPaused(bool paused)
		{
			Broadcast("OnApplicationPause", paused);
		}

		// a scene's object: a copy of the prefab under the prefab's own name (no "(Clone)"), so that its Awake sees that name
		public static GameObject PlaceInScene(GameObject prefab)
		{
			return (GameObject)Cloner.Clone(prefab, "");
		}

		public static void SetKey(KeyCode key, bool down)
		{
			Input.SetKey(key, down);
		}

		public static void SetTouches(params Touch[] touches)
		{
			Input.SetTouches(touches);
		}

		public static void ClearTouches()
		{
			Input.SetTouches(new Touch[0]);
		}

		// ================= scene bookkeeping

		internal static List<GameObject> SceneObjects()
		{
			return s_scene;
		}

		internal static void AddToScene(GameObject go)
		{
			go.m_inScene = true;
			s_scene.Add(go);
		}

		// a copy (Instantiate) enters the scene: every object of the hierarchy, then Awake/OnEnable
		internal static void AddHierarchyToScene(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(root, all);
			foreach (GameObject go in all)
			{
				AddToScene(go);
				foreach (Component c in go.m_components)
				{
					if (c is MonoBehaviour)
					{
						s_behaviours.Add((MonoBehaviour)c);
					}
				}
			}
			foreach (GameObject go in all)
			{
				RefreshObject(go);
			}
		}

		private static void CollectHierarchy(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.m_transform.m_children)
			{
				CollectHierarchy(child.gameObject, all);
			}
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && c.m_gameObject.m_inScene)
			{
				s_behaviours.Add(mb);
				Refresh(mb);
			}
			else if (c is Behaviour && c.m_gameObject.m_inScene)
			{
				RefreshObject(c.m_gameObject);
			}
		}

		internal static void RefreshComponent(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb != null)
			{
				Refresh(mb);
			}
		}

		// after an activation change: Awake, OnEnable or OnDisable where due, parents first
		internal static void RefreshHierarchy(GameObject root)
		{
			if (!root.m_inScene)
			{
				return;
			}
			List<GameObject> all = new List<GameObject>();
			CollectHierarchy(root, all);
			foreach (GameObject go in all)
			{
				RefreshObject(go);
			}
		}

		private static void RefreshObject(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				Behaviour b = c as Behaviour;
				if (mb != null)
				{
					Refresh(mb);
				}
				else if (b != null && !b.m_engineAwoken && !b.m_destroyed && go.m_inScene && go.activeInHierarchy)
				{
					b.m_engineAwoken = true;
					b.EngineAwake();
				}
			}
		}

		private static void Refresh(MonoBehaviour mb)
		{
			GameObject go = mb.m_gameObject;
			if (mb.m_destroyed || !go.m_inScene || go.m_destroyed)
			{
				return;
			}
			bool goActive = go.activeInHierarchy;
			if (goActive && !mb.m_awoken)
			{
				mb.m_awoken = true;
				SendMessageTo(mb, "Awake", null);
				if (mb.m_destroyed)
				{
					return;
				}
				goActive = go.activeInHierarchy;
			}
			bool live = goActive && mb.m_enabled && mb.m_awoken;
			if (live && !mb.m_live)
			{
				mb.m_live = true;
				SendMessageTo(mb, "OnEnable", null);
			}
			else if (!live && mb.m_live)
			{
				mb.m_live = false;
				SendMessageTo(mb, "OnDisable", null);
				if (!go.activeInHierarchy)
				{
					StopCoroutines(mb, null, null);
				}
			}
		}

		// ================= destroying

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			DelayedDestroy d = new DelayedDestroy();
			d.m_target = obj;
			d.m_time = Time.time + delay;
			s_destroys.Add(d);
		}

		private static void RunDestroys()
		{
			foreach (DelayedDestroy d in s_destroys.ToArray())
			{
				if (d.m_time <= Time.time)
				{
					s_destroys.Remove(d);
					if (Object.IsAlive(d.m_target))
					{
						DestroyNow(d.m_target);
					}
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> all = new List<GameObject>();
				CollectHierarchy(go, all);
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_components.ToArray())
					{
						DisableForDestroy(c as MonoBehaviour);
					}
				}
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_components.ToArray())
					{
						FinishDestroy(c);
					}
					g.m_destroyed = true;
					s_scene.Remove(g);
				}
				if (go.m_transform.m_parent != null)
				{
					go.m_transform.m_parent.m_children.Remove(go.m_transform);
				}
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
					return;
				}
				DisableForDestroy(comp as MonoBehaviour);
				FinishDestroy(comp);
				comp.m_gameObject.m_components.Remove(comp);
				return;
			}
			obj.m_destroyed = true;
		}

		private static void DisableForDestroy(MonoBehaviour mb)
		{
			if (mb != null && mb.m_live && !mb.m_destroyed)
			{
				mb.m_live = false;
				SendMessageTo(mb, "OnDisable", null);
			}
		}

		private static void FinishDestroy(Component c)
		{
			if (c.m_destroyed)
			{
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (mb.m_awoken && c.m_gameObject.m_inScene)
				{
					SendMessageTo(mb, "OnDestroy", null);
				}
				s_behaviours.Remove(mb);
			}
			c.m_destroyed = true;
		}

		// ================= messages

		// the method a message calls on this type: any access level, found on the type or a base type
		internal static MethodInfo FindMethod(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!s_methods.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				s_methods[type] = byName;
			}
			MethodInfo found;
			if (byName.TryGetValue(name, out found))
			{
				return found;
			}
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
					{
						if (found == null || m.GetParameters().Length < found.GetParameters().Length)
						{
							found = m;
						}
					}
				}
			}
			byName[name] = found;
			return found;
		}

		// calls the message if the behaviour has it; true if it did
		internal static bool SendMessageTo(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null)
			{
				return false;
			}
			object result = Call(mb, m, value);
			if (result is IEnumerator && !mb.m_destroyed)
			{
				StartCoroutine(mb, (IEnumerator)result, name);
			}
			return true;
		}

		internal static object Call(MonoBehaviour mb, MethodInfo m, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				object arg = value;
				if (arg == null && ps[0].ParameterType.IsValueType)
				{
					arg = Activator.CreateInstance(ps[0].ParameterType);
				}
				args = new object[] { arg };
			}
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				ReportException(e.InnerException);
			}
			catch (ArgumentException e)
			{
				Debug.LogError("Failed to call function " + m.Name + " of class " + mb.GetType().Name + ": " + e.Message);
			}
			return null;
		}

		internal static void ReportException(Exception e)
		{
			LastException = e;
			string trace = "";
			foreach (string line in (e.StackTrace ?? "").Split('\n'))
			{
				if (line.Contains("System.Reflection.") || line.Contains("InvokeStub_"))
				{
					continue;
				}
				trace += "\n" + line.TrimEnd();
			}
			Debug.LogError(e.GetType().Name + ": " + e.Message + trace);
		}

		// by name, with at most one argument, on one behaviour (Invoke, StartCoroutine by name)
		internal static object CallMethod(MonoBehaviour mb, string name, object value, bool mustExist)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null)
			{
				if (mustExist)
				{
					Debug.LogError("Trying to call " + name + " on " + mb.GetType().Name + ": no such method");
				}
				return null;
			}
			return Call(mb, m, value);
		}

		// SendMessage on one object: every MonoBehaviour that has the method (disabled ones too)
		internal static bool SendToObject(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_destroyed && SendMessageTo(mb, name, value))
				{
					received = true;
				}
			}
			return received;
		}

		// to every awake behaviour of an active object
		internal static void Broadcast(string name, object value)
		{
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_destroyed && mb.m_awoken && mb.m_gameObject.activeInHierarchy)
				{
					SendMessageTo(mb, name, value);
				}
			}
		}

		internal static Type FindType(string name)
		{
			Type found;
			if (s_types.TryGetValue(name, out found))
			{
				return found;
			}
			string[] preload = new string[] { "Romans", "NGUI" };
			foreach (string asm in preload)
			{
				try
				{
					Assembly.Load(asm);
				}
				catch (Exception)
				{
				}
			}
			found = typeof(EngineHost).Assembly.GetType("UnityEngine." + name);
			if (found == null)
			{
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					found = a.GetType(name);
					if (found != null)
					{
						break;
					}
				}
			}
			if (found != null)
			{
				s_types[name] = found;
			}
			return found;
		}

		// ================= Invoke

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			InvokeCall call = new InvokeCall();
			call.m_owner = owner;
			call.m_method = method;
			call.m_time = Time.time + time;
			call.m_repeat = repeat;
			s_invokes.Add(call);
		}

		private static void RunInvokes()
		{
			foreach (InvokeCall call in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(call))
				{
					continue;
				}
				if (!Object.IsAlive(call.m_owner))
				{
					s_invokes.Remove(call);
					continue;
				}
				if (call.m_time > Time.time)
				{
					continue;
				}
				if (call.m_repeat >= 0f)
				{
					call.m_time += Math.Max(call.m_repeat, 0.0001f);
				}
				else
				{
					s_invokes.Remove(call);
				}
				CallMethod(call.m_owner, call.m_method, null, true);
			}
		}

		// ================= coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.m_gameObject.activeInHierarchy || !owner.m_gameObject.m_inScene)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_owner = owner;
			co.m_routine = routine;
			co.m_methodName = name;
			s_coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, string name, IEnumerator routine)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_owner == owner && (name == null || co.m_methodName == name) && (routine == null || co.m_routine == routine))
				{
					co.m_done = true;
					s_coroutines.Remove(co);
				}
			}
		}

		// runs the routine to its next yield and notes what it waits for
		private static void Advance(Coroutine co)
		{
			co.m_lastFrame = Time.frameCount;
			bool more = false;
			try
			{
				more = co.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				ReportException(e);
			}
			if (!more)
			{
				co.m_done = true;
				s_coroutines.Remove(co);
				return;
			}
			co.m_wait = co.m_routine.Current;
			WaitForSeconds w = co.m_wait as WaitForSeconds;
			if (w != null)
			{
				co.m_resumeTime = Time.time + w.m_seconds;
			}
		}

		private static void RunCoroutines()
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done || co.m_lastFrame >= Time.frameCount)
				{
					continue;
				}
				if (!Object.IsAlive(co.m_owner))
				{
					co.m_done = true;
					s_coroutines.Remove(co);
					continue;
				}
				object wait = co.m_wait;
				if (wait is WaitForSeconds && Time.time < co.m_resumeTime)
				{
					continue;
				}
				if (wait is Coroutine && !((Coroutine)wait).m_done)
				{
					continue;
				}
				if (wait is AsyncOperation && !((AsyncOperation)wait).isDone)
				{
					continue;
				}
				if (wait is WWW && !((WWW)wait).isDone)
				{
					continue;
				}
				Advance(co);
			}
		}

		// ================= levels

		internal static AsyncOperation QueueLevelLoad(string name, bool additive)
		{
			LevelLoad load = new LevelLoad();
			load.m_name = name;
			load.m_additive = additive;
			load.m_operation = new AsyncOperation();
			s_loads.Add(load);
			return load.m_operation;
		}

		private static void RunLevelLoads()
		{
			LevelLoad[] loads = s_loads.ToArray();
			s_loads.Clear();
			foreach (LevelLoad load in loads)
			{
				if (!load.m_additive)
				{
					foreach (GameObject go in s_scene.ToArray())
					{
						if (!go.m_destroyed && go.m_transform.m_parent == null && !go.m_dontDestroyOnLoad)
						{
							DestroyNow(go);
						}
					}
				}
				Application.s_loadedLevelName = load.m_name;
				if (LevelLoader != null)
				{
					LevelLoader(load.m_name);
				}
				else
				{
					Debug.LogWarning("Level '" + load.m_name + "' asked for, but the host set no EngineHost.LevelLoader");
				}
				load.m_operation.m_done = true;
			}
		}
	}
}
