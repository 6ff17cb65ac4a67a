using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Keeps the players' profiles (see UserProfile) and which one is playing.
/// The profiles are the folders under ProfilesPath; the list is read once and kept in step
/// as profiles are created and deleted.
/// </summary>
public static class ProfileManager
{
	public const string kProfilesFolderName = "Profiles";

	// written by SystemGUI with the name of the profile last chosen
	public const string kLastProfileFileName = "last.txt";

	// characters that no file name may hold on any of the game's platforms
	static readonly char[] s_invalidNameChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

	static List<UserProfile> s_profiles;
	static string s_profilesReadFrom;
	static List<IProfileDependent> s_dependents = new List<IProfileDependent>();

	/// <summary>
	/// The folder of the profiles, ending in a separator; created if missing.
	/// </summary>
	public static string ProfilesPath
	{
		get
		{
			string path = Paths.GameAppDataPath + kProfilesFolderName + Path.DirectorySeparatorChar;
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
			return path;
		}
	}

	/// <summary>
	/// The profile being played, or null.
	/// </summary>
	public static UserProfile CurrentProfile { get; private set; }

	/// <summary>
	/// The profiles on disk, by name.
	/// </summary>
	public static UserProfile[] Profiles
	{
		get { return ProfileList.ToArray(); }
	}

	static List<UserProfile> ProfileList
	{
		get
		{
			string path = ProfilesPath;
			if (s_profiles == null || s_profilesReadFrom != path)
			{
				ReadProfiles(path);
			}
			return s_profiles;
		}
	}

	/// <summary>
	/// Makes a new, empty profile. Returns null if the name can't be used: taken (whatever
	/// the case), or not a possible folder name.
	/// </summary>
	public static UserProfile CreateProfile(string name)
	{
		if (!IsUsableName(name))
		{
			Debug.LogWarning("\"" + name + "\" can't be used as a profile name.");
			return null;
		}

		foreach (UserProfile existing in ProfileList)
		{
			if (string.Compare(existing.Name, name, StringComparison.OrdinalIgnoreCase) == 0)
			{
				Debug.LogWarning("There is already a profile named \"" + existing.Name + "\".");
				return null;
			}
		}

		string path = ProfilesPath + name;
		if (Directory.Exists(path) || File.Exists(path))
		{
			Debug.LogWarning("\"" + name + "\" is taken in the profiles folder.");
			return null;
		}

		UserProfile profile = new UserProfile(name);
		try
		{
			profile.WriteMarker();
		}
		catch (Exception e)
		{
			Debug.LogWarning("Could not create profile \"" + name + "\": " + e.Message);
			return null;
		}

		s_profiles.Add(profile);
		s_profiles.Sort(CompareNames);
		return profile;
	}

	/// <summary>
	/// Makes the profile the one being played: loads its saved data into every registered
	/// IProfileData, then resets everything that depends on the profile.
	/// </summary>
	public static void SetCurrentProfile(UserProfile profile)
	{
		CurrentProfile = profile;

		if (profile != null)
		{
			profile.Load();
		}

		s_dependents.RemoveAll(IsDestroyed);
		foreach (IProfileDependent dependent in s_dependents.ToArray())
		{
			dependent.ProfileReset();
		}
	}

	public static void RegisterDependent(IProfileDependent dependent)
	{
		if (!s_dependents.Contains(dependent))
		{
			s_dependents.Add(dependent);
		}
	}

	/// <summary>
	/// Reads every profile and deletes the ones that are corrupted, telling SystemGUI so.
	/// </summary>
	public static void EnsureProfilesValid()
	{
		bool dropped = false;
		foreach (UserProfile profile in Profiles)
		{
			if (!profile.Validate())
			{
				Debug.LogWarning("Profile " + profile.Name + " is corrupted and has been deleted.");
				if (SystemGUI.ProfileToLoad == profile)
				{
					SystemGUI.ProfileToLoad = null;
				}
				profile.Delete();
				dropped = true;
			}
		}

		if (dropped)
		{
			SystemGUI.NotifyProfilesCorrupted = true;
		}
	}

	/// <summary>
	/// The profile to offer at start: the one last chosen, else the first, else null.
	/// </summary>
	public static UserProfile GetStartingProfile()
	{
		List<UserProfile> profiles = ProfileList;
		string lastPath = ProfilesPath + kLastProfileFileName;

		if (File.Exists(lastPath))
		{
			string lastName = string.Empty;
			try
			{
				lastName = File.ReadAllText(lastPath).TrimEnd('\r', '\n');
			}
			catch (Exception e)
			{
				Debug.LogWarning("Could not read the last profile: " + e.Message);
			}

			foreach (UserProfile profile in profiles)
			{
				if (profile.Name == lastName)
				{
					return profile;
				}
			}
		}

		return profiles.Count > 0 ? profiles[0] : null;
	}

	/// <summary>
	/// Drops a deleted profile from the list.
	/// </summary>
	internal static void Forget(UserProfile profile)
	{
		if (s_profiles != null)
		{
			s_profiles.Remove(profile);
		}

		if (CurrentProfile == profile)
		{
			CurrentProfile = null;
		}
	}

	static void ReadProfiles(string path)
	{
		s_profiles = new List<UserProfile>();
		s_profilesReadFrom = path;
		CurrentProfile = null;

		foreach (string folder in Directory.GetDirectories(path))
		{
			UserProfile profile = new UserProfile(Path.GetFileName(folder));
			profile.CheckMarker();
			s_profiles.Add(profile);
		}
		s_profiles.Sort(CompareNames);
	}

	// a profile is a folder, and the last-profile file lives beside the profile folders
	static bool IsUsableName(string name)
	{
		return name != null && name.Trim().Length > 0 && name.IndexOfAny(s_invalidNameChars) < 0
			&& string.Compare(name, kLastProfileFileName, StringComparison.OrdinalIgnoreCase) != 0;
	}

	static int CompareNames(UserProfile a, UserProfile b)
	{
		return string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
	}

	static bool IsDestroyed(IProfileDependent dependent)
	{
		UnityEngine.Object o = dependent as UnityEngine.Object;
		return (object)o != null && o == null;
	}
}
