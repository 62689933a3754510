/*
 * Instant pickup that refills ground-weapon ammo by the weapon's cost times the pickup_mana
 * modifier for the player's level, then completes at once.
 */
using UnityEngine;

public class PickupMana : BasePickup
{    
	// Pickup info	
    
    private const string SOUND_ID_MANA_PICKUP = "PICKUP_MANA";

    //
    // Public
    //

    public PickupMana(PlayerManager player) : base(player)
	{
	    SOUND_ID_PICKUP = SOUND_ID_MANA_PICKUP;
	}
	
    public override void OnStateEnter()
    {        
        // Inherited
        
        base.OnStateEnter();

        // Show pickup OSF text
        EventManager.RaiseOnGUIShowOSF("OSFPickupMana");

        // The product is truncated to int: cost 10 with modifier 2.5 gives 25. The same amount is
        // raised as the mana value and added to the weapon.
        int new_ammo = (int)(me.m_weapon_ground.m_cost * PropertiesManager.m_permanent.GetProperty("pickup_mana").GetModifier(PlayerData.m_pickupManaLevel));
        EventManager.RaiseOnPlayerManaValue(new_ammo);
        me.m_weapon_ground.ChangeAmmoAmount(new_ammo);

        OnStateExit();
    }
}
