/*
 * Instant pickup that heals the player's wall by the pickup_health modifier for the player's
 * level, capped at the wall's maximum, then completes at once.
 */
using UnityEngine;

public class PickupHealth : BasePickup
{
    private const string SOUND_ID_HEALTH_PICKUP = "PICKUP_HEALTH";
    
	//
    // Public
    //

	public PickupHealth(PlayerManager player) : base(player)
	{
        SOUND_ID_PICKUP = SOUND_ID_HEALTH_PICKUP;
	}
	
    public override void OnStateEnter()
    {        
        // Inherited
        
        base.OnStateEnter();

        // Show pickup OSF text
        EventManager.RaiseOnGUIShowOSF("OSFPickupHealth");

        // No healing when the wall is already full. The modifier is truncated to int. For example,
        // 90 of 100 with modifier 25 reaches 115 and is clamped to 100.
        if (me.m_player_wall.m_currentHealth < me.m_player_wall.m_maxHealth)
        {
			me.m_player_wall.m_currentHealth += (int)PropertiesManager.m_permanent.GetProperty("pickup_health").GetModifier(PlayerData.m_pickupHealthLevel);

            if (me.m_player_wall.m_currentHealth > me.m_player_wall.m_maxHealth)
            {
                me.m_player_wall.m_currentHealth = me.m_player_wall.m_maxHealth;
            }
        }

        OnStateExit();
    }
}
