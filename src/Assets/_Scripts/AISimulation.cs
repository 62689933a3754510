using UnityEngine;

/// <summary>
/// Debug switch for an unattended run of battles (the main menu's simulation button turns it on).
/// While simulating, once the player has got past battle number 'duration', the battle manager
/// resets the profile and starts again from the first battle.
/// </summary>
public class AISimulation : MonoBehaviour
{
	public bool simulating = false;
	public int duration = 10;
}
