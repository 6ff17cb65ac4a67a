using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One player's saved game: a folder under ProfileManager.ProfilesPath named after the player.
/// It holds a marker file with the player's name and one file for each registered IProfileData
/// ("vars.txt" for the StateManager, "journal.txt" for the Book, ...).
/// A data file is a line with the number of strings, then the strings, one a line, with
/// backslashes and line breaks escaped. A profile whose marker is missing or names someone else,
/// or whose data file can't be read back, is corrupted.
/// </summary>
public class UserProfile
{
	public const string kMarkerFileName = "profile.txt";
	public const string kDataFileExtension = ".txt";

	// everything that is saved in a profile, one object for each file name
	static List<IProfileData> s_data = new List<IProfileData>();

	string m_name;

	internal UserProfile(string name)
	{
		m_name = name;
	}

	public string Name
	{
		get { return m_name; }
	}

	/// <summary>
	/// True once the profile's files were found unreadable.
	/// </summary>
	public bool Corrupted { get; private set; }

	public string FolderPath
	{
		get { return ProfileManager.ProfilesPath + m_name + Path.DirectorySeparatorChar; }
	}

	/// <summary>
	/// Adds a kind of data to what every profile saves and loads. A later object with the
	/// same file name takes the place of the earlier one.
	/// </summary>
	public static void RegisterData(IProfileData data)
	{
		for (int i = 0; i < s_data.Count; ++i)
		{
			if (s_data[i].FileName == data.FileName)
			{
				s_data[i] = data;
				return;
			}
		}
		s_data.Add(data);
	}

	/// <summary>
	/// Writes what every registered IProfileData holds now into this profile.
	/// Only the current profile can be saved: the data belongs to it.
	/// </summary>
	public void Save()
	{
		if (ProfileManager.CurrentProfile != this)
		{
			Debug.LogWarning("Profile " + m_name + " is not the current profile and was not saved.");
			return;
		}

		try
		{
			if (!Directory.Exists(FolderPath))
			{
				WriteMarker();
			}

			foreach (IProfileData data in s_data)
			{
				string[] strings = data.SaveToStrings();
				string[] lines = new string[strings.Length + 1];
				lines[0] = strings.Length.ToString();
				for (int i = 0; i < strings.Length; ++i)
				{
					lines[i + 1] = Escape(strings[i]);
				}
				File.WriteAllLines(DataFilePath(data.FileName), lines);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogError("Could not save profile " + m_name + ": " + e.Message);
		}
	}

	/// <summary>
	/// Removes the profile and its files.
	/// </summary>
	public void Delete()
	{
		ProfileManager.Forget(this);

		try
		{
			if (Directory.Exists(FolderPath))
			{
				Directory.Delete(FolderPath, true);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning("Could not delete the files of profile " + m_name + ": " + e.Message);
		}
	}

	/// <summary>
	/// Makes the profile's folder and marker.
	/// </summary>
	internal void WriteMarker()
	{
		Directory.CreateDirectory(FolderPath);
		File.WriteAllText(FolderPath + kMarkerFileName, m_name);
	}

	/// <summary>
	/// Marks the profile corrupted if its marker is missing or names someone else.
	/// </summary>
	internal void CheckMarker()
	{
		if (!MarkerValid())
		{
			Corrupted = true;
		}
	}

	/// <summary>
	/// Reads every file of the profile; returns false (and marks it corrupted) if one can't be read.
	/// </summary>
	internal bool Validate()
	{
		if (!Corrupted && !ReadData(null))
		{
			Corrupted = true;
		}
		return !Corrupted;
	}

	/// <summary>
	/// Hands every registered IProfileData its saved strings; data never saved in this profile,
	/// and all of it if the profile is corrupted, starts over from nothing.
	/// </summary>
	internal void Load()
	{
		Dictionary<string, string[]> saved = new Dictionary<string, string[]>();
		if (!ReadData(saved))
		{
			Debug.LogWarning("Profile " + m_name + " is corrupted.");
			Corrupted = true;
			saved.Clear();
		}

		foreach (IProfileData data in s_data.ToArray())
		{
			string[] strings;
			if (!saved.TryGetValue(data.FileName, out strings))
			{
				strings = new string[0];
			}
			data.LoadFromStrings(strings);
		}
	}

	bool MarkerValid()
	{
		try
		{
			string markerPath = FolderPath + kMarkerFileName;
			return File.Exists(markerPath) && File.ReadAllText(markerPath) == m_name;
		}
		catch (System.Exception)
		{
			return false;
		}
	}

	// reads the data files of every registered IProfileData into saved (if given); false if one is unreadable
	bool ReadData(Dictionary<string, string[]> saved)
	{
		if (!MarkerValid())
		{
			return false;
		}

		foreach (IProfileData data in s_data)
		{
			string path = DataFilePath(data.FileName);
			if (!File.Exists(path))
			{
				continue;
			}

			string[] lines;
			int count;
			try
			{
				lines = File.ReadAllLines(path);
			}
			catch (System.Exception)
			{
				return false;
			}

			if (lines.Length == 0 || !int.TryParse(lines[0], out count) || count != lines.Length - 1)
			{
				return false;
			}

			if (saved != null)
			{
				string[] strings = new string[count];
				for (int i = 0; i < count; ++i)
				{
					strings[i] = lines[i + 1].InterpretEscapeStrings();
				}
				saved[data.FileName] = strings;
			}
		}
		return true;
	}

	string DataFilePath(string fileName)
	{
		return FolderPath + fileName + kDataFileExtension;
	}

	// one string must stay one line
	static string Escape(string s)
	{
		if (s == null)
		{
			return string.Empty;
		}
		return s.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");
	}
}
