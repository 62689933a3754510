/*
 * Pickup overlay whose only addition sets its gold id after base start-up.
 */
using UnityEngine;

public class PickupOSFGold : BasePickupOSF
{
    public PickupOSFGold()
    {
    }

    public override void Start()
    {
        base.Start();
        m_osf_id = "OSFPickupGold";
    }
}
