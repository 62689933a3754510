/*
 * Timed pickup that makes the player invincible for the pickup_shield modifier's duration at the
 * player's level. OnStateUpdate signals the on-screen text once when m_blinkTime seconds remain,
 * then exits when the time is up. Exit hides the text and clears invincibility unless the console
 * god state is on. FromXML reads the blink time from the element's text.
 */
using UnityEngine;
using System.Xml.Linq;

public class PickupShield : BasePickup
{	
    // Pickup info	              

    private const string SOUND_ID_SHIELD_PICKUP = "PICKUP_SHIELD";

    private bool    did_signal = false;
    private float   m_blinkTime = 1;

    //
    // Public
    //

	public PickupShield(PlayerManager player) : base(player)
	{
        SOUND_ID_PICKUP = SOUND_ID_SHIELD_PICKUP;
	}
	
    public override void OnStateEnter()
    {     
		// Inherited
		
		base.OnStateEnter();
		
        me.m_is_invincible = true;
        m_state_start_time = Time.time;

        // Show pickup OSF text
        EventManager.RaiseOnGUIShowOSF("OSFPickupShield");

        did_signal = false;
    }

    public override void OnStateUpdate()
    {
		// Inherited
		
        base.OnStateUpdate();

        // With a 10 s duration and a 1 s blink, the signal fires after 9 s and the shield ends
        // after 10 s. did_signal keeps the signal to one per pickup.
        if (did_signal == false && Time.time - m_state_start_time > PropertiesManager.m_permanent.GetProperty("pickup_shield").GetModifier(PlayerData.m_pickupShieldLevel)-m_blinkTime)
        {
            did_signal = true;
            EventManager.RaiseOnGUISignalOSF("OSFPickupShield");
        }

        // The modifier is looked up every frame, so a change to the shield level during the effect
        // moves its end time.
        if (Time.time - m_state_start_time > PropertiesManager.m_permanent.GetProperty("pickup_shield").GetModifier(PlayerData.m_pickupShieldLevel))
        {
            OnStateExit();
        }
    }

    public override void OnStateExit()
    {
		// Inherited
		
        base.OnStateExit();
		
        // With console god state on, the player stays invincible after the shield ends.
        if (Console.instance.m_god_state == false)
        {
            me.m_is_invincible = false;
        }

        EventManager.RaiseOnGUIHideOSF("OSFPickupShield");
    }

    public override bool FromXML(XElement xml)
    {
        if (xml != null)
        {
            // Non-numeric text makes Convert.ToSingle throw. A null element returns false and
            // keeps the default blink time of 1.
            m_blinkTime = System.Convert.ToSingle(xml.Value);
            return true;
        }

        return false;
    }
}
