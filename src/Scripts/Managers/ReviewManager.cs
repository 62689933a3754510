using UnityEngine;

// Asks the player to rate the game after chosen battles (GameSettings: rateus battles, only after a win).
// The store's rating page itself is not part of the game: the prompt is asked for once per run.
public static class ReviewManager
{
	private static bool m_initialised = false;
	private static bool m_prompted = false;

	public static void Init()
	{
		m_initialised = true;
		m_prompted = false;
	}

	public static void ShowReviewPrompt(int battle, bool won)
	{
		if (!m_initialised || m_prompted)
		{
			return;
		}
		if (GameSettings.m_rateusWinOnly && !won)
		{
			return;
		}
		if (GameSettings.m_rateusBattles == null || System.Array.IndexOf(GameSettings.m_rateusBattles, battle) < 0)
		{
			return;
		}

		m_prompted = true;
		Debug.Log("ReviewManager: rate the game? (after battle " + battle + ")");
	}
}
