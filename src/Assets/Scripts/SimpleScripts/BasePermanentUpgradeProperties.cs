using System.Xml.Linq;

// Base of the permanent upgrade tables kept by PermanentUpgradesProperties:
// the tag names the element in Player/Player, GetModifier gives the value for an upgrade level.
public class BasePermanentUpgradeProperties
{
	protected string m_tag;
	protected int m_levelsNum;

	public virtual void FromXml(XElement xml)
	{
	}

	public virtual float GetModifier(int place)
	{
		return 0;
	}

	public string tag { get { return m_tag; } }
	public int LevelsNum { get { return m_levelsNum; } }
}
