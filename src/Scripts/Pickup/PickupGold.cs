/*
 * Instant pickup that plays the gold sound, shows its on-screen text, adds GOLD_GAIN gold and
 * completes in the same call.
 */
using UnityEngine;

public class PickupGold : BasePickup
{
    public const int GOLD_GAIN = 500;

    private const string SOUND_ID_GOLD_PICKUP = "PICKUP_GOLD";

    //
    // Public
    //

	public PickupGold(PlayerManager player) : base(player)
	{
		// The base constructor runs first, so the sound id is set here before any OnStateEnter can
		// use it.
		SOUND_ID_PICKUP = SOUND_ID_GOLD_PICKUP;
	}
	
    public override void OnStateEnter()
    {        
        // Inherited
        
        base.OnStateEnter();

        // Show pickup OSF text
        EventManager.RaiseOnGUIShowOSF("OSFPickupGold");

        EventManager.RaiseOnAddGold(GOLD_GAIN);

        OnStateExit();
    }
}
