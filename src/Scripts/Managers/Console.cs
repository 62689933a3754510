using UnityEngine;

// The game's debug console: the flags the debug buttons set and the battle reads.
// (Global namespace on purpose: files with "using System;" mean this Console.)
public class Console
{
	public static Console instance = new Console();

	// Battle in the zoo level (every enemy on show) instead of the battle list
	public bool ZooLevel = false;
	// Player takes no damage
	public bool m_god_state = false;

	private bool m_started = false;

	// Turned on from the main menu's debug button
	public void Start()
	{
		if (!m_started)
		{
			m_started = true;
			Debug.Log("Console: debug console on");
		}
	}
}
