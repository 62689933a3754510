using System.Collections.Generic;
using System.Xml.Linq;

// The XP table of player/experience in Player/Player:
// <experience endless_delta="5"><levels><level xp="0"/><level xp="100"/>...</levels></experience>
// levels[i] is the XP the player needs to pass from level i to level i + 1;
// past the table each level costs endlessFactor percent more than the one before.
public class ExperienceProperties
{
	public List<int> levels;
	public int endlessFactor;

	public ExperienceProperties(XElement node)
	{
		levels = new List<int>();
		endlessFactor = 0;

		if (node == null)
		{
			return;
		}

		endlessFactor = XMLHelper.GetAttributeInt(node, "endless_delta", 0);

		XElement levelsNode = XMLHelper.GetElement("levels", node);
		if (levelsNode != null)
		{
			foreach (XElement level in XMLHelper.GetElements("level", levelsNode))
			{
				levels.Add(XMLHelper.GetAttributeInt(level, "xp", 0));
			}
		}
	}
}
