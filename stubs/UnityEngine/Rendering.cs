// Stand-in for UnityEngine.Renderer, MeshRenderer, TrailRenderer, MeshFilter and RenderSettings (Unity engine): nothing is
// drawn; renderers keep their materials and enabled flag, and work out their world bounds from the mesh and transform.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		internal bool m_enabled = true;
		internal Material m_sharedMaterial;
		[NonSerialized]
		private bool m_instanced;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_sharedMaterial; }
			set { m_sharedMaterial = value; m_instanced = false; }
		}

		// reading gives this renderer its own copy of the shared material, as in Unity
		public Material material
		{
			get
			{
				if (!m_instanced)
				{
					Material copy = m_sharedMaterial != null ? new Material(m_sharedMaterial) : new Material(Shader.Find("Diffuse"));
					copy.name = copy.name + " (Instance)";
					m_sharedMaterial = copy;
					m_instanced = true;
				}
				return m_sharedMaterial;
			}
			set
			{
				m_sharedMaterial = value;
				m_instanced = true;
			}
		}

		// world bounds of the local box (the mesh's, or the point at the pivot)
		public Bounds bounds
		{
			get { return Physics.WorldBounds(transform, LocalBounds()); }
		}

		internal virtual Bounds LocalBounds()
		{
			return new Bounds(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Bounds LocalBounds()
		{
			MeshFilter filter = GetComponent<MeshFilter>();
			if (filter != null && filter.sharedMesh != null)
			{
				return filter.sharedMesh.bounds;
			}
			return base.LocalBounds();
		}
	}

	public class TrailRenderer : Renderer
	{
		private float m_time = 5f;

		public float time
		{
			get { return m_time; }
			set { m_time = value; }
		}
	}

	public class MeshFilter : Component
	{
		private Mesh m_mesh;
		[NonSerialized]
		private bool m_instanced;

		public Mesh sharedMesh
		{
			get { return m_mesh; }
			set { m_mesh = value; m_instanced = false; }
		}

		// reading gives this filter its own copy of the mesh, as in Unity
		public Mesh mesh
		{
			get
			{
				if (!m_instanced)
				{
					Mesh copy = new Mesh();
					if (m_mesh != null)
					{
						copy.name = m_mesh.name + " Instance";
						copy.vertices = m_mesh.vertices;
						copy.bounds = m_mesh.bounds;
					}
					m_mesh = copy;
					m_instanced = true;
				}
				return m_mesh;
			}
			set
			{
				m_mesh = value;
				m_instanced = true;
			}
		}
	}

	public static class RenderSettings
	{
		private static bool s_fog;
		private static Color s_fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		private static FogMode s_fogMode = (FogMode)3; // ExponentialSquared, Unity's default
		private static float s_fogStartDistance;
		private static float s_fogEndDistance = 300f;

		public static bool fog
		{
			get { return s_fog; }
			set { s_fog = value; }
		}

		public static Color fogColor
		{
			get { return s_fogColor; }
			set { s_fogColor = value; }
		}

		public static FogMode fogMode
		{
			get { return s_fogMode; }
			set { s_fogMode = value; }
		}

		public static float fogStartDistance
		{
			get { return s_fogStartDistance; }
			set { s_fogStartDistance = value; }
		}

		public static float fogEndDistance
		{
			get { return s_fogEndDistance; }
			set { s_fogEndDistance = value; }
		}
	}
}
