using UnityEngine;
using System.Collections.Generic;

// The game's drop-down picker (after NGUI's UIPopupList), used by the age gate.
// A tap on it opens its list of items below it, in columns at most popupHeight tall; a tap on an item selects it.
// A new selection is shown on textLabel and sent as functionName (with the selected item) to eventReceiver.
// It starts with nothing selected, so a picker left alone can be told apart.
[RequireComponent(typeof(BoxCollider))]
public class UIPopupListEx : MonoBehaviour
{
	private const string LIST_NAME = "Drop-down List";

	public List<string> items = new List<string>();
	public UILabel textLabel;
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";
	public float popupHeight = 200.0f;
	public Vector2 itemSize = new Vector2(80.0f, 40.0f);

	// The open list, if any (one at a time)
	private static UIPopupListEx m_openList;

	private string m_selectedItem;
	private GameObject m_list;

	public string selection
	{
		get { return m_selectedItem; }
		set
		{
			if (m_selectedItem != value)
			{
				m_selectedItem = value;

				if (textLabel != null)
				{
					textLabel.text = value;
				}
				if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				{
					eventReceiver.SendMessage(functionName, m_selectedItem, SendMessageOptions.DontRequireReceiver);
				}
			}
		}
	}

	public bool isOpen
	{
		get { return m_list != null; }
	}

	public void OnDisable()
	{
		Close();
	}

	public void OnClick()
	{
		if (isOpen)
		{
			Close();
		}
		else
		{
			Open();
		}
	}

	private void Open()
	{
		if (m_openList != null && m_openList != this)
		{
			m_openList.Close();
		}
		m_openList = this;

		m_list = new GameObject(LIST_NAME);
		m_list.layer = gameObject.layer;
		m_list.transform.parent = transform;
		m_list.transform.localPosition = new Vector3(0.0f, -itemSize.y, -1.0f);
		m_list.transform.localRotation = Quaternion.identity;
		m_list.transform.localScale = Vector3.one;

		int perColumn = Mathf.Max(1, Mathf.FloorToInt(popupHeight / itemSize.y));
		for (int i = 0; i < items.Count; i++)
		{
			GameObject item = new GameObject(items[i]);
			item.layer = gameObject.layer;
			item.transform.parent = m_list.transform;
			item.transform.localPosition = new Vector3((i / perColumn) * itemSize.x, -(i % perColumn) * itemSize.y, 0.0f);
			item.transform.localRotation = Quaternion.identity;
			item.transform.localScale = Vector3.one;

			UILabel label = item.AddComponent<UILabel>();
			label.text = items[i];
			if (textLabel != null)
			{
				label.font = textLabel.font;
			}

			BoxCollider box = item.AddComponent<BoxCollider>();
			box.size = new Vector3(itemSize.x, itemSize.y, 1.0f);

			UIButtonMessage message = item.AddComponent<UIButtonMessage>();
			message.target = gameObject;
			message.functionName = "OnItemClick";
			message.trigger = UIButtonMessage.Trigger.OnClick;
		}
	}

	public void Close()
	{
		if (m_list != null)
		{
			Destroy(m_list);
			m_list = null;
		}
		if (m_openList == this)
		{
			m_openList = null;
		}
	}

	private void OnItemClick(GameObject item)
	{
		UILabel label = item.GetComponent<UILabel>();
		if (label != null)
		{
			selection = label.text;
		}
		Close();
	}
}
