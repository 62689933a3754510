// Stand-in for NGUI 2.x UIPanel, UIGrid and UIDraggablePanel: the panel keeps its alpha and widget list,
// the grid lays its children out in cells, the draggable panel goes back to its starting offset.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;

	List<UIWidget> m_widgets = new List<UIWidget>();

	// NGUI rebuilds its draw calls here; the stand-in collects the active widgets it holds
	public void Refresh()
	{
		m_widgets.Clear();
		m_widgets.AddRange(GetComponentsInChildren<UIWidget>());
	}
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;

	bool m_started = false;

	void Start()
	{
		m_started = true;
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	static int SortByName(Transform a, Transform b)
	{
		return string.Compare(a.name, b.name);
	}

	// places the (active) children in rows (Horizontal) or columns (Vertical) of cellWidth x cellHeight, keeping their z
	public void Reposition()
	{
		if (!m_started)
		{
			repositionNow = true;
			return;
		}
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; i++)
		{
			Transform t = myTrans.GetChild(i);
			if (t != null && (!hideInactive || NGUITools.GetActive(t.gameObject)))
			{
				list.Add(t);
			}
		}
		if (sorted)
		{
			list.Sort(SortByName);
		}
		int x = 0;
		int y = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			if (arrangement == Arrangement.Horizontal)
			{
				t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, depth);
			}
			else
			{
				t.localPosition = new Vector3(cellWidth * y, -cellHeight * x, depth);
			}
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				y++;
			}
		}
	}
}

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	// where the content sits when not dragged (its local x, y when the panel woke)
	Vector2 m_restPosition;
	bool m_hasRest = false;

	void Awake()
	{
		Remember();
	}

	void Remember()
	{
		if (!m_hasRest)
		{
			m_hasRest = true;
			Vector3 pos = transform.localPosition;
			m_restPosition = new Vector2(pos.x, pos.y);
		}
	}

	// NGUI scrolls the content back to its start; only x and y move, z (depth) stays
	public void ResetPosition()
	{
		Remember();
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(m_restPosition.x, m_restPosition.y, pos.z);
	}
}
