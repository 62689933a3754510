// Stand-in for the Unity asset types (Unity engine): TextAsset, Texture, Texture2D, Material, Shader, Mesh, AudioClip,
// AnimationClip. The art itself is absent: a texture keeps its size and any bytes it was given, a clip its length
// (0 for a placeholder), a material its colour, texture and shader, a mesh its vertices.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private byte[] m_bytes;

		internal TextAsset(string name, byte[] bytes)
		{
			m_name = name;
			m_bytes = bytes;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(m_bytes); }
		}
	}

	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;

		public virtual int width
		{
			get { return m_width; }
			set { m_width = value; }
		}

		public virtual int height
		{
			get { return m_height; }
			set { m_height = value; }
		}
	}

	public class Texture2D : Texture
	{
		private byte[] m_png = new byte[0];

		public Texture2D(int width, int height)
		{
			m_width = width;
			m_height = height;
		}

		// keeps the bytes it is given; true if there were any
		public bool LoadImage(byte[] data)
		{
			// Unlike Unity, whose LoadImage decodes the image and resizes the texture to it, this
			// stub only keeps a copy of the bytes, and width and height stay as constructed.
			m_png = data != null ? (byte[])data.Clone() : new byte[0];
			return m_png.Length > 0;
		}

		// the bytes it holds
		public byte[] EncodeToPNG()
		{
			// Unity encodes the texture's pixels; this stub gives back the bytes LoadImage stored,
			// or none if it never ran.
			return (byte[])m_png.Clone();
		}
	}

	public class Shader : Object
	{
		private static Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

		// every shader name is known: the same Shader object for the same name
		public static Shader Find(string name)
		{
			Shader s;
			// Unity's Shader.Find gives null for a name it does not know; this stub never does,
			// since it makes and caches a Shader for any name.
			if (!s_shaders.TryGetValue(name, out s))
			{
				s = new Shader();
				s.m_name = name;
				s_shaders[name] = s;
			}
			return s;
		}
	}

	public class Material : Object
	{
		private Shader m_shader;
		private Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
		private Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
		private Vector2 m_mainTextureOffset;
		private Vector2 m_mainTextureScale = new Vector2(1f, 1f);

		public Material(Shader shader)
		{
			m_shader = shader;
			m_name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			m_name = source.m_name;
			m_shader = source.m_shader;
			m_colors = new Dictionary<string, Color>(source.m_colors);
			m_textures = new Dictionary<string, Texture>(source.m_textures);
			m_mainTextureOffset = source.m_mainTextureOffset;
			m_mainTextureScale = source.m_mainTextureScale;
		}

		public Shader shader
		{
			get { return m_shader; }
			set { m_shader = value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureOffset
		{
			get { return m_mainTextureOffset; }
			set { m_mainTextureOffset = value; }
		}

		public void SetColor(string propertyName, Color color)
		{
			m_colors[propertyName] = color;
		}

		public Color GetColor(string propertyName)
		{
			Color c;
			if (m_colors.TryGetValue(propertyName, out c))
			{
				return c;
			}
			return new Color(1f, 1f, 1f, 1f);
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			m_textures[propertyName] = texture;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture t;
			m_textures.TryGetValue(propertyName, out t);
			return t;
		}
	}

	public class Mesh : Object
	{
		private Vector3[] m_vertices = new Vector3[0];
		private Bounds m_bounds;

		public Vector3[] vertices
		{
			get { return (Vector3[])m_vertices.Clone(); }
			set { m_vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
		}

		public Bounds bounds
		{
			get { return m_bounds; }
			set { m_bounds = value; }
		}

		public void RecalculateBounds()
		{
			if (m_vertices.Length == 0)
			{
				m_bounds = new Bounds(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
				return;
			}
			Vector3 min = m_vertices[0];
			Vector3 max = m_vertices[0];
			foreach (Vector3 v in m_vertices)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			m_bounds = new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public class AudioClip : Object
	{
		internal float m_length;

		public float length
		{
			get { return m_length; }
		}
	}

	public class AnimationClip : Object
	{
		internal float m_length;
		private WrapMode m_wrapMode;

		public float length
		{
			get { return m_length; }
		}

		public WrapMode wrapMode
		{
			get { return m_wrapMode; }
			set { m_wrapMode = value; }
		}
	}

	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}
}
