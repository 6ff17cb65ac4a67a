using System.Collections.Generic;
using System.IO;
using UnityEngine;

[AddComponentMenu("Scripts/LocalText")]
public class LocalText : MonoBehaviour
{
	protected static LocalText m_instance;
	
	protected static Dictionary<string, string> m_dictionary;
	protected static Dictionary<string, string> TextDictionary
	{
		get
		{
			if (m_dictionary == null)
			{
				LoadText();
			}
			
			return m_dictionary;
		}
	}

    /// <summary>
    /// The file that specifies the localized phrases that will appear in the dictionary.
    /// </summary>
    public TextAsset m_keysFile;

    public LocalizationMode m_mode;
	
	public const string kLocalDictionaryName = "Dictionary.txt";

    /// <summary>
    /// Tells localization to reload the current dictionary.
    /// </summary>
    public static void RequestReload()
    {
        // m_instance is set in Awake; calling this or Get before any LocalText has woken throws
        // NullReferenceException.
        if (m_instance.m_mode != LocalizationMode.Off)
        {
            LoadText();
        }
        else
        {
			Debug.LogError("Dictionary can't be reloaded because localization is disabled");
        }
    }
	
	protected static void LoadText()
	{
		// Parse the keys file into an array
		string[] keys = m_instance.m_keysFile.text.Split(new string[] { "\r\n", "\r", "\n" }, System.StringSplitOptions.None);
		
		// Instantiate our new dictionary
		m_dictionary = new Dictionary<string, string>(keys.Length);
		
		// Parse the actual local text
		string[] localizedText = null;
		try
		{
			localizedText = File.ReadAllLines(Path.Combine(Local.CurrentLanguageDirectory, kLocalDictionaryName));
		}
		catch (System.Exception e)
		{
			Debug.LogError("Couldn't load local dictionary: " + e);
			return;
		}
		
		// Fill the dictionary
		for (int i = 0; i < keys.Length && i < localizedText.Length; i++)
		{
			// When a key repeats, the first occurrence wins.
			if (!m_dictionary.ContainsKey(keys[i].InterpretEscapeStrings()))
			{
				// Add the key and value
				m_dictionary.Add(keys[i].InterpretEscapeStrings(), localizedText[i].InterpretEscapeStrings());
			}
		}
	}

	/// <summary>
	/// Get the localized text associated with the given key.
	/// If you're 'deactivated' then the key is returned unchanged.
	/// If you're unable to find the phrase in development mode then you return the key unchanged.
	/// </summary>
	/// <returns>The localized text, original key (if key not found in development mode), or "&lt;key not found&gt;" otherwise.</returns>
	/// <param name="key">Key.</param>
    public static string Get(string key)
    {
        if (m_instance.m_mode == LocalizationMode.Off)
        {
            return key;
        }

        // The first lookup loads the dictionary lazily.
        if (TextDictionary.ContainsKey(key))
        {
            return TextDictionary[key];
        }

        if (m_instance.m_mode == LocalizationMode.Development)
        {
            return key;
        }
        else
        {
            return "<key not found>";
        }
    }

    protected void Awake()
    {
        if (m_instance != null)
        {
			Debug.LogError("Duplicate LocalText instance!");
		}
        // A duplicate is logged but still becomes the instance; the last one to wake wins.
        m_instance = this;
    }
}
