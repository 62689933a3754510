// Stand-in for NGUI 2.x UIForwardEvents: passes the touch events its object gets (as UICamera sends them) on to
// another object, as NGUI's does. The map's battle buttons use it to reach their battle (MapObjectBattle.OnClick).
using UnityEngine;

public class UIForwardEvents : MonoBehaviour
{
	public GameObject target;
	public bool onHover = false;
	public bool onPress = false;
	public bool onClick = false;
	public bool onDoubleClick = false;

	void OnHover(bool isOver)
	{
		if (onHover && target != null)
		{
			target.SendMessage("OnHover", isOver, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnPress(bool pressed)
	{
		if (onPress && target != null)
		{
			target.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnClick()
	{
		if (onClick && target != null)
		{
			target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnDoubleClick()
	{
		if (onDoubleClick && target != null)
		{
			target.SendMessage("OnDoubleClick", SendMessageOptions.DontRequireReceiver);
		}
	}
}
