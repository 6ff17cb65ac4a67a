/*
 * Models one challenge in a graph whose completion follows state variables. Each completer
 * subscribes the node to its variable, and OnStateChange recomputes Complete as true only when
 * every bool is set and every int meets its threshold. AddPrerequisite keeps prerequisite and
 * child links in step, so the graph can be searched forwards or backwards for the next playable
 * node. ForceComplete writes the completer variables, prerequisites first, and relies on the
 * notifications that follow to update Complete.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeNode : IStateListener
{

	public ChallengeNode( string name )
	{
		Name = name;

		m_completionBools = new List<StateBool>();
		m_completionInts = new List<StateInt>();

		m_prerequisites = new List<ChallengeNode>();
		m_children = new List<ChallengeNode>();
	}

	#region Properties

	public string Name { get; private set; }

	public string Location { get; set; }

	public string Hint { get { return LocalText.Get(HintKey); } }
	public string HintKey { set; protected get; }
	public bool Complete { get; private set; }

	public List<ChallengeNode> Prerequisites { get { return m_prerequisites; } }
	public List<ChallengeNode> Children { get { return m_children; } }

	public List<string> Vars
	{
		get
		{
			List<string> rtv = new List<string>();
			foreach( StateBool b in m_completionBools )
			{
				rtv.Add( b.VarName );
			}
			foreach( StateInt i in m_completionInts )
			{
				rtv.Add( i.VarName );
			}
			return rtv;
		}
	}

	#endregion

	#region Public Functions

	/// <summary>
	/// Links both directions so that forward and backward searches can walk the graph; nothing
	/// checks for an existing link, so adding the same prerequisite twice lists it twice on both
	/// sides.
	/// </summary>
	public void AddPrerequisite( ChallengeNode n )
	{
		n.m_children.Add( this );
		m_prerequisites.Add( n );
	}

	/// <summary>
	/// StateManager.Subscribe does nothing before StateManager is loaded, so completers added
	/// earlier never trigger OnStateChange for this node.
	/// </summary>
	public void AddCompleter( StateBool sb )
	{
		m_completionBools.Add( sb );
		StateManager.Subscribe( sb.VarName, this );
	}

	public void AddCompleter( StateInt si )
	{
		m_completionInts.Add( si );
		StateManager.Subscribe( si.VarName, this );
	}

	public bool PrerequisitesComplete()
	{
		return ! m_prerequisites.Exists( ( ChallengeNode n ) => { return ( !n.Complete ); } );
	}

	/// <summary>
	/// With no completers the result is true; Complete changes only here, so it lags behind
	/// variable changes made during a StateManager batch.
	/// </summary>
	public void OnStateChange()
	{
		// we should never listen to an unloaded statemanager.
		bool complete = true;

		foreach( StateBool b in m_completionBools )
		{
			if( ! b.IsTrue )
			{
				complete = false;
				break;
			}
		}

		foreach( StateInt i in m_completionInts )
		{
			if( ! i.IsTrue )
			{
				complete = false;
				break;
			}
		}

		if( complete != Complete )
		{
			Complete = complete;
		}
	}

	/// <summary>
	/// Depth-first search through the children, in list order, for the first incomplete node whose
	/// prerequisites are all complete. For example, if A is complete and its child B is incomplete
	/// with A as its only prerequisite, A returns B; an incomplete node with an incomplete
	/// prerequisite returns null.
	/// </summary>
	public ChallengeNode GetForwardsChallenge()
	{
		if( ! Complete )
		{
			if( PrerequisitesComplete() )
			{
				return this;
			}
		}
		else
		{
			foreach( ChallengeNode n in m_children )
			{
				ChallengeNode ch = n.GetForwardsChallenge();
				if( ch != null )
				{
					return ch;
				}
			}
		}

		return null;
	}

	public ChallengeNode GetBackwardsChallenge()
	{
		if( ! Complete )
		{
			if( PrerequisitesComplete() )
			{
				return this;
			}
			else
			{
				foreach( ChallengeNode n in m_prerequisites )
				{
					ChallengeNode ch = n.GetBackwardsChallenge();
					if( ch != null )
					{
						return ch;
					}
				}
			}
		}

		return null;
	}

	public void ForceComplete()
	{
		// we cannot complete this node before its prereqs!
		if( ! Complete )
		{
			foreach( ChallengeNode n in Prerequisites )
			{
				n.ForceComplete();
			}

			foreach( StateBool b in m_completionBools )
			{
				StateManager.Set( b.VarName, true );
			}

			foreach( StateInt i in m_completionInts )
			{
				// Each int is set to exactly its threshold, the lowest value for which
				// StateInt.IsTrue holds.
				StateManager.Set( i.VarName, i.MeetOrExceed );
			}
		}
	}

	#endregion

	#region private members

	private List<StateBool> m_completionBools;
	private List<StateInt> m_completionInts;
	private List<ChallengeNode> m_prerequisites;
	private List<ChallengeNode> m_children;

	#endregion
}
