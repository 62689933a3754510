using System.Collections.Generic;
using System.IO;

// The player's achievement progress, kept inside the profile (user.bin):
// a count, then for each achievement its id and its progress.
public class AchievementTracker
{
	private Dictionary<string, int> m_progress = new Dictionary<string, int>();

	public AchievementTracker()
	{
	}

	public void Load(BinaryReader reader, int version)
	{
		m_progress.Clear();

		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			string id = reader.ReadString();
			m_progress[id] = reader.ReadInt32();
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(m_progress.Count);
		foreach (KeyValuePair<string, int> pair in m_progress)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
	}

	public void Reset()
	{
		m_progress.Clear();
	}
}
