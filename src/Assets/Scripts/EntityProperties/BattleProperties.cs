using UnityEngine;
using System.Globalization;
using System.Xml.Linq;

// One battle of Battles/Battles1: its difficulty range, the enemy speed, the enemy capacity and the
// spawn rate it ramps between (from the start of the battle to the final wave) and its final wave.
// <battle difficulty="1:3" speed="1:1.3" min_capacity="2:4" max_capacity="5:9" spawn_rate="5:9" final_wave="Waves/Final01"/>
// A range is "start:end" (or a single value for both).
public class BattleProperties
{
	public int MinDifficulty;
	public int MaxDifficulty;

	public float MinSpeed;
	public float MaxSpeed;

	public int StartMinCapacity;
	public int EndMinCapacity;

	public int StartMaxCapacity;
	public int EndMaxCapacity;

	public float StartSpawnRate;		// waves a minute
	public float EndSpawnRate;

	public string FinalWave;			// wave file, e.g. "Waves/Final01"

	public BattleProperties(XElement node)
	{
		RangeInt range = ReadIntRange(node, "difficulty", 1);
		MinDifficulty = range.min;
		MaxDifficulty = range.max;

		range = ReadIntRange(node, "min_capacity", 1);
		StartMinCapacity = range.min;
		EndMinCapacity = range.max;

		range = ReadIntRange(node, "max_capacity", 5);
		StartMaxCapacity = range.min;
		EndMaxCapacity = range.max;

		ReadFloatRange(node, "speed", 1.0f, out MinSpeed, out MaxSpeed);
		ReadFloatRange(node, "spawn_rate", 6.0f, out StartSpawnRate, out EndSpawnRate);

		FinalWave = XMLHelper.GetAttributeString(node, "final_wave", null);
	}

	private static RangeInt ReadIntRange(XElement node, string name, int defaultValue)
	{
		RangeInt range = new RangeInt(defaultValue, defaultValue);
		string text = XMLHelper.GetAttributeString(node, name, null);
		if (text != null && !range.FromString(text.Trim()))
		{
			if (GameManager.DEBUG_ENABLED)
				Debug.Log("BattleProperties: could not read " + name + " = " + text);

			range = new RangeInt(defaultValue, defaultValue);
		}
		return range;
	}

	private static void ReadFloatRange(XElement node, string name, float defaultValue, out float start, out float end)
	{
		start = defaultValue;
		end = defaultValue;

		string text = XMLHelper.GetAttributeString(node, name, null);
		if (text == null)
			return;

		string[] tokens = text.Split(':');
		if (!float.TryParse(tokens[0].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out start))
			start = defaultValue;

		if (tokens.Length < 2 || !float.TryParse(tokens[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out end))
			end = start;
	}
}
