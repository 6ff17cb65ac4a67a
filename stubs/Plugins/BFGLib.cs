// Stand-in for Big Fish Games' BFGLib plug-in: its string table and its rating prompt. This
// stand-in shows no prompt and reaches no store. GetString reads the library's strings from
// BFGLib/strings.txt in the data folder (lines "key<TAB>value"); RatingOpportunity counts and logs
// that the rating prompt would show, unless the player has already rated. AlreadyRated is kept, as
// the library keeps it, in the player's save folder (BFGLib.ini under Application.persistentDataPath).
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public static class BFGLib
{
	private const string m_stringsPath = "BFGLib/strings.txt";
	private const string m_settingsFile = "BFGLib.ini";
	private const string m_alreadyRatedKey = "alreadyRated";

	private static Dictionary<string, string> s_strings;
	private static string s_stringsFile; // the file s_strings was read from

	// Whether the player has rated the game; kept in the save folder
	public static bool AlreadyRated
	{
		get
		{
			string path = SettingsPath;
			if( !File.Exists( path ) )
			{
				return false;
			}
			foreach( string line in File.ReadAllLines( path ) )
			{
				string[] tokens = line.Split( '=' );
				bool rated;
				if( tokens.Length == 2 && tokens[ 0 ] == m_alreadyRatedKey && bool.TryParse( tokens[ 1 ], out rated ) )
				{
					return rated;
				}
			}
			return false;
		}
		set
		{
			Directory.CreateDirectory( Application.persistentDataPath );
			File.WriteAllText( SettingsPath, m_alreadyRatedKey + "=" + value + "\n" );
		}
	}

	// How many times the rating prompt would have shown
	public static int RatingPromptsShown { get; private set; }

	// The library's string for the key; the key itself if there is none
	public static string GetString( string key )
	{
		string path = Application.dataPath + Path.DirectorySeparatorChar + m_stringsPath;
		if( s_strings == null || s_stringsFile != path )
		{
			ReadStrings( path );
		}

		string value;
		if( key != null && s_strings.TryGetValue( key, out value ) )
		{
			return value;
		}
		Debug.LogWarning( "BFGLib: no string for key \"" + key + "\"" );
		return key;
	}

	// A good moment to ask the player for a rating
	public static void RatingOpportunity()
	{
		if( AlreadyRated )
		{
			Debug.Log( "BFGLib: rating opportunity, but the player has already rated" );
			return;
		}
		RatingPromptsShown++;
		Debug.Log( "BFGLib: rating opportunity, the rating prompt would show now" );
	}

	private static string SettingsPath
	{
		get { return Path.Combine( Application.persistentDataPath, m_settingsFile ); }
	}

	private static void ReadStrings( string path )
	{
		s_strings = new Dictionary<string, string>();
		s_stringsFile = path;

		if( !File.Exists( path ) )
		{
			Debug.LogWarning( "BFGLib: could not find " + path );
			return;
		}

		foreach( string line in File.ReadAllLines( path ) )
		{
			string[] tokens = line.Split( new char[] { '\t' }, 2 );
			if( tokens.Length < 2 )
			{
				continue;
			}
			s_strings[ tokens[ 0 ] ] = tokens[ 1 ];
		}
	}
}
