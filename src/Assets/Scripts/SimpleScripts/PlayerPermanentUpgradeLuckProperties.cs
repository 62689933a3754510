/*
 * Turns the luck upgrade's comma-separated text into one pickup bonus per level and returns the
 * bonus for a level.
 */
using System.Globalization;
using System.Xml.Linq;

// player/permanent_upgrades/luck: "v0,v1,..." the pickup chance added at each luck level.
public class PlayerPermanentUpgradeLuckProperties : BasePermanentUpgradeProperties
{
	float[] m_upgradeModifiers;

	public PlayerPermanentUpgradeLuckProperties()
	{
		m_tag = "luck";
	}

	public override void FromXml(XElement xml)
	{
		if (xml != null)
		{
			string[] modifierStrings = xml.Value.Split(',');
			m_upgradeModifiers = new float[modifierStrings.Length];
			for (int i = 0; i < modifierStrings.Length; ++i)
			{
				// Invariant culture keeps '.' as the decimal point; an entry that is not a number
				// makes float.Parse throw.
				m_upgradeModifiers[i] = float.Parse(modifierStrings[i], CultureInfo.InvariantCulture);
			}
			m_levelsNum = m_upgradeModifiers.Length;
		}
	}

	public override float GetModifier(int place)
	{
		// For "0.1,0.2", places 0 and 1 give 0.1 and 0.2, while -1 or 2 give 0.
		if (place >= 0 && place < m_levelsNum)
		{
			return m_upgradeModifiers[place];
		}
		return 0;
	}
}
