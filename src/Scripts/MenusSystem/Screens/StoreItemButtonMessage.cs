/*
 * Raises an event carrying this store item's GameObject when ItemBackgroundOnClick runs, so a
 * listener can tell which item was pressed.
 */
using UnityEngine;

public class StoreItemButtonMessage : MonoBehaviour 
{
    private void ItemBackgroundOnClick()
    {
        EventManager.RaiseOnSendGameObject(gameObject);
    }
}
