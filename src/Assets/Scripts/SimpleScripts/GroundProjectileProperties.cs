using System.Globalization;
using System.Xml.Linq;

// The elemental ground powers of player/ground in Player/Player, one element each:
// <water model="..." speed="1.2" min_level="1" icicles_density="6" icicles_offset="0.5" time="3,3,3,3,3" .../>
// Lists are comma separated and indexed by the matching PlayerData upgrade level.
public class GroundProjectileProperties : BasePermanentUpgradeProperties
{
	public string model;
	public float speed;
	public int minLevel;
	public int iciclesDensity;
	public float iciclesOffset;
	public int[] baseIciclesDensity;
	public float[] time;

	public override void FromXml(XElement xml)
	{
		if (xml == null)
		{
			return;
		}

		model = XMLHelper.GetAttributeString(xml, "model", string.Empty);
		speed = XMLHelper.GetAttributeFloat(xml, "speed", 1.0f);
		minLevel = XMLHelper.GetAttributeInt(xml, "min_level", 1);
		iciclesDensity = XMLHelper.GetAttributeInt(xml, "icicles_density", 0);
		iciclesOffset = XMLHelper.GetAttributeFloat(xml, "icicles_offset", 0.5f);
		baseIciclesDensity = ParseInts(XMLHelper.GetAttributeString(xml, "base_icicles_density", "0"));
		time = ParseFloats(XMLHelper.GetAttributeString(xml, "time", "0"));

		m_levelsNum = time.Length;
	}

	// The time the power lingers at an upgrade level.
	public override float GetModifier(int place)
	{
		if (time != null && place >= 0 && place < time.Length)
		{
			return time[place];
		}
		return 0;
	}

	protected static float[] ParseFloats(string text)
	{
		string[] parts = text.Split(',');
		float[] values = new float[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			values[i] = float.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
		}
		return values;
	}

	protected static int[] ParseInts(string text)
	{
		string[] parts = text.Split(',');
		int[] values = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			values[i] = int.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
		}
		return values;
	}
}

// Fire: a burning trap; effect_time (by fire burn level) is how long an enemy keeps burning.
public class GroundProjectileFireProperties : GroundProjectileProperties
{
	public float effectDamage;
	public float effectPulse;
	public float[] effectTime;

	public GroundProjectileFireProperties()
	{
		m_tag = "fire";
	}

	public override void FromXml(XElement xml)
	{
		base.FromXml(xml);
		if (xml == null)
		{
			return;
		}

		effectDamage = XMLHelper.GetAttributeFloat(xml, "effect_damage", 0.0f);
		effectPulse = XMLHelper.GetAttributeFloat(xml, "effect_pulse", 1.0f);
		effectTime = ParseFloats(XMLHelper.GetAttributeString(xml, "effect_time", "0"));
	}
}

// Water (ice): slows enemies; effect_time by ice slow level, effect_freeze by ice freeze level.
public class GroundProjectileWaterProperties : GroundProjectileProperties
{
	public float effectSlow;
	public float effectShatter;
	public float[] effectTime;
	public float[] effectFreeze;

	public GroundProjectileWaterProperties()
	{
		m_tag = "water";
	}

	public override void FromXml(XElement xml)
	{
		base.FromXml(xml);
		if (xml == null)
		{
			return;
		}

		effectSlow = XMLHelper.GetAttributeFloat(xml, "effect_slow", 1.0f);
		effectShatter = XMLHelper.GetAttributeFloat(xml, "effect_shatter", 0.0f);
		effectTime = ParseFloats(XMLHelper.GetAttributeString(xml, "effect_time", "0"));
		effectFreeze = ParseFloats(XMLHelper.GetAttributeString(xml, "effect_freeze", "0"));
	}
}

// Earth: boulders; base_icicles_density (by boulder count level) adds boulders, time (by boulder stay level).
public class GroundProjectileEarthProperties : GroundProjectileProperties
{
	public GroundProjectileEarthProperties()
	{
		m_tag = "earth";
	}
}

// Wind: named by WeaponGround but has no projectile and no data.
public class GroundProjectileWindProperties : GroundProjectileProperties
{
	public GroundProjectileWindProperties()
	{
		m_tag = "wind";
	}
}
