/*
 * Names an integer state variable with a threshold. IsTrue holds when StateManager's current value
 * is at least that threshold; a missing variable reads as 0, so a threshold of 0 or less passes.
 */
using UnityEngine;

[System.Serializable]
public class StateInt
{
	public string m_varName;
	public int m_value;
	public int m_setToValue;
	public SetIntMode m_mode;

	public StateInt( string varName, int val )
	{
		VarName = varName;
		MeetOrExceed = val;
	}

	public string VarName { get { return m_varName; } private set { m_varName = value; } }
	public int MeetOrExceed { get { return m_value; } private set { m_value = value; } }
	public SetIntMode Mode { get { return m_mode; } set { m_mode = value; } }
	public int SetToValue { get { return m_setToValue; } set { m_setToValue = value; } }
	public bool IsTrue { get { return StateManager.GetInt( VarName ) >= MeetOrExceed; } }

	/// <summary>
	/// Expects exactly a name and a value separated by one space. "score 5" gives threshold 5,
	/// while "score  5" splits into three tokens and, like a non-integer value, logs an error and
	/// returns null.
	/// </summary>
	public static StateInt Parse( string s )
	{
		string[] tokens = s.TrimEnd( '\r', '\n' ).Trim().Split( ' ' );
		if( tokens.Length == 2 )
		{
			int val;
			if( int.TryParse( tokens[1], out val ) )
			{
				return new StateInt( tokens[0], val );
			}
			Debug.LogError( "Could not parse '" + s + "' into a StateInt" );
			return null;
		}
		Debug.LogError( "Could not parse '" + s + "' into a StateInt" );
		return null;
	}
}
