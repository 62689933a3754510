/*
 * Pickup overlay whose only addition sets its mana id after base start-up.
 */
using UnityEngine;

public class PickupOSFMana : BasePickupOSF
{
    public PickupOSFMana()
    {
    }

    public override void Start()
    {
        base.Start();
        m_osf_id = "OSFPickupMana";
    }
}
