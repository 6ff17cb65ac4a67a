using System.IO;
using UnityEngine;

/// <summary>
/// Where the game keeps its files.
/// </summary>
public static class Paths
{
	/// <summary>
	/// The folder for the game's saved files (settings, high scores, profiles), ending in a
	/// separator. It is the host's save folder for this game, created if missing.
	/// </summary>
	public static string GameAppDataPath
	{
		get
		{
			string path = Application.persistentDataPath;
			if (!path.EndsWith("/") && !path.EndsWith(Path.DirectorySeparatorChar.ToString()))
			{
				path += Path.DirectorySeparatorChar;
			}

			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			return path;
		}
	}
}
