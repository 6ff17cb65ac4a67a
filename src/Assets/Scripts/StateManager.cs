/*
 * Holds every named game-state variable in three static dictionaries, one per type, and notifies
 * listeners when a value changes. LoadStateVariables must run first: it reads tab-separated name
 * and type definitions, creates each variable with a default, resets listener bookkeeping and sets
 * Loaded, without which lookups and subscriptions are refused. Set notifies subscribers only on an
 * actual change, and StartBatching and EndBatching gather listeners so that each is called once
 * per batch. As profile data, it saves the variables as name-tab-value lines and restores them by
 * resetting everything, then loading those lines.
 */
using UnityEngine;
using System.Collections.Generic;

public class StateManager : MonoBehaviour, IProfileData
{
	static Dictionary<string, bool> m_bools;
	static Dictionary<string, int> m_ints;
	static Dictionary<string, string> m_strings;

	static Dictionary<string, List<IStateListener>> m_listeners;
	static bool m_delaySubscriptionModifications; // used if we call Unsubscribe/Subscribe from within NotifyListeners
	struct SubscriberInfo
	{
		public SubscriberInfo( string v, IStateListener s )
		{
			varName = v;
			subscriber = s;
		}
		
		public string varName;
		public IStateListener subscriber;
	}
	/// <summary>
	/// Subscribe and Unsubscribe calls made while listeners are being notified are queued here and
	/// applied by the outermost NotifySubscribers once its loop is done.
	/// </summary>
	static List<SubscriberInfo> m_delayedSubscribers;
	static List<SubscriberInfo> m_delayedUnsubscribers;

	static StateVarHierarchyNode m_hierarchyRoot;

	static bool m_batchNotifications;
	/// <summary>
	/// A set, so a listener reached through several changed variables during a batch is still
	/// called only once by EndBatching.
	/// </summary>
	static HashSet<IStateListener> m_batchedListeners;

	public static bool Loaded { get; private set; }

	public static StateVarHierarchyNode Root { get { return m_hierarchyRoot; } }

	#region Interface



	/// <summary>
	/// Returns false and logs a warning, with the definitions asset as the log context, when
	/// nothing is loaded or the name is not a bool variable; the int and string getters fall back
	/// to 0 and an empty string in the same way.
	/// </summary>
	public static bool GetBool( string varName )
	{
		if( Loaded && m_bools.ContainsKey( varName ) )
		{
			return m_bools[ varName ];
		}
		Debug.LogWarning( "Cannot get boolean statevar \"" + varName + "\" as it does not exist", m_stateVariablesAsset );
		return false;
	}

	public static int GetInt( string varName )
	{
		if( Loaded && m_ints.ContainsKey( varName ) )
		{
			return m_ints[ varName ];
		}

		Debug.LogWarning( "Cannot get integer statevar \"" + varName + "\" as it does not exist", m_stateVariablesAsset );
		return 0;
	}

	public static string GetString( string varName )
	{
		if( Loaded && m_strings.ContainsKey( varName ) )
		{
			return m_strings[ varName ];
		}
		Debug.LogWarning( "Cannot get string statevar \"" + varName + "\" as it does not exist", m_stateVariablesAsset );
		return string.Empty;
	}

	/// <summary>
	/// Only a real change notifies: setting a stored value to what it already holds does nothing.
	/// An unknown name, or a name of another type, only logs a warning, so no variable is created
	/// here.
	/// </summary>
	public static void Set( string varName, bool value )
	{
		if( Loaded && m_bools.ContainsKey( varName ) )
		{
			bool startVal = m_bools[ varName ];
			if( startVal != value )
			{
				m_bools[ varName ] = value;
				NotifySubscribers( varName );
			}
		}
		else
		{
			Debug.LogWarning( "Cannot set stateVar \"" + varName + "\" to " + value + " as it does not exist", m_stateVariablesAsset );
		}
	}

	public static void Set( string varName, int value )
	{
		if( Loaded && m_ints.ContainsKey( varName ) )
		{
			int startVal = m_ints[ varName ];
			if( startVal != value )
			{
				m_ints[ varName ] = value;
				NotifySubscribers( varName );
			}
		}
		else
		{
			Debug.LogWarning( "Cannot set stateVar \"" + varName + "\" to " + value + " as it does not exist", m_stateVariablesAsset );
		}
	}

	public static void Set( string varName, string value )
	{
		if( Loaded && m_strings.ContainsKey( varName ) )
		{
			string startVal = m_strings[ varName ];
			if( startVal != value )
			{
				m_strings[ varName ] = value;
				NotifySubscribers( varName );
			}
		}
		else
		{
			Debug.LogWarning( "Cannot set stateVar \"" + varName + "\" to " + value + " as it does not exist", m_stateVariablesAsset );
		}
	}

	/// <summary>
	/// Runs inside one batch, so each listener hears once after all values return to false, 0 and
	/// empty. The keys are copied into lists first so that the dictionaries are not enumerated
	/// while Set writes to them.
	/// </summary>
	public static void ResetState()
	{
		StartBatching();

		List<string> boolKeys = new List<string>( m_bools.Keys );
		foreach( string key in boolKeys )
		{
			Set( key, false );
		}

		List<string> intKeys = new List<string>( m_ints.Keys );
		foreach( string key in intKeys )
		{
			Set( key, 0 );
		}

		List<string> stringKeys = new List<string>( m_strings.Keys );
		foreach( string key in stringKeys )
		{
			Set( key, string.Empty );
		}

		EndBatching();
	}

	public static bool Loading { get; private set; }

	public static bool Contains( string varName )
	{
		return Loaded && ( m_bools.ContainsKey( varName ) || m_ints.ContainsKey( varName ) || m_strings.ContainsKey( varName ) );
	}

	/// <summary>
	/// Each line is a name, a tab, then a value; the dictionary that already holds the name decides
	/// how the value is parsed. For example, "True" on a bool line sets true, while "abc" on an int
	/// line only logs a warning, and names not defined by LoadStateVariables are skipped.
	/// </summary>
	public static void LoadStateArray( string[] stateStrings )
	{
		Loading = true;
		StartBatching();

		HashSet<string> setKeys = new HashSet<string>();

		foreach( string ss in stateStrings )
		{
			string[] tokens = ss.Split( '\t' );

			if( tokens.Length < 2 )
			{
				Debug.LogWarning( ss + " lacks a value and could not be loaded." );
				continue;
			}

			if( m_bools.ContainsKey( tokens[0] ) )
			{
				bool val;
				if( bool.TryParse( tokens[ 1 ], out val ) )
				{
					Set( tokens[ 0 ], val );
					setKeys.Add( tokens[ 0 ] );
				}
				else
				{
					Debug.LogWarning( "StateVar " + tokens[ 0 ] + " could not have saved value " + tokens[ 1 ] + " parsed as bool" );
				}
			}
			else if( m_ints.ContainsKey( tokens[ 0 ] ) )
			{
				int val;
				if( int.TryParse( tokens[ 1 ], out val ) )
				{
					Set( tokens[ 0 ], val );
					setKeys.Add( tokens[ 0 ] );
				}
				else
				{
					Debug.LogWarning( "StateVar " + tokens[ 0 ] + " could not have saved value " + tokens[ 1 ] + " parsed as int" );
				}
			}
			else if( m_strings.ContainsKey( tokens[ 0 ] ) )
			{
				Set( tokens[ 0 ], tokens[ 1 ] );
				setKeys.Add( tokens[ 0 ] );
			}
			else
			{
				Debug.LogWarning( "The state variable " + tokens[ 0 ] + " was not found" );
			}
		}

		// The batch ends while Loading is still true, so listeners run before Loading drops back
		// to false.
		EndBatching();
		Loading = false;

		// An empty array is treated as a fresh profile and gets OneTimeSetup instead of warnings
		// about every variable left unset.
		if( stateStrings.Length > 0 )
		{
			foreach( string key in m_bools.Keys )
			{
				if( ! setKeys.Contains( key ) )
				{
					Debug.LogWarning( "The state variable " + key + " was not set on load" );
				}
			}

			foreach( string key in m_ints.Keys )
			{
				if( ! setKeys.Contains( key ) )
				{
					Debug.LogWarning( "The state variable " + key + " was not set on load" );
				}
			}

			foreach( string key in m_strings.Keys )
			{
				if( ! setKeys.Contains( key ) )
				{
					Debug.LogWarning( "The state variable " + key + " was not set on load" );
				}
			}
		}
		else
		{
			OneTimeSetup();
		}
	}

	public static string[] GetStateArray()
	{
		// Writes bools, then ints, then strings, each as a name, a tab and a value; bools print as
		// True or False, which bool.TryParse in LoadStateArray reads back.
		string[] stateStrings = new string[ m_bools.Count + m_ints.Count + m_strings.Count ];
		int ssIndex = 0;

		foreach( string key in m_bools.Keys )
		{
			stateStrings[ ssIndex ] = key + "\t" + m_bools[ key ];
			++ssIndex;
		}

		foreach( string key in m_ints.Keys )
		{
			stateStrings[ ssIndex ] = key + "\t" + m_ints[ key ];
			++ssIndex;
		}

		foreach( string key in m_strings.Keys )
		{
			stateStrings[ ssIndex ] = key + "\t" + m_strings[ key ];
			++ssIndex;
		}

		return stateStrings;
	}

	/// <summary>
	/// This should only be invoked in the actual load of game state.
	/// In-editor tools that need state vars should allow them to be added and removed.
	/// </summary>
	public static void LoadStateVariables( TextAsset definitions )
	{
		// Replaces every dictionary, including the listeners and queued subscriptions, so existing
		// subscribers are dropped and must subscribe again. Each line is a name, a tab, then INT,
		// STRING or BOOL; the split removes blank lines, a repeated name of the same type is
		// simply overwritten, and an unknown type logs a warning.
		m_stateVariablesAsset = definitions;

		m_bools = new Dictionary<string, bool>();
		m_ints = new Dictionary<string, int>();
		m_strings = new Dictionary<string, string>();
		m_listeners = new Dictionary<string, List<IStateListener>>();
		m_delayedSubscribers = new List<SubscriberInfo>();
		m_delayedUnsubscribers = new List<SubscriberInfo>();

		string[] lines = definitions.text.Split( new string[]{ "\r\n", "\r", "\n" }, System.StringSplitOptions.RemoveEmptyEntries );
		foreach( string line in lines )
		{
			string[] tokens = line.Split( '\t' );

			// ensure we have toks
			if( tokens.Length < 2 )
			{
				Debug.LogWarning( "Improperly formatted state var: " + line );
				continue;
			}
			switch( tokens[ 1 ] )
			{
				case "INT":
					m_ints[ tokens[ 0 ] ] = 0;
					break;
				case "STRING":
					m_strings[ tokens[ 0 ] ] = string.Empty;
					break;
				case "BOOL":
					m_bools[ tokens[ 0 ] ] = false;
					break;
				default:
					Debug.LogWarning( "Could not parse state var type \"" + tokens[ 1 ] + "\"" );
					break;
			}
		}

		Loaded = true;
	}

	public static void OneTimeSetup()
	{
		// The int overload of Random.Range excludes its maximum, so the value lies between 0 and
		// 31999; it is stored only if profile_hoSeed is defined as an INT.
		Set( "profile_hoSeed", Random.Range( 0, 32000 ) );
	}

	/// <summary>
	/// Ignored before loading; a listener already on the list is not added twice, and calls made
	/// during a notification are queued.
	/// </summary>
	public static void Subscribe( string variable, IStateListener subscriber )
	{
		if( ! Loaded )
		{
			return;
		}

		if( ! m_delaySubscriptionModifications )
		{
			if( ! m_listeners.ContainsKey( variable ) )
			{
				m_listeners[ variable ] = new List<IStateListener>();
			}

			if( ! m_listeners[ variable ].Contains( subscriber ) )
			{
				m_listeners[ variable ].Add( subscriber );
			}
		}
		else // we're already iterating through; postpone this subscription
		{
			m_delayedSubscribers.Add( new SubscriberInfo( variable, subscriber ) );
		}
	}

	public static void Unsubscribe( string variable, IStateListener unsubscriber )
	{
		if( ! Loaded )
		{
			return;
		}

		if( ! m_delaySubscriptionModifications )
		{
			if( m_listeners.ContainsKey( variable ) )
			{
				m_listeners[ variable ].Remove( unsubscriber );
			}
		}
		else
		{
			m_delayedUnsubscribers.Add( new SubscriberInfo( variable, unsubscriber ) );
		}
	}

	/// <summary>
	/// Batches cannot nest: a second call only logs an error and keeps the existing set, and the
	/// first EndBatching then ends the batch.
	/// </summary>
	public static void StartBatching()
	{
		if( m_batchNotifications )
		{
			Debug.LogError( "Cannot nest batches" );
			return;
		}
		m_batchNotifications = true;
		m_batchedListeners = new HashSet<IStateListener>();
	}

	/// <summary>
	/// The set is copied and cleared before any callback, and batching is already off, so changes
	/// made by a listener notify at once. For example, ResetState clears three variables that one
	/// node watches, yet the node gets a single OnStateChange here.
	/// </summary>
	public static void EndBatching()
	{
		m_batchNotifications = false;

		IStateListener[] listeners = new IStateListener[m_batchedListeners.Count];
		m_batchedListeners.CopyTo( listeners );
		m_batchedListeners.Clear();
		foreach( IStateListener l in listeners )
		{
			l.OnStateChange();
		}
	}

	/// <summary>
	/// Outside the editor it warns but still answers, checking bools, ints and strings in that
	/// order.
	/// </summary>
	public static StateVarType GetTypeOf( string varName )
	{
		if( ! Loaded )
		{
			Debug.LogError( "Could not GetTypeOf " + varName + ": StateManager not loaded" );
			return StateVarType.Unknown;
		}

		// too slow, shouldn't call at runtime
		if( ! Application.isEditor )
		{
			Debug.LogWarning( "Should not GetTypeOf vars at runtime" );
		}

		if( m_bools.ContainsKey( varName ) ) return StateVarType.Bool;
		if( m_ints.ContainsKey( varName ) ) return StateVarType.Int;
		if( m_strings.ContainsKey( varName ) ) return StateVarType.String;

		return StateVarType.Unknown;
	}

	public static Dictionary<string, bool>.KeyCollection GetBoolKeys() { return m_bools.Keys; }
	public static Dictionary<string, int>.KeyCollection GetIntKeys() { return m_ints.Keys; }
	public static Dictionary<string, string>.KeyCollection GetStringKeys() { return m_strings.Keys; }
	#endregion

	#region Private Members

	static TextAsset m_stateVariablesAsset;

	/// <summary>
	/// The delay flag is switched on around the loop, so a listener that subscribes or unsubscribes
	/// does not change the list being enumerated; the previous flag is restored afterwards. Queued
	/// unsubscribes are applied before queued subscribes, so a listener that both unsubscribes and
	/// subscribes the same variable during one notification ends up subscribed.
	/// </summary>
	private static void NotifySubscribers( string varName )
	{
		if( ! Loaded )
		{
			return;
		}

		// a listener may set another variable: only the outermost notification applies the delayed changes
		bool nested = m_delaySubscriptionModifications;
		m_delaySubscriptionModifications = true;
		if( m_listeners.ContainsKey( varName ) )
		{
			foreach( IStateListener listener in m_listeners[ varName ] )
			{
				if( m_batchNotifications )
				{
					m_batchedListeners.Add( listener );
				}
				else
				{
					listener.OnStateChange();
				}
			}
		}
		m_delaySubscriptionModifications = nested;
		if( nested )
		{
			return;
		}

		foreach( SubscriberInfo info in m_delayedUnsubscribers )
		{
			Unsubscribe( info.varName, info.subscriber );
		}
		m_delayedUnsubscribers.Clear();

		foreach( SubscriberInfo info in m_delayedSubscribers )
		{
			Subscribe( info.varName, info.subscriber );
		}
		m_delayedSubscribers.Clear();
	}

	/// <summary>
	/// Marks any previous tree invalid, then rebuilds it by splitting every name on underscores.
	/// For example, profile_hoSeed becomes a "profile" node holding a real-variable leaf "hoSeed"
	/// whose full name is "_profile_hoSeed", because the root's full name is empty.
	/// </summary>
	private static void BuildHierarchy()
	{
		if( m_hierarchyRoot != null )
		{
			m_hierarchyRoot.Invalidate();
		}

		m_hierarchyRoot = new StateVarHierarchyNode( "State Variables", string.Empty );

		foreach( string k in m_bools.Keys )
		{
			m_hierarchyRoot.Add( k );
		}
		foreach( string k in m_ints.Keys )
		{
			m_hierarchyRoot.Add( k );
		}
		foreach( string k in m_strings.Keys )
		{
			m_hierarchyRoot.Add( k );
		}
	}
	#endregion

	#region IProfileData
	public string FileName { get { return "vars"; } }

	protected void Awake()
	{
		UserProfile.RegisterData( this );
	}

	public string[] SaveToStrings()
	{
		return GetStateArray();
	}

	/// <summary>
	/// Resetting first returns variables absent from the saved lines to their defaults instead of
	/// keeping earlier values. The reset and the load are separate batches, so a listener can be
	/// called once for each.
	/// </summary>
	public void LoadFromStrings( string[] strings )
	{
		ResetState();
		LoadStateArray( strings );
	}
	#endregion

}
