using System;

// The time the daily games are measured by. There is no time server: the time given is the clock's.
public class OnlineTimeManager
{
	private static OnlineTimeManager m_instance;

	public static OnlineTimeManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new OnlineTimeManager();
			}
			return m_instance;
		}
	}

	public DateTime GetTime()
	{
		return DateTime.Now;
	}
}
