using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A launcher that launches its action queue on state update AND zoomup appear.
/// If the action is critical, you will see immediate, subtle, unexplained changes
/// in the background as soon as the zoomup finishes animating.
/// 
/// At least, that's the plan.
/// </summary>
[AddComponentMenu("Game Building/On-State Launcher")]
[RequireComponent(typeof(MetaState))]
public class OnStateLauncher : MonoBehaviour
{
	/// <summary>
	/// Dictates whether this object should play this on zoomup in signal.
	/// </summary>
	public bool m_promptOnZoomupOpened;
	
	/// <summary>
	/// The sets of info corresponding to each meta-state.
	/// </summary>
	public LaunchInfo[] m_queues = new LaunchInfo[0];
	
	/// <summary>
	/// Accessor for currently selected action queue, whether
	/// purely for purposes of reading state, reporting to
	/// other systems, or predicting whether an input
	/// should be enabled.
	/// </summary>
	public ActionQueue ReadyActionQueue
	{
		get
		{
			// There is no bounds check, so the array must be synced with the MetaState or the
			// indexing throws.
			return m_queues[GetComponent<MetaState>().State].actionQueue;
		}
	}

	/// <summary>
	/// Refreshes the contents of this state machine to reflect the child objects of the
	/// given meta state component. Safe to call whether the game is running or not.
	/// Also safe to call whenever you have doubts about if this object is complete.
	/// </summary>
	/// <param name="ms">
	/// A <see cref="MetaState"/>, the state to sync this object to.
	/// </param>
	public void SyncToMetaState(MetaState ms)
	{
        // Create an empty info array of the same
		// size as the state array.
		LaunchInfo[] syncedInfo = new LaunchInfo[ms.States.Length];
		
		// Fill in the array.
		for(int i = 0; i < ms.States.Length; i++)
		{
			// First, see if this object's info already exists,
			// and we really only needed to update.
			LaunchInfo info = null;
			// Entries are matched by state id, so existing queues follow their states through
			// reordering. New states start with no queue.
			for(int j = 0; j < m_queues.Length; j++)
			{
				if(m_queues[j].msiID == ms.States[i].id)
				{
					// I have info already
					info = m_queues[j];
					break;
				}
			}
			
			// If what we wound up with was null, we need to
			// generate new info.
			if(info == null)
			{
				info = new LaunchInfo();
				info.msiID = ms.States[i].id;
			}
			
			// Write in the new info for this state.
			syncedInfo[i] = info;
		}
		
		// Now that we're done, assign the new states.
		this.m_queues = syncedInfo;
	}
	
	/// <summary>
	/// Starts the action queue for the current meta state, if there is one.
	/// </summary>
	/// <param name="criticalLaunch">
	/// A <see cref="System.Boolean"/>: whether to make the queue critical first.
	/// </param>
	/// <returns>
	/// The coroutine of the started queue, or null if there was none.
	/// </returns>
	public Coroutine Prompt(bool criticalLaunch)
	{
		ActionQueue act = m_queues[GetComponent<MetaState>().State].actionQueue;
		if(act != null)
		{
			// When criticalLaunch is false, the queue's criticality is left as it was.
			if(criticalLaunch)
			{
				Debug.Log("Making critical." + this.name);
				act.MakeCritical();
			}
			// The coroutine is returned so callers can yield on it.
			return act.StartActionQueue();
		}
		return null;
	}
	
	/// <summary>
	/// All the action queues this launcher can start, across every meta state.
	/// </summary>
	public List<ActionQueue> LaunchesQueues()
	{
		// This covers every state and skips nulls. A queue used by several states appears once per
		// state.
		List<ActionQueue> res = new List<ActionQueue>();
		foreach(LaunchInfo info in m_queues)
		{
			if(info.actionQueue != null)
			{
				res.Add(info.actionQueue);
			}
		}
		return res;
	}

	/// <summary>
	/// Invoked in the editor when the object is reset.
	/// Guarantees the existence and sizing of the info array.
	/// </summary>
	protected void Reset()
	{
		// Clearing first discards assigned queues before the sync rebuilds blank entries.
		m_queues = new LaunchInfo[0];
		SyncToMetaState(GetComponent<MetaState>());
	}
	
	/// <summary>
	/// Invokes Prompt() when this object's zoomup container
	/// lets it know it's done animating.
	/// </summary>
	protected void OnZoomupFinishedOpening()
	{
		if(m_promptOnZoomupOpened)
		{
			// Criticality follows the ready queue's own requirement. A missing queue passes false,
			// and Prompt then does nothing.
			Prompt(ReadyActionQueue ? ReadyActionQueue.RequiresCritical : false);
		}
	}

	/// <summary>
	/// Invoked by the destructible state when the destructible state
	/// machine makes a transition.
	/// </summary>
	private void OnMetaStateChange(MetaState obj)
	{
		// They should have attached me to a thing with the
		// meta state component, so let me know who's dumb
		// if they didn't.
		if(obj == null)
		{
			Debug.LogWarning(name + " cannot handle callback without MetaState component");
			return;
		}
		
		// If the state doesn't exist in my array somehow,
		// that's a bad sign.
		if(obj.State >= m_queues.Length)
		{
			Debug.LogWarning(name + " lacks info for state " + obj.State + ", is it synced?");
			return;
		}
	}
}
