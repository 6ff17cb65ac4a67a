using System;
using UnityEngine;

/// <summary>
/// This script indicates that its object is the root of a big ol' story system
/// with special dependent values, 
/// </summary>
[AddComponentMenu("Game Building/Meta State")]
public class MetaState : MonoBehaviour, IStateListener
{
	/// <summary>
	/// A reference to the story elements that compose me.
	/// </summary>
	public MetaStateInfo[] m_states = new MetaStateInfo[1];
	
	/// <summary>
	/// The meta state, as deduced from the above dependencies.
	/// </summary>
	protected int m_state;
	
	/// <summary>
	/// Whether I've subbed myself, just to keep
	/// execution from subbing me again and inflating
	/// my reference count.
	/// </summary>
	protected bool m_initialized;
	
	//------------------------Properties-------------------------------

	/// <summary>
	/// Public accessor for m_state, which handles race conditions.
	/// </summary>
	public int State
	{
		get
		{
			// Reading State before Start runs Initialize early. That subscribes, evaluates and
			// broadcasts, so callers during Awake get an evaluated state.
			if(!m_initialized)
			{
				Initialize();
			}
			return m_state;
		}
	}
	
	/// <summary>
	/// Accessor for editor to create this thing. Only to be
	/// used in the editor: You'll know it when they hand
	/// out the raincoats.
	/// </summary>
	public MetaStateInfo[] States
	{
		get
		{
			return m_states;
		}
		
		set
		{
			m_states = value;
		}
	}

	//---------------------------Editor Methods------------------------------
	
	/// <summary>
	/// Re-initializes this set of one meta state.
	/// </summary>
	public void Reset()
	{
		m_states = new MetaStateInfo[1];
		m_states[0] = new MetaStateInfo();
		m_states[0].name = "Default";
		m_states[0].id = IssueUniqueID();
		
		SyncAll();
	}
	
	//------------------------Callback References--------------------------------

	/// <summary>
	/// A callback invoked by the StateManager when any
	/// of the state variables that I depend on are changed
	/// somewhere.
	/// </summary>
	public void OnStateChange()
	{
		// A message goes out only when the evaluated index actually changes.
		int formerState = State;
		EvaluateState();
		if(State != formerState)
		{
			// SendMessage reaches every component on this GameObject that has an OnMetaStateChange
			// method.
			SendMessage("OnMetaStateChange", this);
		}
	}
	
	//--------------------------Utility and Accessors---------------------------------
	
	/// <summary>
	/// Forces all state listener scripts on the same object as this one
	/// to sync themselves, in case the MetaStatees array has grown.
	/// </summary>
	public void SyncAll()
	{
		// Each dependent re-matches its entries by state id, so this must run after states are
		// added, removed or reordered.
		Appearance[] appearances = GetComponents<Appearance>();
		foreach(Appearance appearance in appearances)
		{
			appearance.SyncToMetaState(this);
		}
		
		ClickLauncher[] launchers = GetComponents<ClickLauncher>();
		foreach(ClickLauncher launcher in launchers)
		{
			launcher.SyncToMetaState(this);
		}

		ItemClickLauncher[] itemClicks = GetComponents<ItemClickLauncher>();
		foreach(ItemClickLauncher itemClick in itemClicks)
		{
			itemClick.SyncToMetaState(this);
		}
		
		OnStateLauncher[] stateLaunchers = GetComponents<OnStateLauncher>();
		foreach(OnStateLauncher stateLauncher in stateLaunchers)
		{
			stateLauncher.SyncToMetaState(this);
		}
		
		MoveToNode[] movers = GetComponents<MoveToNode>();
		foreach(MoveToNode mover in movers)
		{
			mover.SyncToMetaState(this);
		}
		
		OpenZoomup[] zoomups = GetComponents<OpenZoomup>();
		foreach(OpenZoomup zoomup in zoomups)
		{
			zoomup.SyncToMetaState(this);
		}
	}

	/// <summary>
	/// Locates an int free to be use as a meta state info id.
	/// </summary>
	/// <returns>
	/// A <see cref="System.Int32"/> unique to any existing
	/// MetaStateInfo on this object.
	/// </returns>
	public int IssueUniqueID()
	{
		int res = 0;
		// Returns the smallest non-negative id not in use, skipping null slots. For example, ids
		// {0, 1, 3} give 2.
		while(System.Array.Exists(States, msi => msi != null && msi.id == res))
		{
			++res;
		}
		return res;
	}

	//---------------------------Unity Methods------------------------------

	/// <summary>
	/// I register with StateManager in my 'start' rather than my
	/// 'awake' in case all my state variables were set in the editor.
	/// </summary>
	protected void Start()
	{
		Initialize();
	}
	
	/// <summary>
	/// Method purely to avoid redundant code, given the race conditions
	/// inherent in running code in Unity. Registers to listen for changes
	/// and evaluates my own current state.
	/// </summary>
	protected void Initialize()
	{
		if(!m_initialized)
		{
			// The flag is set before subscribing so that a re-entrant read of State does not run
			// this again.
			m_initialized = true;
			
			// Register for StateManager updates.
			foreach(MetaStateInfo info in m_states)
			{
				// Subscriptions come from the conditions present at this moment. Later edits to
				// m_states take effect only at the next Initialize.
				foreach(StateBool expr in info.bools)
				{
					StateManager.Subscribe(expr.VarName, this);
				}
				foreach(StateInt expr in info.ints)
				{
					StateManager.Subscribe(expr.VarName, this);
				}
			}
			
			// The state is evaluated, then broadcast unconditionally, so listeners get one
			// callback even when the state is 0.
			EvaluateState();
			
			// Broadcast the initial state, to catch listeners that were too
			// impatient to wait for this object's start.
			SendMessage("OnMetaStateChange", this);
		}
	}
	
	/// <summary>
	/// Registers again, and catches up on what changed meanwhile,
	/// when I'm reactivated after being initialized.
	/// </summary>
	protected void OnEnable()
	{
		if(m_initialized)
		{
			// OnDisable unsubscribed but left the flag set. Clearing it here forces a full
			// re-subscribe and re-evaluation. On the first enable the flag is still false, so
			// Start does the work.
			m_initialized = false;
			Initialize();
		}
	}
	
	/// <summary>
	/// Clean-out all our references, in case we get deactivated in the editor.
	/// </summary>
	protected void OnDisable()
	{
		// Unregister all references.
		foreach(MetaStateInfo info in m_states)
		{
			foreach(StateBool expr in info.bools)
			{
				StateManager.Unsubscribe(expr.VarName, this);
			}
			foreach(StateInt expr in info.ints)
			{
				StateManager.Unsubscribe(expr.VarName, this);
			}
		}
	}
	
	//------------------------Utility Functions----------------------------

	/// <summary>
	/// Run through all the states.
	/// </summary>
	private void EvaluateState()
	{
		// States are ordered. The index advances while every condition of the next state holds and
		// stops at the first state that fails. State 0's own conditions are never checked, and a
		// state with no conditions always passes. Example: with three states where state 1 fails
		// and state 2 passes, the result is 0.
		m_state = 0;
		while( m_state < m_states.Length - 1 &&
			!Array.Exists(
				m_states[m_state + 1].bools,
				expr => !expr.IsTrue) &&
			!Array.Exists(
				m_states[m_state + 1].ints,
				expr => !expr.IsTrue))
		{
			m_state++;
		}
	}
}
