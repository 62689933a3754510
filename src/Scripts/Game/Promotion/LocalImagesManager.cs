/*
 * Saves textures as PNG files under the persistent data path, in one subfolder per version, and
 * loads them back. SaveImage creates the folder before writing. GetImage returns null when the
 * file is missing or its bytes do not decode, and it destroys the texture it made for that failed
 * load.
 */
using System.IO;
using UnityEngine;

// Keeps downloaded images (promotion banners) under Application.persistentDataPath/Images/<data version>/<name>,
// so a banner is downloaded once per data version.
public class LocalImagesManager
{
	private const string FOLDER = "/Images/";

	public static LocalImagesManager m_instance = new LocalImagesManager();

	public Texture2D GetImage(string localPath, string version)
	{
		string path = GetPath(localPath, version);
		if (!File.Exists(path))
		{
			return null;
		}

		// LoadImage replaces this 2x2 size with the decoded image's own size.
		Texture2D texture = new Texture2D(2, 2);
		if (!texture.LoadImage(File.ReadAllBytes(path)))
		{
			Object.Destroy(texture);
			return null;
		}
		return texture;
	}

	public void SaveImage(Texture2D texture, string localPath, string version)
	{
		if (texture == null || localPath == string.Empty)
		{
			return;
		}

		string path = GetPath(localPath, version);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllBytes(path, texture.EncodeToPNG());
	}

	private string GetPath(string localPath, string version)
	{
		return Application.persistentDataPath + FOLDER + version + "/" + localPath;
	}
}
