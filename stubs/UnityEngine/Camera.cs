// Stand-in for UnityEngine.Camera (Unity engine): nothing is drawn, but the projection is real: screen, viewport and world
// points convert through the camera's transform (position and rotation), perspective (fieldOfView) or orthographic
// (orthographicSize), over its pixel rect of the screen (Screen.width x Screen.height).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private float m_fieldOfView = 60f;
		private bool m_orthographic;
		private float m_orthographicSize = 5f;
		private float m_nearClipPlane = 0.3f;
		private float m_farClipPlane = 1000f;
		private float m_depth;
		private int m_cullingMask = -1;
		private Rect m_rect = new Rect(0f, 0f, 1f, 1f);
		private float m_aspect = -1f;

		// the first enabled camera tagged MainCamera, else the first enabled camera
		public static Camera main
		{
			get
			{
				Camera[] all = allCameras;
				foreach (Camera c in all)
				{
					if (c.gameObject.CompareTag("MainCamera"))
					{
						return c;
					}
				}
				return all.Length > 0 ? all[0] : null;
			}
		}

		// enabled cameras on active objects, in scene order
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (GameObject go in EngineHost.SceneObjects())
				{
					if (!go.activeInHierarchy)
					{
						continue;
					}
					foreach (Camera c in go.GetComponents<Camera>())
					{
						if (c.enabled)
						{
							list.Add(c);
						}
					}
				}
				return list.ToArray();
			}
		}

		public float fieldOfView
		{
			get { return m_fieldOfView; }
			set { m_fieldOfView = value; }
		}

		public bool orthographic
		{
			get { return m_orthographic; }
			set { m_orthographic = value; }
		}

		public float orthographicSize
		{
			get { return m_orthographicSize; }
			set { m_orthographicSize = value; }
		}

		public float nearClipPlane
		{
			get { return m_nearClipPlane; }
			set { m_nearClipPlane = value; }
		}

		public float farClipPlane
		{
			get { return m_farClipPlane; }
			set { m_farClipPlane = value; }
		}

		public float depth
		{
			get { return m_depth; }
			set { m_depth = value; }
		}

		public int cullingMask
		{
			get { return m_cullingMask; }
			set { m_cullingMask = value; }
		}

		public Rect pixelRect
		{
			get
			{
				return new Rect(m_rect.x * Screen.width, m_rect.y * Screen.height, m_rect.width * Screen.width, m_rect.height * Screen.height);
			}
			set
			{
				m_rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
			}
		}

		// width over height of the pixel rect, unless set
		public float aspect
		{
			get
			{
				if (m_aspect > 0f)
				{
					return m_aspect;
				}
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set { m_aspect = value; }
		}

		// ---- projection

		// half the view's height at distance 1 (perspective) or in world units (orthographic)
		private float HalfHeight(float distance)
		{
			if (m_orthographic)
			{
				return m_orthographicSize;
			}
			return distance * (float)Math.Tan(m_fieldOfView * Math.PI / 360.0);
		}

		// x, y in 0..1 over the camera's rect; z the distance in front of the camera
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Transform.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(m_orthographic ? 1f : local.z);
			if (h == 0f)
			{
				return new Vector3(0.5f, 0.5f, local.z);
			}
			float w = h * aspect;
			return new Vector3(0.5f + 0.5f * local.x / w, 0.5f + 0.5f * local.y / h, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z);
			float w = h * aspect;
			Vector3 local = new Vector3((position.x * 2f - 1f) * w, (position.y * 2f - 1f) * h, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		// from the near plane, through the point, away from the camera
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_nearClipPlane));
			Vector3 direction;
			if (m_orthographic)
			{
				direction = transform.forward;
			}
			else
			{
				direction = (origin - transform.position).normalized;
			}
			return new Ray(origin, direction);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}
	}
}
