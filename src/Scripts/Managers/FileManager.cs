using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

// Gives the game its XML data files. GetFile("Player/Player") reads
// Application.dataPath + "/Resources/Schemas/Player/Player.xml" once and keeps the document by name.
// StartLoading reads every file under Schemas and then raises EventManager.OnFileManagerReady.
// The game runs offline: there is no server to fetch newer files from, so "online" is false.
public class FileManager : MonoBehaviour
{
	public static FileManager m_instance;

	private const string SCHEMAS_FOLDER = "/Resources/Schemas/";
	private const string EXTENSION = ".xml";

	private Dictionary<string, XDocument> m_files = new Dictionary<string, XDocument>();
	private bool m_loading = false;

	void Awake()
	{
		m_instance = this;
	}

	void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	// name: path under Resources/Schemas without the extension, e.g. "Game/Input"; null when there is no such file
	public XDocument GetFile(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}

		XDocument doc;
		if (m_files.TryGetValue(name, out doc))
		{
			return doc;
		}

		string path = GetPath(name);
		if (!File.Exists(path))
		{
			return null;
		}

		try
		{
			doc = XDocument.Load(path);
		}
		catch (XmlException e)
		{
			Debug.LogError("FileManager: could not read " + name + EXTENSION + ": " + e.Message);
			return null;
		}

		m_files[name] = doc;
		return doc;
	}

	public void StartLoading()
	{
		if (m_loading)
		{
			return;
		}
		m_loading = true;
		StartCoroutine(LoadFiles());
	}

	private IEnumerator LoadFiles()
	{
		DateTime start = DateTime.Now;

		string folder = Application.dataPath + SCHEMAS_FOLDER;
		if (Directory.Exists(folder))
		{
			string[] files = Directory.GetFiles(folder, "*" + EXTENSION, SearchOption.AllDirectories);
			Array.Sort(files, StringComparer.Ordinal);
			foreach (string file in files)
			{
				string name = file.Substring(folder.Length, file.Length - folder.Length - EXTENSION.Length).Replace('\\', '/');
				GetFile(name);
			}
		}

		float filesLoadingTime = (float)(DateTime.Now - start).TotalSeconds;

		// ready on the next frame, as after a download
		yield return null;

		m_loading = false;
		EventManager.RaiseOnFileManagerReady(false, 0.0f, filesLoadingTime, string.Empty);
	}

	private static string GetPath(string name)
	{
		return Application.dataPath + SCHEMAS_FOLDER + name + EXTENSION;
	}
}
