using System.Collections.Generic;
using System.Xml.Linq;
using UnityEngine;

// The game's texts by key. A strings file is Resources/<file>.xml:
// <strings><string id="KEY">text</string>...</strings>
// GameManager.LoadLanguages loads the English files first (overridable when another language follows),
// then that language's files over them, so a key missing in the translation keeps its English text.
public class StringManager
{
	private static StringManager m_instance;

	private Dictionary<string, string> m_strings = new Dictionary<string, string>();
	private HashSet<string> m_overridable = new HashSet<string>();

	public static StringManager Instance
	{
		get
		{
			if (m_instance == null)
			{
				m_instance = new StringManager();
			}
			return m_instance;
		}
	}

	// Reads a strings file under Resources. Its keys replace the ones already loaded, unless those were
	// loaded as not overridable. overridable: the texts are a fallback that a later file may replace.
	public void LoadDynamic(string file, bool overridable)
	{
		TextAsset asset = Resources.Load(file, typeof(TextAsset)) as TextAsset;
		if (asset == null)
		{
			Debug.LogWarning("StringManager: no strings file " + file);
			return;
		}

		XDocument doc = XDocument.Parse(asset.text);
		foreach (XElement element in doc.Root.Elements("string"))
		{
			XAttribute id = element.Attribute("id");
			if (id == null)
			{
				continue;
			}

			string key = id.Value;
			if (m_strings.ContainsKey(key) && !m_overridable.Contains(key))
			{
				continue;
			}

			m_strings[key] = element.Value;
			if (overridable)
			{
				m_overridable.Add(key);
			}
			else
			{
				m_overridable.Remove(key);
			}
		}
	}

	// The text for a key, or null when no file loaded has it.
	public string GetString(string id)
	{
		string text;
		if (id != null && m_strings.TryGetValue(id, out text))
		{
			return text;
		}
		return null;
	}
}
