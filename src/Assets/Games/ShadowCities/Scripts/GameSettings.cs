/*
 * Saves and loads audio volumes and the fullscreen flag as key=value lines in prefs.ini under the
 * game's app-data path. SaveSettings writes four lines with invariant-culture text; LoadSettings
 * reads them back, so a comma-decimal locale still round-trips "0.5".
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// For storing game settings, like sound volume, fullscreen, etc.
/// </summary>
public class GameSettings
{
    public const string sfxVolumeKey = "sfxVolume";
    public const string bgmVolumeKey = "bgmVolume";
    public const string voiceVolumeKey = "voiceVolume";
    public const string fullscreenKey = "fullscreen";
	
	public static string SettingsFilePath 
	{
		get 
		{
			// Plain concatenation, so GameAppDataPath must end with a separator for the file to
			// sit inside that folder.
			return Paths.GameAppDataPath + "prefs.ini";
		}
	}
	
    public static void SaveSettings()
    {
        // CreateText replaces any existing prefs.ini.
        StreamWriter settingsFile = File.CreateText(SettingsFilePath);

        settingsFile.WriteLine(sfxVolumeKey + "=" + AudioManager.SFXVolume.ToString(CultureInfo.InvariantCulture));
        settingsFile.WriteLine(bgmVolumeKey + "=" + AudioManager.BGMVolume.ToString(CultureInfo.InvariantCulture));
        settingsFile.WriteLine(voiceVolumeKey + "=" + AudioManager.VoiceVolume.ToString(CultureInfo.InvariantCulture));
        // Writes "True" or "False", which bool.TryParse reads back.
        settingsFile.WriteLine(fullscreenKey + "=" + Screen.fullScreen.ToString(CultureInfo.InvariantCulture));

        settingsFile.Close();
    }

    public static void LoadSettings()
    {
        if (!File.Exists(SettingsFilePath))
        {
			// Fullscreen is left unchanged when no file exists.
			Debug.LogWarning("Could not find prefs.ini, using default settings");
			AudioManager.SFXVolume = 0.7f;
			AudioManager.BGMVolume = 0.7f;
			AudioManager.VoiceVolume = 0.7f;

			return;
		}
		
		StreamReader settingsFile = File.OpenText(SettingsFilePath);
        while (!settingsFile.EndOfStream)
        {
            string line = settingsFile.ReadLine();
            // "sfxVolume=0.5" splits into two parts; a line with no '=' or with several gives a
            // different count and is skipped.
            string[] argv = line.Split('=');
            if (argv.Length != 2)
            {
				Debug.LogWarning("Invalid line in prefs.ini: " + line);
				continue;
			}
			
			// Unknown keys are ignored, and a value that fails to parse leaves that setting as it
			// was.
			switch (argv[0])
            {
			case sfxVolumeKey:
				float sfx;
				if (float.TryParse(argv[1], NumberStyles.Any, CultureInfo.InvariantCulture, out sfx))
				{
					AudioManager.SFXVolume = sfx;
				}
				break;
			case bgmVolumeKey:
				float bgm;
				if (float.TryParse(argv[1], NumberStyles.Any, CultureInfo.InvariantCulture, out bgm))
				{
					AudioManager.BGMVolume = bgm;
				}
				break;
			case voiceVolumeKey:
				float voice;
				if (float.TryParse(argv[1], NumberStyles.Any, CultureInfo.InvariantCulture, out voice))
				{
					AudioManager.VoiceVolume = voice;
				}
				break;
			case fullscreenKey:
				bool fullscreen;
				if (bool.TryParse(argv[1], out fullscreen))
				{
					Screen.fullScreen = fullscreen;
				}
				break;
			}
        }
        settingsFile.Close();
    }
}
