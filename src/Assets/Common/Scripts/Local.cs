using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class Local
{
    // Member fields
    protected const string kLocalizationDirectory = "Localization";
    protected const string kLocalizationPackageSuffix = ".local";
    
    protected static string m_currentLanguage;
    protected static string m_currentLanguageDirectory;
    
    protected static string[] m_availableLanguages;

	/// <summary>
	/// Gets the current language.
	/// If it is not set when asked, Local will try to discover which languages are installed
	/// </summary>
	/// <value>The current language.</value>
    public static string CurrentLanguage
    {
        get
        {
            // Lazy: the first read scans the localization folder on disk and picks a language.
            if (m_currentLanguage == null)
            {
                GetCurrentLanguage();
            }
            
            return m_currentLanguage;
        }
    }

	/// <summary>
	/// Gets the current language directory.
	/// If it is not set when asked, Local will try to discover which languages are installed
	/// </summary>
	/// <value>The current language directory.</value>
    public static string CurrentLanguageDirectory
    {
        get
        {
            if (m_currentLanguageDirectory == null)
            {
                GetCurrentLanguage();
            }
            
            return m_currentLanguageDirectory;
        }
    }
    
	/// <summary>
	/// Gets the available languages.
	/// If it is not set when asked, Local will try to discover which languages are installed
	/// </summary>
	/// <value>The available languages.</value>
    public static ICollection<string> AvailableLanguages
    {
        get
        {
            if (m_availableLanguages == null)
            {
                CheckAvailableLanguages();
            }
            
            return m_availableLanguages;
        }
    }

	/// <summary>
	/// Determines the best language to use by matching the System language to what's available
	/// </summary>
	protected static void GetCurrentLanguage()
	{
		// Gives the SystemLanguage enum name, so a package folder must be named to match it (e.g.
		// "English.local") to be picked automatically.
		string systemLanguage = Application.systemLanguage.ToString();
		
		if (AvailableLanguages.Contains(systemLanguage))
		{
			Debug.Log("Found language package for system language: " + systemLanguage);
			m_currentLanguage = systemLanguage;
		}
		else
		{
            Debug.LogWarning("No matching localization package found for system language: " + systemLanguage);
            // Falls back to the first language found, in whatever order the directory listing
            // returned.
            var enumerator = AvailableLanguages.GetEnumerator();
            enumerator.MoveNext();
            m_currentLanguage = enumerator.Current;
		}
		
		// For "English" this gives <dataPath>/Localization/English.local.
		m_currentLanguageDirectory = Path.Combine(Application.dataPath, Path.Combine(kLocalizationDirectory, m_currentLanguage + kLocalizationPackageSuffix));
	}
	
	protected static void CheckAvailableLanguages()
	{
		string localizationFolder = Path.Combine(Application.dataPath, kLocalizationDirectory);
		// Only subfolders whose names end in ".local" are considered.
		string[] languageDirectories = Directory.GetDirectories(localizationFolder, "*" + kLocalizationPackageSuffix);
		
		var availableLanguages = new List<string>();

		foreach (string directoryName in languageDirectories)
		{
			string pathTest = Path.Combine(directoryName, LocalText.kLocalDictionaryName);
			
			// A folder counts as a language only if it contains Dictionary.txt.
			if (File.Exists(pathTest))
			{
				// Strips the suffix, so "French.local" is listed as "French".
				availableLanguages.Add(Path.GetFileNameWithoutExtension(directoryName));
			}
		}
		
		m_availableLanguages = availableLanguages.ToArray();
	}
}
