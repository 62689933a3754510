// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, Rigidbody, Collision, RaycastHit and Physics (Unity engine):
// no simulation. Colliders have world bounds; Physics.Raycast hits the enabled colliders of active objects (nearest first,
// layer mask honoured, colliders holding the ray's origin ignored, as in Unity). Each frame EngineHost asks for contact
// messages: where a trigger's bounds meet another collider's, both get OnTriggerEnter once, OnTriggerStay each frame after,
// OnTriggerExit when they part; two solid colliders, one with a Rigidbody, get OnCollisionEnter/Stay/Exit the same way.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		internal bool m_enabled = true;
		internal bool m_isTrigger;

		public bool enabled
		{
			get { return m_enabled; }
			set { m_enabled = value; }
		}

		public bool isTrigger
		{
			get { return m_isTrigger; }
			set { m_isTrigger = value; }
		}

		public Rigidbody attachedRigidbody
		{
			// Only a Rigidbody on this same GameObject is found here, while Unity also returns one
			// on a parent that the collider is attached to.
			get { return GetComponent<Rigidbody>(); }
		}

		public Bounds bounds
		{
			get { return Physics.WorldBounds(transform, LocalBounds()); }
		}

		internal virtual Bounds LocalBounds()
		{
			return new Bounds(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
		}

	}

	public class BoxCollider : Collider
	{
		private Vector3 m_center = new Vector3(0f, 0f, 0f);
		private Vector3 m_size = new Vector3(1f, 1f, 1f);

		public Vector3 center
		{
			get { return m_center; }
			set { m_center = value; }
		}

		public Vector3 size
		{
			get { return m_size; }
			set { m_size = value; }
		}

		internal override Bounds LocalBounds()
		{
			return new Bounds(m_center, m_size);
		}
	}

	/// <summary>
	/// The gravity and kinematic flags are only stored and nothing moves, whereas Unity simulates a
	/// non-kinematic body and pulls it down when useGravity is set.
	/// </summary>
	public class Rigidbody : Component
	{
		private bool m_useGravity = true;
		private bool m_isKinematic;

		public bool useGravity
		{
			get { return m_useGravity; }
			set { m_useGravity = value; }
		}

		public bool isKinematic
		{
			get { return m_isKinematic; }
			set { m_isKinematic = value; }
		}
	}

	/// <summary>
	/// Only the other collider is kept; Unity's Collision also carries contact points, relative
	/// velocity, the rigidbody and the gameObject.
	/// </summary>
	public class Collision
	{
		private Collider m_collider;

		internal Collision(Collider other)
		{
			m_collider = other;
		}

		public Collider collider
		{
			get { return m_collider; }
		}
	}

	public struct RaycastHit
	{
		private Vector3 m_point;
		private float m_distance;
		private Collider m_collider;

		internal RaycastHit(Vector3 point, float distance, Collider collider)
		{
			m_point = point;
			m_distance = distance;
			m_collider = collider;
		}

		public Vector3 point
		{
			get { return m_point; }
		}

		public float distance
		{
			get { return m_distance; }
		}

		public Collider collider
		{
			get { return m_collider; }
		}
	}

	public static class Physics
	{

		private class Contact
		{
			public Collider m_a;
			public Collider m_b;
			public bool m_trigger;
		}

		private static Dictionary<long, Contact> s_contacts = new Dictionary<long, Contact>();

		// ---- ray casts

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		// every hit within the distance, nearest first
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			Vector3 origin = ray.origin;
			Vector3 direction = ray.direction.normalized;
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				// Every collider is tested as its world axis-aligned bounds box, so a rotated box
				// is hit where Unity's exact shape test would miss it.
				float t = IntersectBox(c.bounds, origin, direction);
				if (t >= 0f && t <= distance)
				{
					hits.Add(new RaycastHit(origin + direction * t, t, c));
				}
			}
			hits.Sort(delegate(RaycastHit a, RaycastHit b) { return a.distance.CompareTo(b.distance); });
			return hits.ToArray();
		}

		private static List<Collider> LiveColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in EngineHost.SceneObjects())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.m_components)
				{
					Collider col = c as Collider;
					if (col != null && col.m_enabled && !col.m_destroyed)
					{
						list.Add(col);
					}
				}
			}
			return list;
		}

		// ---- contacts

		internal static void SendContactMessages()
		{
			List<Collider> all = LiveColliders();
			Bounds[] bounds = new Bounds[all.Count];
			for (int i = 0; i < all.Count; i++)
			{
				bounds[i] = all[i].bounds;
			}
			Dictionary<long, Contact> now = new Dictionary<long, Contact>();
			List<Contact> entered = new List<Contact>();
			List<Contact> stayed = new List<Contact>();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i];
					Collider b = all[j];
					bool trigger = a.m_isTrigger || b.m_isTrigger;
					if (a.gameObject == b.gameObject || !Overlap(bounds[i], bounds[j]))
					{
						continue;
					}
					// Trigger pairs get messages here even when neither side has a Rigidbody,
					// whereas Unity sends trigger events only when at least one of the two has a
					// Rigidbody.
					if (!trigger && a.attachedRigidbody == null && b.attachedRigidbody == null)
					{
						continue;
					}
					long key = PairKey(a, b);
					Contact contact;
					if (s_contacts.TryGetValue(key, out contact))
					{
						stayed.Add(contact);
					}
					else
					{
						contact = new Contact();
						contact.m_a = a;
						contact.m_b = b;
						contact.m_trigger = trigger;
						entered.Add(contact);
					}
					now[key] = contact;
				}
			}
			List<Contact> exited = new List<Contact>();
			foreach (KeyValuePair<long, Contact> pair in s_contacts)
			{
				// a pair whose collider was destroyed or disabled ends silently, as in Unity 4
				if (!now.ContainsKey(pair.Key) && all.Contains(pair.Value.m_a) && all.Contains(pair.Value.m_b))
				{
					exited.Add(pair.Value);
				}
			}
			s_contacts = now;
			Send(entered, "Enter");
			Send(stayed, "Stay");
			Send(exited, "Exit");
		}

		private static void Send(List<Contact> contacts, string phase)
		{
			foreach (Contact c in contacts)
			{
				if (c.m_trigger)
				{
					SendTo(c.m_a, "OnTrigger" + phase, c.m_b);
					SendTo(c.m_b, "OnTrigger" + phase, c.m_a);
				}
				else
				{
					SendTo(c.m_a, "OnCollision" + phase, new Collision(c.m_b));
					SendTo(c.m_b, "OnCollision" + phase, new Collision(c.m_a));
				}
			}
		}

		private static void SendTo(Collider target, string message, object other)
		{
			if (Object.IsAlive(target) && target.gameObject.activeInHierarchy)
			{
				EngineHost.SendToObject(target.gameObject, message, other);
			}
		}

		private static long PairKey(Collider a, Collider b)
		{
			return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID();
		}

		internal static void Reset()
		{
			s_contacts.Clear();
		}

		// ---- geometry

		private static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min;
			Vector3 amax = a.max;
			Vector3 bmin = b.min;
			Vector3 bmax = b.max;
			return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
		}

		// the axis-aligned box holding the local box's eight corners in world space
		internal static Bounds WorldBounds(Transform t, Bounds local)
		{
			Vector3 c = local.center;
			Vector3 e = local.extents;
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3(c.x + ((i & 1) != 0 ? e.x : -e.x), c.y + ((i & 2) != 0 ? e.y : -e.y), c.z + ((i & 4) != 0 ? e.z : -e.z));
				Vector3 w = t.TransformPoint(corner);
				min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
				max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}

		// slab test; -1 when the ray misses or starts inside the box
		internal static float IntersectBox(Bounds b, Vector3 origin, Vector3 direction)
		{
			float[] o = new float[] { origin.x, origin.y, origin.z };
			float[] d = new float[] { direction.x, direction.y, direction.z };
			Vector3 bmin = b.min;
			Vector3 bmax = b.max;
			float[] lo = new float[] { bmin.x, bmin.y, bmin.z };
			float[] hi = new float[] { bmax.x, bmax.y, bmax.z };
			bool inside = true;
			float tmin = 0f;
			float tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (o[i] < lo[i] || o[i] > hi[i])
				{
					inside = false;
				}
				if (d[i] == 0f)
				{
					if (o[i] < lo[i] || o[i] > hi[i])
					{
						return -1f;
					}
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i];
				float t2 = (hi[i] - o[i]) / d[i];
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
				}
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax)
				{
					return -1f;
				}
			}
			return inside ? -1f : tmin;
		}
	}
}
