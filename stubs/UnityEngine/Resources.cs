// Stand-in for UnityEngine.Resources (Unity engine): reads under Application.dataPath + "/Resources/".
//   "<path>.prefab.xml"                     -> a prefab GameObject (a template outside the scene; see PrefabLoader.cs)
//   "<path>.xml" / ".txt" / ".bytes" / ".csv" -> TextAsset
//   "<path>.obj", asked for as a Mesh          -> a Mesh of its vertices ("v x y z" lines), as Unity imports a model
//   no file, asked for as Texture, Texture2D, AudioClip, Material, AnimationClip, Mesh or Object -> a blank placeholder of
//   that type named after the path's last part (textures 2 x 2, clips of length 0); a GameObject or TextAsset with no file -> null.
// What was loaded is kept: the same path gives the same object until Unload/EngineHost.Reset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly string[] s_textExtensions = new string[] { ".xml", ".txt", ".bytes", ".csv" };
		private static Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.FullName;
			Object found;
			if (s_cache.TryGetValue(key, out found) && Object.IsAlive(found))
			{
				return found;
			}
			found = LoadUncached(path, systemTypeInstance);
			if (found != null)
			{
				s_cache[key] = found;
			}
			return found;
		}

		private static string FullPath(string path)
		{
			return Path.Combine(Application.dataPath, "Resources", path);
		}

		private static Object LoadUncached(string path, Type type)
		{
			string full = FullPath(path);
			bool wantsObject = type == typeof(Object);
			if ((wantsObject || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && File.Exists(full + ".prefab.xml"))
			{
				GameObject prefab = PrefabForFile(path, full + ".prefab.xml");
				if (prefab == null || type == typeof(GameObject) || wantsObject)
				{
					return prefab;
				}
				return prefab.GetComponent(type);
			}
			if (wantsObject || type == typeof(TextAsset))
			{
				foreach (string ext in s_textExtensions)
				{
					if (File.Exists(full + ext))
					{
						return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(full + ext));
					}
				}
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogWarning("Resources.Load: no prefab " + path + ".prefab.xml");
				return null;
			}
			if (type == typeof(TextAsset))
			{
				return null;
			}
			if (type == typeof(Mesh) && File.Exists(full + ".obj"))
			{
				return MeshFromObj(path, full + ".obj");
			}
			return Placeholder(path, type);
		}

		// prefabs are cached by path whatever type they were asked for as
		private static GameObject PrefabForFile(string path, string file)
		{
			string key = path + "|prefab";
			Object found;
			if (s_cache.TryGetValue(key, out found) && Object.IsAlive(found))
			{
				return (GameObject)found;
			}
			GameObject prefab = PrefabLoader.Load(file);
			if (prefab != null)
			{
				s_cache[key] = prefab;
			}
			return prefab;
		}

		private static Mesh MeshFromObj(string path, string file)
		{
			List<Vector3> vertices = new List<Vector3>();
			foreach (string line in File.ReadAllLines(file))
			{
				string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (words.Length >= 4 && words[0] == "v")
				{
					vertices.Add(new Vector3(ParseFloat(words[1]), ParseFloat(words[2]), ParseFloat(words[3])));
				}
			}
			Mesh mesh = new Mesh();
			mesh.name = Path.GetFileName(path);
			mesh.vertices = vertices.ToArray();
			mesh.RecalculateBounds();
			return mesh;
		}

		private static float ParseFloat(string text)
		{
			return float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
		}

		private static Object Placeholder(string path, Type type)
		{
			Object asset;
			if (type == typeof(Texture) || type == typeof(Texture2D))
			{
				// 2 x 2, the size Unity gives an empty texture
				asset = new Texture2D(2, 2);
			}
			else if (type == typeof(AudioClip))
			{
				asset = new AudioClip();
			}
			else if (type == typeof(Material))
			{
				asset = new Material(Shader.Find("Diffuse"));
			}
			else if (type == typeof(AnimationClip))
			{
				asset = new AnimationClip();
			}
			else if (type == typeof(Mesh))
			{
				asset = new Mesh();
			}
			else if (type == typeof(Object))
			{
				Debug.LogWarning("Resources.Load: nothing at " + path + "; a blank placeholder stands in");
				asset = new Object();
			}
			else
			{
				Debug.LogWarning("Resources.Load: no placeholder for " + type.Name + " at " + path);
				return null;
			}
			asset.name = Path.GetFileName(path);
			return asset;
		}

		// forgets the asset: the next Load gives a fresh one
		public static void UnloadAsset(Object assetToUnload)
		{
			List<string> keys = new List<string>();
			foreach (KeyValuePair<string, Object> pair in s_cache)
			{
				if (pair.Value == assetToUnload)
				{
					keys.Add(pair.Key);
				}
			}
			foreach (string key in keys)
			{
				s_cache.Remove(key);
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.m_done = true;
			return op;
		}

		internal static void ClearCache()
		{
			s_cache.Clear();
		}
	}
}
