using UnityEngine;
using System;

/// <summary>
/// Launches an action queue. Plays it straight off if 
/// possible, but otherwise waits for an inventory item to be
/// clicked first.
/// </summary>
[AddComponentMenu("Game Building/Click Launcher")]
[RequireComponent(typeof(MetaState))]
public class ClickLauncher : MonoBehaviour
{
	/// <summary>
	/// The sets of info corresponding to each meta-state.
	/// </summary>
	public LaunchInfo[] m_queues = new LaunchInfo[0];
	
	//--------------------------Editor Methods-----------------------------------

	/// <summary>
	/// Invoked in the editor when the object is reset.
	/// Guarantees the existence and sizing of the info array.
	/// </summary>
	protected void Reset()
	{
		// Clearing first means Reset discards every queue already assigned. The sync then creates
		// a blank entry for each state.
		m_queues = new LaunchInfo[0];
		SyncToMetaState(GetComponent<MetaState>());
		
		// Make sure there's a collider on this thing.
		if(GetComponent<Collider>() == null)
		{
			// A BoxCollider is added only when no collider of any kind exists.
			gameObject.AddComponent<BoxCollider>();
		}
	}
	
	//------------------------Callback References--------------------------------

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
		
		// If there's no action queue and no item click
		// launcher that wants one, set on ignore.
		if(m_queues[obj.State].actionQueue == null &&
			!Array.Exists(
				GetComponents<ItemClickLauncher>(),
				icl => icl.LaunchesInState(obj.State)))
		{
			Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
		}
		else
		{
			Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
		}
	}
	
	//--------------------------Utility and Accessors---------------------------------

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
			// Entries are matched by state id, not index, so inserting or reordering states keeps
			// each queue with its state. Example: ids [0, 2] become [0, 5, 2]; id 2's queue moves
			// from index 1 to 2 and id 5 gets a blank entry. Entries for ids that no longer exist
			// are dropped.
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
	/// Sets up the event-driven launch. Invoked by players clicking
	/// on buttons when there are no item-click launchers, states
	/// that would have 'picked up' the click.
	/// </summary>
	/// <param name="point">
	/// A <see cref="Vector2"/>, the place where the mouse went up.
	/// </param>
	public void OnInputUp(Vector2 point)
	{
		// There is no bounds check, so the array must be synced with the MetaState's state count.
		ActionQueue actionQueue = m_queues[GetComponent<MetaState>().State].actionQueue;
		if(actionQueue != null)
		{
			actionQueue.MakeCritical();
			actionQueue.StartActionQueue();
		}
	}
}
