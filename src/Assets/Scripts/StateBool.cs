/*
 * Names a boolean state variable whose IsTrue reads the live value from StateManager, giving false
 * with a warning when the name is missing or nothing is loaded. Parse strips line breaks and
 * surrounding whitespace from a line to get the name.
 */
using UnityEngine;

[System.Serializable]
public class StateBool
{
	public SetBoolMode m_mode;
	public string m_varName = string.Empty;

	public StateBool( string varName )
	{
		VarName = varName;
	}

	public string VarName { get { return m_varName; } private set { m_varName = value; } }
	public bool IsTrue { get { return StateManager.GetBool( VarName ); } }
	public SetBoolMode Mode { get { return m_mode; } set { m_mode = value; } }

	public static StateBool Parse( string s )
	{
		string varName = s.TrimEnd( '\r', '\n' ).Trim();
		return new StateBool( varName );
	}

	/// <summary>
	/// Draws the name followed by a yellow "?" box when no variables are loaded, or by a red "!"
	/// box when the name is not defined.
	/// </summary>
	public virtual void DrawInspector()
	{
		GUILayout.Label( VarName );
		if( ! StateManager.Loaded )
		{
			GUI.color = Color.yellow;
			GUILayout.Box( "?", GUILayout.Width( 12 ) );
			GUI.color = Color.white;
		}
		else if( ! StateManager.Contains( VarName ) )
		{
			GUI.color = Color.red;
			GUILayout.Box( "!", GUILayout.Width( 12 ) );
			GUI.color = Color.white;
		}
	}
}
