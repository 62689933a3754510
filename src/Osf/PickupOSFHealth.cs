/*
 * Pickup overlay whose only addition sets its health id after base start-up.
 */
using UnityEngine;

public class PickupOSFHealth : BasePickupOSF
{
    public PickupOSFHealth()
    {
    }

    public override void Start()
    {
        base.Start();
        m_osf_id = "OSFPickupHealth";
    }
}
