// Stand-in for Big Fish Games' BFGLib plug-in: its string table and its rating prompt. This
// stand-in shows no prompt and reaches no store. GetString reads the library's strings from
// BFGLib/strings.txt in the data folder (lines "key<TAB>value"); RatingOpportunity counts and logs
// that the rating prompt would show, unless the player has already rated.
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public static class BFGLib
{
	private const string m_stringsPath = "BFGLib/strings.txt";

	private static Dictionary<string, string> s_strings;
	private static string s_stringsFile; // the file s_strings was read from

	public static bool AlreadyRated { get; set; }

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
