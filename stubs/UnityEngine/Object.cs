// Stand-in for UnityEngine.Object (Unity engine): the base of every engine object; keeps the name and whether
// the object was destroyed (a destroyed object compares equal to null and converts to false, as in Unity),
// and offers Destroy, Instantiate (a copy of a GameObject hierarchy, see Cloner.cs), FindObjectOfType and DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int s_nextId = 1;

		internal string m_name = "";
		internal bool m_destroyed;
		internal int m_id = s_nextId++;

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public int GetInstanceID()
		{
			return m_id;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			return this == (other as Object);
		}

		public override int GetHashCode()
		{
			return m_id;
		}

		// an asset's copy (Instantiate of a texture, material...): same values, new identity
		internal Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_id = s_nextId++;
			copy.m_name = m_name + "(Clone)";
			return copy;
		}

		internal static bool IsAlive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_destroyed;
		}

		public static implicit operator bool(Object exists)
		{
			return IsAlive(exists);
		}

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
			{
				return true;
			}
			if (ReferenceEquals(b, null))
			{
				return a.m_destroyed;
			}
			if (ReferenceEquals(a, null))
			{
				return b.m_destroyed;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		// Destroy: the object goes at the end of the frame (or after t seconds of game time)
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsAlive(obj))
			{
				return;
			}
			EngineHost.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsAlive(obj))
			{
				return;
			}
			EngineHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
			{
				go = ((Component)target).gameObject;
			}
			if (go != null)
			{
				go.transform.root.gameObject.m_dontDestroyOnLoad = true;
			}
		}

		// Clone: GameObject (with its hierarchy), Component (returns the copy's component), or an asset
		public static Object Instantiate(Object original)
		{
			if (!IsAlive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			return Cloner.Clone(original);
		}

		// scene objects only: the first active GameObject's component of that type
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (type == typeof(GameObject) || type == typeof(Object))
				{
					if (go.activeInHierarchy)
					{
						return go;
					}
					continue;
				}
				if (!go.activeInHierarchy)
				{
					continue;
				}
				Component c = go.GetComponent(type);
				if (c != null)
				{
					return c;
				}
			}
			return null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				if (type == typeof(GameObject) || type == typeof(Object))
				{
					found.Add(go);
					continue;
				}
				foreach (Component c in go.m_components)
				{
					if (type.IsInstanceOfType(c) && !c.m_destroyed)
					{
						found.Add(c);
					}
				}
			}
			return found.ToArray();
		}
	}
}
