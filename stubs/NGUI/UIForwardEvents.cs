// Stand-in for NGUI 2.x UIForwardEvents: passes the clicks its object gets (as UICamera sends them) on to
// another object, as NGUI's does. The map's battle buttons use it to reach their battle (MapObjectBattle.OnClick).
using UnityEngine;

public class UIForwardEvents : MonoBehaviour
{
	public GameObject target;
	public bool onClick = false;

	void OnClick()
	{
		if (onClick && target != null)
		{
			target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
}
