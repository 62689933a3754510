// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (Unity engine): a component knows its GameObject and
// passes GetComponent/shortcut properties to it; a Behaviour can be enabled or disabled (OnEnable/OnDisable);
// a MonoBehaviour gets the engine's messages (see EngineHost.cs) and runs Invoke calls and coroutines.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_gameObject;

		public GameObject gameObject
		{
			get { return m_gameObject; }
		}

		public Transform transform
		{
			get { return m_gameObject.m_transform; }
		}

		public override string name
		{
			get { return m_gameObject.name; }
			set { m_gameObject.name = value; }
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		// Unity 4: the GameObject's active flag
		public bool active
		{
			get { return m_gameObject.active; }
			set { m_gameObject.active = value; }
		}

		public bool CompareTag(string tag)
		{
			return m_gameObject.CompareTag(tag);
		}

		public T GetComponent<T>()
		{
			return m_gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_gameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_gameObject.GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return m_gameObject.GetComponentsInChildren<T>(includeInactive);
		}

		public Camera camera
		{
			get { return m_gameObject.camera; }
		}

		public AudioSource audio
		{
			get { return m_gameObject.audio; }
		}

		public Collider collider
		{
			get { return m_gameObject.collider; }
		}

		public Renderer renderer
		{
			get { return m_gameObject.renderer; }
		}

		public Rigidbody rigidbody
		{
			get { return m_gameObject.rigidbody; }
		}
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;
		internal bool m_engineAwoken;

		// for the engine's own behaviours (AudioSource.playOnAwake, Animation.playAutomatically): the object is first active
		internal virtual void EngineAwake()
		{
		}

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				EngineHost.RefreshComponent(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// engine bookkeeping: Awake sent, Start sent, OnEnable sent (and OnDisable pending)
		internal bool m_awoken;
		internal bool m_started;
		internal bool m_live;

		public void Invoke(string methodName, float time)
		{
			EngineHost.AddInvoke(this, methodName, time, -1f);
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(this, routine, null);
		}

		// by name: the method returning IEnumerator, with at most one argument
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = EngineHost.CallMethod(this, methodName, value, true) as IEnumerator;
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return EngineHost.StartCoroutine(this, routine, methodName);
		}
	}
}
