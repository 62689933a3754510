// Part of the UnityEngine stand-in (not a Unity type): Object.Instantiate's copying. A GameObject is copied with its
// children and components; each component's fields are copied (any access level, inherited ones too, except
// [NonSerialized], readonly, delegates and the engine's own bookkeeping). References to objects inside the copied
// hierarchy are re-pointed to their copies, outside ones kept. Arrays, List<T> and [Serializable] classes of the game are
// copied deep; other reference values (dictionaries, plain classes) are left as the new component's constructor made them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original)
		{
			return Clone(original, "(Clone)");
		}

		// suffix "": the copy keeps the original's name (a scene's object, EngineHost.PlaceInScene)
		internal static Object Clone(Object original, string suffix)
		{
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null)
			{
				return original.CloneAsset();
			}
			if (go == null)
			{
				go = comp.gameObject;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> sources = new List<Component>();
			GameObject copy = Build(go, map, sources);
			copy.m_name = go.m_name + suffix;
			// the copy is a root object, where the original is in the world
			copy.m_transform.localPosition = go.m_transform.position;
			copy.m_transform.localRotation = go.m_transform.rotation;
			Dictionary<object, object> deep = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			foreach (Component src in sources)
			{
				CopyComponent(src, (Component)map[src], map, deep);
			}
			EngineHost.AddHierarchyToScene(copy);
			return comp != null ? map[comp] : copy;
		}

		// the objects and components, with no field values yet and not in the scene
		private static GameObject Build(GameObject src, Dictionary<Object, Object> map, List<Component> sources)
		{
			GameObject copy = new GameObject(src.m_name, false);
			copy.tag = src.tag;
			copy.layer = src.layer;
			copy.m_activeSelf = src.m_activeSelf;
			Transform t = copy.m_transform;
			t.localPosition = src.m_transform.localPosition;
			t.localRotation = src.m_transform.localRotation;
			t.localScale = src.m_transform.localScale;
			map[src] = copy;
			map[src.m_transform] = t;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed)
				{
					continue;
				}
				map[c] = copy.CreateComponent(c.GetType());
				sources.Add(c);
			}
			foreach (Transform child in src.m_transform.m_children)
			{
				GameObject childCopy = Build(child.gameObject, map, sources);
				childCopy.m_transform.m_parent = t;
				t.m_children.Add(childCopy.m_transform);
			}
			return copy;
		}

		private static void CopyComponent(Component src, Component dst, Dictionary<Object, Object> map, Dictionary<object, object> deep)
		{
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				CopyDeclaredFields(t, src, dst, map, deep);
			}
			Behaviour b = src as Behaviour;
			if (b != null)
			{
				((Behaviour)dst).m_enabled = b.m_enabled;
			}
		}

		private static void CopyDeclaredFields(Type t, object src, object dst, Dictionary<Object, Object> map, Dictionary<object, object> deep)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (Attribute.IsDefined(f, typeof(NonSerializedAttribute)) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType))
				{
					continue;
				}
				object value;
				if (CopyValue(f.GetValue(src), map, deep, out value))
				{
					f.SetValue(dst, value);
				}
			}
		}

		// false: a value this copy leaves alone
		private static bool CopyValue(object v, Dictionary<Object, Object> map, Dictionary<object, object> deep, out object result)
		{
			result = v;
			if (v == null || v is string || v.GetType().IsValueType)
			{
				return true;
			}
			Object o = v as Object;
			if (o != null)
			{
				Object mapped;
				if (map.TryGetValue(o, out mapped))
				{
					result = mapped;
				}
				return true;
			}
			object done;
			if (deep.TryGetValue(v, out done))
			{
				result = done;
				return true;
			}
			Type type = v.GetType();
			Array array = v as Array;
			if (array != null)
			{
				Array a = Array.CreateInstance(type.GetElementType(), array.Length);
				deep[v] = a;
				for (int i = 0; i < array.Length; i++)
				{
					object item;
					if (CopyValue(array.GetValue(i), map, deep, out item))
					{
						a.SetValue(item, i);
					}
				}
				result = a;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				deep[v] = list;
				foreach (object element in (IList)v)
				{
					object item;
					list.Add(CopyValue(element, map, deep, out item) ? item : null);
				}
				result = list;
				return true;
			}
			if (Attribute.IsDefined(type, typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object copy = Activator.CreateInstance(type, true);
				deep[v] = copy;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					CopyDeclaredFields(t, v, copy, map, deep);
				}
				result = copy;
				return true;
			}
			return false;
		}
	}
}
