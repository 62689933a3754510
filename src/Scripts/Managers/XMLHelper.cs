using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using System.Xml.XPath;

// Reads the game's XML data files: elements by path ("game/killstreak/time", "prices/*") from a
// document (the path starts at the root element) or from an element (the path starts at its
// children), and typed attribute and child values with defaults for what is missing or unreadable.
// A null document or element is read as empty, so a missing file or section gives the defaults.
public static class XMLHelper
{
	public static XElement GetElement(string path, XDocument doc)
	{
		if (doc == null || string.IsNullOrEmpty(path))
		{
			return null;
		}
		return doc.XPathSelectElement(path);
	}

	public static XElement GetElement(string path, XElement node)
	{
		if (node == null || string.IsNullOrEmpty(path))
		{
			return null;
		}
		return node.XPathSelectElement(path);
	}

	public static IEnumerable<XElement> GetElements(string path, XDocument doc)
	{
		if (doc == null || string.IsNullOrEmpty(path))
		{
			return new List<XElement>();
		}
		return new List<XElement>(doc.XPathSelectElements(path));
	}

	public static IEnumerable<XElement> GetElements(string path, XElement node)
	{
		if (node == null || string.IsNullOrEmpty(path))
		{
			return new List<XElement>();
		}
		return new List<XElement>(node.XPathSelectElements(path));
	}

	public static string GetAttributeString(XElement node, string name, string defaultValue)
	{
		if (node == null)
		{
			return defaultValue;
		}
		XAttribute attribute = node.Attribute(name);
		if (attribute == null)
		{
			return defaultValue;
		}
		return attribute.Value;
	}

	public static int GetAttributeInt(XElement node, string name, int defaultValue)
	{
		return ParseInt(GetAttributeString(node, name, null), defaultValue);
	}

	public static float GetAttributeFloat(XElement node, string name, float defaultValue)
	{
		return ParseFloat(GetAttributeString(node, name, null), defaultValue);
	}

	public static bool GetAttributeBool(XElement node, string name, bool defaultValue)
	{
		return ParseBool(GetAttributeString(node, name, null), defaultValue);
	}

	// The value of the child element <name>, e.g. <scratch_game><delay>24</delay></scratch_game>
	public static int GetChildInt(XElement node, string name, int defaultValue)
	{
		if (node == null)
		{
			return defaultValue;
		}
		XElement child = node.Element(name);
		if (child == null)
		{
			return defaultValue;
		}
		return ParseInt(child.Value, defaultValue);
	}

	private static int ParseInt(string text, int defaultValue)
	{
		if (text == null)
		{
			return defaultValue;
		}
		text = text.Trim();
		int value;
		if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		// "3.0" in a data file still means 3
		float floatValue;
		if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue))
		{
			return (int)floatValue;
		}
		return defaultValue;
	}

	private static float ParseFloat(string text, float defaultValue)
	{
		if (text == null)
		{
			return defaultValue;
		}
		float value;
		if (float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return defaultValue;
	}

	private static bool ParseBool(string text, bool defaultValue)
	{
		if (text == null)
		{
			return defaultValue;
		}
		text = text.Trim().ToLowerInvariant();
		if (text == "true" || text == "1" || text == "yes")
		{
			return true;
		}
		if (text == "false" || text == "0" || text == "no")
		{
			return false;
		}
		return defaultValue;
	}
}
