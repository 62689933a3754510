/*
 * Runs a daily scratch-card game. Awake loads per-day reward tables from the Game/Scores XML.
 * StartGame is allowed only when online time is known and the delay has passed since the last
 * game; it extends or resets the player's streak of consecutive days, stores the new date and
 * fills a 3x2 board. The streak gives both the number of scratches and the reward table.
 * RevealSlot spends one scratch per hidden slot, and FinishGame returns the board once per game.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

public class ScratchCardSlot
{
	public ScratchCardRewardProperties reward;
	public bool revealed;

	public ScratchCardSlot(ScratchCardRewardProperties reward)
	{
		this.reward = reward;
		revealed = false;
	}
}

public class ScratchCardManager : MonoBehaviour 
{
	/// <summary>
	/// Cap on PlayerData.m_bonusDays, and so on the scratches per game and the reward tier.
	/// </summary>
	private const int TOP_DAY = 5;	

	private const string PATH = "Game/Scores";

	private Dictionary<int, List<ScratchCardRewardProperties>> m_rewards;

	private Vector2 m_boardSize = new Vector2(3, 2);

	private int m_deltaBetweenGames;

	private int m_scratchesLeft;
	private ScratchCardSlot[,] m_board;

	private bool m_gameActive;

	public void Awake()
	{
		FromXML (PATH);
	}

	private void FromXML(string path)
	{
		try
		{
			XDocument node = FileManager.m_instance.GetFile (path);
			XElement scratchGame = XMLHelper.GetElement("scores/scratch_game", node);

			m_deltaBetweenGames = XMLHelper.GetChildInt(scratchGame, "delay", 24);

			m_rewards = new Dictionary<int, List<ScratchCardRewardProperties>>();

			var daysNode = XMLHelper.GetElements ("day", scratchGame);

			foreach(var dayNode in daysNode)
			{
				int dayIndex = XMLHelper.GetAttributeInt(dayNode, "index", 0);
				// Dictionary.Add throws on a repeated day index; the catch below logs it, and the
				// remaining days are not read.
				m_rewards.Add(dayIndex, new List<ScratchCardRewardProperties>());

				var rewardsNode = XMLHelper.GetElements("reward", dayNode);

				foreach(var rewardNode in rewardsNode)
				{
					m_rewards[dayIndex].Add(new ScratchCardRewardProperties(rewardNode));
				}
			}
		}
		catch(Exception exception)
		{
			Debug.Log (string.Format ("Scratch card manager :: Error parsing XML :: Exception = {0}", exception));
		}
	}

	public bool CheckGameConditions()
	{
		DateTime currentTime = OnlineTimeManager.Instance.GetTime();

		if(OnlineTimeManager.Instance.GetTime() == DateTime.MinValue)
		{
			return false;
		}

		DateTime lastDate = DateTime.Parse(PlayerData.m_lastScratchCardDate);

		// Just for debug purpose, has to start always in min value
		if(lastDate != DateTime.MinValue)
		{
			// With delay 24, a last game 20 hours ago blocks a new one; a last date of
			// DateTime.MinValue skips this test.
			if(currentTime.Subtract(lastDate).TotalHours < m_deltaBetweenGames)
				return false;
		}

		return true;
	}

	public bool CheckDailyBonusConditions()
	{
		DateTime currentTime = OnlineTimeManager.Instance.GetTime();

		if(currentTime == DateTime.MinValue)
			return false;

		DateTime lastDate = DateTime.Parse(PlayerData.m_lastScratchCardDate);

		// Just for debug purpose, has to start always in min value
		if(lastDate != DateTime.MinValue)
		{
			// The streak continues only when the gap is strictly between delay and twice delay
			// hours: with delay 24, a gap of 30 hours continues it and gaps of 24 or 50 hours do
			// not.
			if(currentTime.Subtract(lastDate).TotalHours > m_deltaBetweenGames)
			{		
				if(currentTime.Subtract(lastDate).TotalHours < m_deltaBetweenGames*2)
					return true;
			}
		}

		return false;
	}

	public bool StartGame()
	{
		if (CheckGameConditions())
		{
			// Must run before m_lastScratchCardDate is overwritten below, since it measures the
			// gap from the previous game.
			if(CheckDailyBonusConditions())
			{
				if (PlayerData.m_bonusDays < TOP_DAY) PlayerData.m_bonusDays ++;
			}
			else
			{
				PlayerData.m_bonusDays = 1;
			}

			m_scratchesLeft = PlayerData.m_bonusDays;
			// Stored with the day of month unpadded; CheckGameConditions reads it back with
			// DateTime.Parse.
			PlayerData.m_lastScratchCardDate = OnlineTimeManager.Instance.GetTime().ToString("yyyy-MM-d HH:mm");

			// The streak is the tier, so m_rewards needs an entry for each value from 1 to
			// TOP_DAY, or the lookup throws KeyNotFoundException.
			InitBoard(m_scratchesLeft);
			m_gameActive = true;
			return true;
		}
		
		return false;
	}

	public ScratchCardSlot RevealSlot(int x, int y)
	{
		// Before any game m_scratchesLeft is 0, so the check stops before touching the null board.
		// A slot that is already revealed returns null without spending a scratch.
		if (m_scratchesLeft>0 && !m_board[x,y].revealed)
		{
			--m_scratchesLeft;
			m_board[x,y].revealed = true;
			return m_board[x,y];
		}
		else
		{
			return null;
		}
	}

	public int GetLeftScratches()
	{
		return m_scratchesLeft;
	}

	public ScratchCardSlot[,] FinishGame()
	{
		if(m_gameActive)
		{
			m_gameActive = false;
			return m_board;
		}
		return null;
	}

	private void InitBoard(int tier)
	{
		m_board = new ScratchCardSlot[(int)m_boardSize.x, (int)m_boardSize.y];
		
		for (int i = 0; i < m_boardSize.x; ++i )
		{
			for (int j = 0; j < m_boardSize.y; ++j)
			{
				m_board[i, j] = GenerateSlot(tier);
			}
		}
	}

	private ScratchCardSlot GenerateSlot(int tier)
	{
		ScratchCardRewardProperties reward = GetRandomRewardForDay (tier);

		return new ScratchCardSlot(reward);
	}

	private ScratchCardRewardProperties GetRandomRewardForDay(int index)
	{
		// Weighted draw: slot i owns the span from the sum of the weights before it up to that sum
		// plus its own weight. With weights 0.5, 0.3 and 0.2, a roll of 0.65 falls in 0.5 to 0.8
		// and picks the second reward.
		float sumUntilLast = SumProbabilitiesUntilIndex(m_rewards[index], m_rewards[index].Count);

		float randomRoll = UnityEngine.Random.Range(0f, sumUntilLast);

		for(int i=0; i<m_rewards[index].Count; i++)
		{
			float sumUntilNow = SumProbabilitiesUntilIndex(m_rewards[index], i);
			float sumUntilNext = SumProbabilitiesUntilIndex(m_rewards[index], i+1);
			
			if(randomRoll >= sumUntilNow && randomRoll < sumUntilNext)
				return m_rewards[index][i];
		}

		// Reached when no slot matches, such as a roll equal to the total, which float
		// Random.Range can return; an empty list throws here.
		return m_rewards[index][0];
	}

	private float SumProbabilitiesUntilIndex(List<ScratchCardRewardProperties> probabilities, int index)
	{
		float sum = 0;
		
		for(int i=0; i<index; i++)
		{
			sum += probabilities[i].probability;
		}
		
		return sum;
	}
}
