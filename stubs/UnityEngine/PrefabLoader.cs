// Part of the UnityEngine stand-in (not a Unity type): builds a prefab template from its XML file (the form is in the
// shared contract). Objects and components are made first, in document order (components a [RequireComponent] asks for
// and the file lacks are added after them); then fields and attributes are set, so that ref= paths can point anywhere in
// the prefab. Component types are found by name in the loaded assemblies; an unknown type or field is warned about and skipped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml.Linq;

namespace UnityEngine
{
	internal static class PrefabLoader
	{
		private const BindingFlags AllInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private class Pending
		{
			public Component m_component;
			public XElement m_element;
		}

		internal static GameObject Load(string file)
		{
			XElement rootElement;
			try
			{
				rootElement = XDocument.Load(file).Root;
			}
			catch (Exception e)
			{
				Debug.LogError("Prefab " + file + " could not be read: " + e.Message);
				return null;
			}
			List<Pending> pending = new List<Pending>();
			GameObject root = BuildObject(rootElement, null, pending, file);
			foreach (Pending p in pending)
			{
				SetComponent(p.m_component, p.m_element, root, file);
			}
			return root;
		}

		private static GameObject BuildObject(XElement e, Transform parent, List<Pending> pending, string file)
		{
			GameObject go = new GameObject(Attr(e, "name", "GameObject"), false);
			go.m_activeSelf = Attr(e, "active", "true").ToLowerInvariant() != "false";
			go.tag = Attr(e, "tag", "Untagged");
			go.layer = int.Parse(Attr(e, "layer", "0"), CultureInfo.InvariantCulture);
			Transform t = go.m_transform;
			if (parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			t.localPosition = (Vector3)Parse(Attr(e, "position", "0,0,0"), typeof(Vector3));
			t.localRotation = Quaternion.Euler((Vector3)Parse(Attr(e, "rotation", "0,0,0"), typeof(Vector3)));
			t.localScale = (Vector3)Parse(Attr(e, "scale", "1,1,1"), typeof(Vector3));
			foreach (XElement ce in e.Elements("Component"))
			{
				string typeName = Attr(ce, "type", "");
				Type type = EngineHost.FindType(typeName);
				if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
				{
					Debug.LogWarning("Prefab " + file + ": unknown component type '" + typeName + "' on " + go.name);
					continue;
				}
				// A "Transform" entry in the file sets up the transform the object already has,
				// since a GameObject has exactly one.
				Component c = type == typeof(Transform) ? t : go.CreateComponent(type);
				Pending p = new Pending();
				p.m_component = c;
				p.m_element = ce;
				pending.Add(p);
			}
			// Unity adds a [RequireComponent] type at the moment the requiring component is added;
			// this stub adds it only here, after all of the file's components exist, so a required
			// type the file also lists is taken from the file and is not added twice. The loop
			// walks a snapshot taken before any additions, so a component created here is not
			// itself scanned and its own requirements are not added, unlike Unity, which follows
			// them.
			foreach (Component c in go.m_components.ToArray())
			{
				foreach (object attr in c.GetType().GetCustomAttributes(typeof(RequireComponent), true))
				{
					RequireComponent req = (RequireComponent)attr;
					Type[] needs = new Type[] { req.m_Type0, req.m_Type1, req.m_Type2 };
					foreach (Type need in needs)
					{
						if (need != null && go.GetComponent(need) == null)
						{
							go.CreateComponent(need);
						}
					}
				}
			}
			foreach (XElement child in e.Elements("GameObject"))
			{
				BuildObject(child, t, pending, file);
			}
			return go;
		}

		private static string Attr(XElement e, string name, string fallback)
		{
			XAttribute a = e.Attribute(name);
			return a != null ? a.Value : fallback;
		}

		private static void SetComponent(Component c, XElement e, GameObject root, string file)
		{
			foreach (XAttribute a in e.Attributes())
			{
				if (a.Name.LocalName != "type")
				{
					SetMember(c, a.Name.LocalName, e, a.Value, null, root, file);
				}
			}
			foreach (XElement f in e.Elements("Field"))
			{
				SetMember(c, Attr(f, "name", ""), f, null, f, root, file);
			}
		}

		// an attribute (value given) or a <Field> element; fields of any access level first, then settable properties
		private static void SetMember(Component c, string name, XElement context, string attrValue, XElement field, GameObject root, string file)
		{
			FieldInfo fi = null;
			for (Type t = c.GetType(); t != null && fi == null; t = t.BaseType)
			{
				fi = t.GetField(name, AllInstance);
			}
			PropertyInfo pi = null;
			if (fi == null)
			{
				pi = c.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
				if (pi != null && !pi.CanWrite)
				{
					pi = null;
				}
			}
			if (fi == null && pi == null)
			{
				Debug.LogWarning("Prefab " + file + ": " + c.GetType().Name + " has no field '" + name + "'");
				return;
			}
			Type type = fi != null ? fi.FieldType : pi.PropertyType;
			try
			{
				object value = field != null ? ValueOf(field, type, root, file) : Parse(attrValue, type);
				if (fi != null)
				{
					fi.SetValue(c, value);
				}
				else
				{
					pi.SetValue(c, value, null);
				}
			}
			catch (Exception ex)
			{
				Debug.LogWarning("Prefab " + file + ": " + c.GetType().Name + "." + name + " not set: " + ex.Message);
			}
		}

		// the value of a <Field> or <Item>: value=, ref=, asset= or a list of <Item>
		private static object ValueOf(XElement e, Type type, GameObject root, string file)
		{
			XAttribute value = e.Attribute("value");
			XAttribute reference = e.Attribute("ref");
			XAttribute asset = e.Attribute("asset");
			if (value != null)
			{
				return Parse(value.Value, type);
			}
			if (reference != null)
			{
				return Reference(reference.Value, type, root, file);
			}
			if (asset != null)
			{
				return Resources.Load(asset.Value, type == typeof(Object) || !typeof(Object).IsAssignableFrom(type) ? typeof(Object) : type);
			}
			Type element = null;
			if (type.IsArray)
			{
				element = type.GetElementType();
			}
			else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				element = type.GetGenericArguments()[0];
			}
			if (element == null)
			{
				throw new FormatException("no value, ref, asset or items");
			}
			List<object> items = new List<object>();
			foreach (XElement item in e.Elements("Item"))
			{
				items.Add(ValueOf(item, element, root, file));
			}
			if (type.IsArray)
			{
				Array a = Array.CreateInstance(element, items.Count);
				for (int i = 0; i < items.Count; i++)
				{
					a.SetValue(items[i], i);
				}
				return a;
			}
			IList list = (IList)Activator.CreateInstance(type);
			foreach (object item in items)
			{
				list.Add(item);
			}
			return list;
		}

		// a path from the prefab root ("" or "." the root itself): the GameObject, or its component of the wanted type
		private static object Reference(string path, Type type, GameObject root, string file)
		{
			Transform t = path == "" || path == "." ? root.m_transform : root.m_transform.Find(path);
			if (t == null && path.StartsWith(root.name + "/"))
			{
				t = root.m_transform.Find(path.Substring(root.name.Length + 1));
			}
			else if (t == null && path == root.name)
			{
				t = root.m_transform;
			}
			if (t == null)
			{
				throw new FormatException("no object at '" + path + "'");
			}
			if (type == typeof(GameObject) || type == typeof(Object))
			{
				return t.gameObject;
			}
			Component c = t.gameObject.GetComponent(type);
			if (c == null)
			{
				throw new FormatException("no " + type.Name + " on '" + path + "'");
			}
			return c;
		}

		internal static object Parse(string s, Type type)
		{
			CultureInfo inv = CultureInfo.InvariantCulture;
			if (type == typeof(string) || type == typeof(object))
			{
				return s;
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, s.Trim(), true);
			}
			if (type == typeof(bool))
			{
				return s.Trim() == "1" || bool.Parse(s.Trim());
			}
			if (type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Color) || type == typeof(Rect) || type == typeof(Quaternion))
			{
				string[] parts = s.Split(',');
				float[] f = new float[4];
				for (int i = 0; i < parts.Length && i < 4; i++)
				{
					f[i] = float.Parse(parts[i].Trim(), inv);
				}
				if (type == typeof(Vector2))
				{
					return new Vector2(f[0], f[1]);
				}
				if (type == typeof(Vector3))
				{
					return new Vector3(f[0], f[1], f[2]);
				}
				if (type == typeof(Color))
				{
					return new Color(f[0], f[1], f[2], parts.Length > 3 ? f[3] : 1f);
				}
				if (type == typeof(Rect))
				{
					return new Rect(f[0], f[1], f[2], f[3]);
				}
				// a rotation: three euler angles, or x,y,z,w
				return parts.Length == 3 ? Quaternion.Euler(f[0], f[1], f[2]) : new Quaternion(f[0], f[1], f[2], f[3]);
			}
			if (type == typeof(LayerMask))
			{
				LayerMask mask = int.Parse(s.Trim(), inv);
				return mask;
			}
			return Convert.ChangeType(s.Trim(), type, inv);
		}
	}
}
