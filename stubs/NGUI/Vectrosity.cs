// Stand-in for Vectrosity (VectorLine, LineType): a line keeps its points, width, material and texture settings and
// owns the GameObject (vectorObject) that Unity would draw it with.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType
	{
		Continuous,
		Discrete
	}

	public class VectorLine
	{
		static Camera s_camera3D;

		string m_name;
		Vector3[] m_points3;
		Material m_material;
		float m_lineWidth;
		LineType m_lineType;
		float m_textureScale = 0f;
		bool m_drawn3D = false;

		public bool continuousTexture = false;
		public GameObject vectorObject;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType)
		{
			m_name = name;
			m_points3 = points;
			m_material = material;
			m_lineWidth = width;
			m_lineType = lineType;
			vectorObject = new GameObject("Vector " + name);
			MeshRenderer mr = vectorObject.AddComponent<MeshRenderer>();
			mr.material = material;
			vectorObject.AddComponent<MeshFilter>();
		}

		public static void SetCamera3D(Camera camera)
		{
			s_camera3D = camera;
		}

		public void SetTextureScale(float textureScale)
		{
			m_textureScale = textureScale;
		}

		// fills the line's points with a Catmull-Rom spline through splinePoints (ends clamped), as Vectrosity does
		public void MakeSpline(Vector3[] splinePoints)
		{
			bool loop = false;
			if (m_points3 == null || m_points3.Length < 2 || splinePoints == null || splinePoints.Length < 2)
			{
				return;
			}
			int n = splinePoints.Length;
			int sections = loop ? n : n - 1;
			int count = m_points3.Length;
			for (int i = 0; i < count; i++)
			{
				float t = (float)i / (count - 1) * sections;
				int s = Mathf.Min(Mathf.FloorToInt(t), sections - 1);
				float u = t - s;
				Vector3 p0 = splinePoints[Index(s - 1, n, loop)];
				Vector3 p1 = splinePoints[Index(s, n, loop)];
				Vector3 p2 = splinePoints[Index(s + 1, n, loop)];
				Vector3 p3 = splinePoints[Index(s + 2, n, loop)];
				float u2 = u * u;
				float u3 = u2 * u;
				m_points3[i] = 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
			}
		}

		static int Index(int i, int n, bool loop)
		{
			if (loop)
			{
				return ((i % n) + n) % n;
			}
			return Mathf.Clamp(i, 0, n - 1);
		}

		// Vectrosity builds the line's mesh in world space for the 3D camera; there is nothing to draw here
		public void Draw3D()
		{
			m_drawn3D = true;
		}
	}
}
