using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ItemClickLauncher: A component for setting up object-dependent
/// click-to-start behavior.
/// Must be used with a ClickLauncher object.
/// </summary>
[AddComponentMenu("Game Building/Item Click Launcher")]
[RequireComponent(typeof(ClickLauncher))]
public class ItemClickLauncher : ItemUser
{
	/// <summary>
	/// A reference to the item this component
	/// will launch an action queue for.
	/// </summary>
	public InventoryItem m_item;
	
	/// <summary>
	/// The action queue I launch when I take the right
	/// item from the inventory.
	/// </summary>
	public ActionQueue m_actionQueue;
	
	/// <summary>
	/// Whether I launch the action queue, per
	/// meta-state.
	/// </summary>
	public LinkedBool[] m_info = new LinkedBool[0];
	
	//---------------------------Editor Methods------------------------------

	/// <summary>
	/// Invoked in the editor when the object is reset.
	/// Guarantees the existence and sizing of the info array.
	/// </summary>
	protected void Reset()
	{
		// Clearing first discards earlier flags. The sync then creates one false entry per state.
		m_info = new LinkedBool[0];
		SyncToMetaState(GetComponent<MetaState>());
	}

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
		if(obj.State >= m_info.Length)
		{
			Debug.LogWarning(name + " lacks info for state " + obj.State + ", is it synced?");
			return;
		}
	}
	
	//---------------------------Accessors----------------------------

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
		LinkedBool[] syncedInfo = new LinkedBool[ms.States.Length];
		
		// Fill in the array.
		for(int i = 0; i < ms.States.Length; i++)
		{
			// First, see if this object's info already exists,
			// and we really only needed to update.
			LinkedBool info = null;
			for(int j = 0; j < m_info.Length; j++)
			{
				if(m_info[j].msiID == ms.States[i].id)
				{
					// I have info already
					info = m_info[j];
					break;
				}
			}
			
			// If what we wound up with was null, we need to
			// generate new info.
			if(info == null)
			{
				// New states default to not launching, unlike MoveToNode and OpenZoomup, which
				// default new states to allowed.
				info = new LinkedBool();
				info.msiID = ms.States[i].id;
			}
			
			// Write in the new info for this state.
			syncedInfo[i] = info;
		}
		
		// Now that we're done, assign the new states.
		this.m_info = syncedInfo;
	}
	
	/// <summary>
	/// From the ItemUser superclass.
	/// </summary>
	/// <param name="item">
	/// A <see cref="InventoryItem"/>, the item to consider.
	/// </param>
	public override ItemUsage TryUsing(InventoryItem item)
	{
		// Ensure I have a queue, and ensure the queue
		// should be run in this state.
		if(m_actionQueue == null
			|| !LaunchesInState(GetComponent<MetaState>().State))
		{
			return ItemUsage.WrongState;
		}
		
		// Check to see if the item is right.
		if(m_item != item)
		{
			return ItemUsage.WrongItem;
		}
		
		// Time to start the ActionQueue.
		m_actionQueue.MakeCritical();
		m_actionQueue.StartActionQueue();
		return ItemUsage.Accepted;
	}
	
	/// <summary>
	/// I will launch a queue in the given state.
	/// </summary>
	/// <param name="state">
	/// A <see cref="System.Int32"/>, the meta state index.
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean"/>, whether I will launch
	/// an action queue when an item is clicked in this state.
	/// </returns>
	public bool LaunchesInState(int state)
	{
		// Out-of-range states, including those from an unsynced array, report false instead of
		// throwing.
		if(state < 0 || state >= m_info.Length)
		{
			return false;
		}
		return m_info[state].val;
	}

	/// <summary>
	/// The list of items I should assert viewability over at
	/// this moment.
	/// </summary>
	public override List<InventoryItem> DesiredItems()
	{
		List<InventoryItem> viewable = new List<InventoryItem>();
		// The item is offered only when it is set, a queue exists, the object is on an input
		// layer, and the current state launches.
		if( m_item != null &&
			m_actionQueue != null &&
			Layer.IsInputLayer(gameObject) &&
			LaunchesInState(GetComponent<MetaState>().State))
		{
			viewable.Add(m_item);
		}
		return viewable;
	}
}
