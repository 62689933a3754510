// Stand-in for NGUI 2.x UICamera: the event camera of the UI. Touches come from the host through Tap (a screen point,
// raycast like NGUI) or Click (a given object); the hit object gets OnPress(true), OnPress(false), OnClick as in NGUI.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	public LayerMask eventReceiverMask = -1;
	public float rangeDistance = -1f;

	static List<UICamera> m_list = new List<UICamera>();
	static GameObject m_lastClicked;
	static float m_lastClickTime = -10f;
	static bool m_notifying = false;

	public Camera cachedCamera
	{
		get { return camera; }
	}

	void Awake()
	{
		if (!m_list.Contains(this))
		{
			m_list.Add(this);
		}
	}

	void OnDestroy()
	{
		m_list.Remove(this);
	}

	// the event cameras, highest depth first, as NGUI orders them
	static List<UICamera> Cameras()
	{
		m_list.RemoveAll(IsGone);
		List<UICamera> list = new List<UICamera>(m_list);
		list.Sort(CompareDepth);
		return list;
	}

	static bool IsGone(UICamera cam)
	{
		return cam == null;
	}

	static int CompareDepth(UICamera a, UICamera b)
	{
		float da = a.cachedCamera != null ? a.cachedCamera.depth : 0f;
		float db = b.cachedCamera != null ? b.cachedCamera.depth : 0f;
		return db.CompareTo(da);
	}

	public static UICamera FindCameraForLayer(int layer)
	{
		int layerMask = 1 << layer;
		foreach (UICamera cam in Cameras())
		{
			Camera uc = cam.cachedCamera;
			if (uc != null && (uc.cullingMask & layerMask) != 0)
			{
				return cam;
			}
		}
		return null;
	}

	// a finger leaves nothing hovered (touch screen), so nothing is highlighted
	public static bool IsHighlighted(GameObject go)
	{
		return false;
	}

	// NGUI's raycast: through each enabled event camera in turn, the nearest active collider on its layers
	public static bool Raycast(Vector3 inPos, out RaycastHit hit)
	{
		foreach (UICamera cam in Cameras())
		{
			Camera c = cam.cachedCamera;
			if (!cam.enabled || c == null || !NGUITools.GetActive(cam.gameObject))
			{
				continue;
			}
			Ray ray = c.ScreenPointToRay(inPos);
			int mask = c.cullingMask & (int)cam.eventReceiverMask;
			float dist = cam.rangeDistance > 0f ? cam.rangeDistance : Mathf.Infinity;
			RaycastHit[] hits = Physics.RaycastAll(ray, dist, mask);
			bool found = false;
			RaycastHit best = new RaycastHit();
			for (int i = 0; i < hits.Length; i++)
			{
				Collider col = hits[i].collider;
				if (col == null || !col.enabled || !NGUITools.GetActive(col.gameObject))
				{
					continue;
				}
				if (!found || hits[i].distance < best.distance)
				{
					best = hits[i];
					found = true;
				}
			}
			if (found)
			{
				hit = best;
				return true;
			}
		}
		hit = new RaycastHit();
		return false;
	}

	// host: a finger taps the screen at this pixel; returns the object that got the click, or null
	public static GameObject Tap(Vector2 screenPos)
	{
		RaycastHit hit;
		if (!Raycast(new Vector3(screenPos.x, screenPos.y, 0f), out hit))
		{
			return null;
		}
		GameObject go = hit.collider.gameObject;
		PressAndRelease(go);
		return go;
	}

	// host: a tap on this object (what the tap would reach on screen); false if it can take no touch
	public static bool Click(GameObject go)
	{
		if (!NGUITools.GetActive(go))
		{
			return false;
		}
		Collider col = go.collider;
		if (col != null && !col.enabled)
		{
			return false;
		}
		PressAndRelease(go);
		return true;
	}

	// a touch that goes down and up on the object without moving
	static void PressAndRelease(GameObject go)
	{
		Notify(go, "OnPress", true);
		Notify(go, "OnPress", false);
		Notify(go, "OnClick", null);
		float now = Time.realtimeSinceStartup;
		if (m_lastClicked == go && now - m_lastClickTime < 0.25f)
		{
			Notify(go, "OnDoubleClick", null);
		}
		m_lastClicked = go;
		m_lastClickTime = now;
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (m_notifying)
		{
			return;
		}
		m_notifying = true;
		try
		{
			if (NGUITools.GetActive(go))
			{
				go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
			}
		}
		finally
		{
			m_notifying = false;
		}
	}
}
