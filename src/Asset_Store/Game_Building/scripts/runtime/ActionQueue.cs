using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An actionqueue tells the game what to do, one action after another.
/// </summary>
[AddComponentMenu("Game Building/Action Queue")]
public class ActionQueue : MonoBehaviour, ISkippable
{
	/// <summary>
	/// An actionqueue is just a glorified array of actions.
	/// </summary>
	public Action[] m_actions;
	
	/// <summary>
	/// Lockouts prevent the player from using the menus while the action queue is running.
	/// </summary>
	public bool m_lockout;
	
	/// <summary>
	/// Skippable queues can be skipped by the player.
	/// </summary>
	public bool m_skippable;
	
	public string m_error = string.Empty;
	
	/// <summary>
	/// Some ActionQueues need to be Critical before they can start.
	/// All Critical-Requiring ActionQueues must be the same object.
	/// </summary>
	public bool m_requiresCritical;
	/// <summary>
	/// The one queue holding Critical, shared by all instances. Only MakeCritical sets it. Cleanup
	/// clears it, and so does starting an action that removes Critical.
	/// </summary>
	private static ActionQueue m_criticalQueue;
	
	/// <summary>
	/// Index of the action currently playing.
	/// </summary>
	private int m_currentAction;
	
	/// <summary>
	/// True while the queue is running.
	/// </summary>
	private bool m_isPlaying;
	
	/// <summary>
	/// True while this queue is registered with the SkipManager.
	/// </summary>
	private bool m_registeredSkippable;
	
	public bool RequiresCritical
	{
		get { return m_requiresCritical; }
	}
	
	public bool IsCritical
	{
		get { return m_criticalQueue == this;  }
	}
	
	/// <summary>
	/// Runs the ActionQueue.
	/// </summary>
	public Coroutine StartActionQueue()
	{
		return StartCoroutine(_StartActionQueue());
	}
	
	/// <summary>
	/// Refuses to run if Critical is required but not held. Registration and lockout happen before
	/// the first action so that Cleanup's removals balance them.
	/// </summary>
	protected IEnumerator _StartActionQueue()
	{	
		/// Sanity check.
		if (m_requiresCritical && m_criticalQueue != this)
		{
			Debug.LogError("Critical-Requiring Action Queue " + name + " started without being Critical. Aborting.");
			yield break;
		}
		
		
		/// Because of conditional branching, there's no guarantee that we'll ever play
		/// all the actions in the array.  We need to keep track of where we are and cleanup
		/// if someone skips or loads the next scene.
		m_isPlaying = true;
			
		/// handle skippable stuff
		if (m_skippable)
		{
			SkipManager.AddSkippable(this);
			m_registeredSkippable = true;
		}
		
		/// handle lockout stuff
		if (m_lockout)
		{
			SkippableLockout.Add();
		}
		
		/// loop throgh actions
		m_currentAction = 0;	
		// m_isPlaying also ends the loop, because Skip clears it through Cleanup and OnDisable
		// clears it directly.
		while (m_currentAction < m_actions.Length && m_isPlaying)
		{
			Coroutine runningAction = m_actions[m_currentAction].StartAction();
			// Critical is dropped as soon as a removing action starts, before the queue waits on
			// it.
			if (m_actions[m_currentAction].RemovesCritical && IsCritical)
				m_criticalQueue = null;
			
			// A non-waiting action keeps running alongside the later actions, even after the loop
			// ends.
			if (m_actions[m_currentAction].Waits)
				yield return runningAction;
			++m_currentAction;
		}
		
		/// Cleanup
		if (m_isPlaying)
		{
			Cleanup();
		}
	}
	
	/// <summary>
	/// Skips the action queue.
	/// </summary>
	public void Skip()
	{
		if (m_isPlaying)
		{
			// Actions already finished get SkipPostPlay, the current one gets SkipWhilePlaying,
			// and unstarted ones get Skip, with the same Critical release as the run loop.
			for (int i = 0; i < m_currentAction; ++i)
			{
				m_actions[i].SkipPostPlay();
			}
			m_actions[m_currentAction].SkipWhilePlaying();
			for (int i = m_currentAction + 1; i < m_actions.Length; ++i)
			{
				m_actions[i].Skip();
				if (m_actions[i].RemovesCritical && IsCritical)
					m_criticalQueue = null;
			}
		}
		
		/// if not playing, this is probably a start-time skip.
		/// do what the action would be if it were started, then post-skip all
		else
		{
			/// Sanity check.
			if (m_requiresCritical && m_criticalQueue != this)
			{
				Debug.LogError("Critical-Requiring Action Queue " + name + " started without being Critical. Aborting.");
				return;
			}
			
			// Not started yet, so every action gets Skip, which must produce the full end state
			// since SkipPostPlay will not follow.
			for (int i = 0; i < m_actions.Length; ++i)
			{
				m_actions[i].Skip();
				if (m_actions[i].RemovesCritical && IsCritical)
					m_criticalQueue = null;
			}
		}
		
		Cleanup();
	}
	
	/// <summary>
	/// Make this ActionQueue the Critical ActionQueue.
	/// </summary>
	public void MakeCritical()
	{
		m_criticalQueue = this;
	}
	
	/// <summary>
	/// Recomputes m_requiresCritical and flags each action needing Critical after an earlier action
	/// removed it. Example: [Move to Node, Set State Vars] flags Set State Vars as removed by Move
	/// to Node.
	/// </summary>
	public void CheckRequiresCritical()
	{
		/// just for debugging.
		bool old = m_requiresCritical;
		
		Action critRemover = null;
		m_requiresCritical = false;
		m_error = string.Empty;
		foreach (Action action in m_actions)
		{
			action.ErrorDetected = false;
			if (action.RequiresCritical || action.RecursiveRequiresCritical(new HashSet<ActionQueue>()))
			{
				m_requiresCritical = true;
				if (critRemover != null)
				{
					m_error += action.ActionName + " cannot be performed: Critical is removed by " + critRemover.ActionName + "\n";
					action.ErrorDetected = true;
				}
			}
			// The remover is recorded after the check, so an action that both requires and removes
			// Critical does not flag itself.
			if (action.RemovesCritical)
				critRemover = action;
		}
		
		
		if (!old && m_requiresCritical)
		{
			Debug.LogWarning(name + " now requires Critical.  Checking ActionQueues that Prompt this one is STRONGLY recommended.", this);
		}
	}
	
	/// <summary>
	/// visited is shared across the whole search, so a queue reached again, or through a cycle,
	/// counts as false.
	/// </summary>
	public bool RecursiveRequiresCritical(HashSet<ActionQueue> visited)
	{
		/// avoid infrec
		if (visited.Contains(this))
			return false;
		visited.Add(this);
		
		foreach (Action a in m_actions)
		{
			if (a.RequiresCritical)
				return true;
			
			if (a.RecursiveRequiresCritical(visited))
				return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Adds the action.
	/// </summary>
	/// <param name='actionType'>
	/// Action type.
	/// </param>
	public Action AddAction(System.Type actionType)
	{
		// The array grows by one each call. The new component goes on this GameObject and is
		// appended last.
		Action[] newActions = new Action[m_actions.Length + 1];	
		for (int i = 0; i < newActions.Length - 1; ++i)
		{
			newActions[i] = m_actions[i];
		}
		Action newAction = gameObject.AddComponent(actionType) as Action;
		newActions[newActions.Length - 1] = newAction;
		m_actions = newActions;
		
		return newAction;
	}
	
	/// <summary>
	/// Cleanup this instance.
	/// </summary>
	protected void Cleanup()
	{
		/// remove lockout
		if (m_lockout && m_isPlaying)
		{
			SkippableLockout.Subtract();
		}
		
		/// remove skippable
		if (m_skippable)
		{
			SkipManager.RemoveSkippable(this);
			m_registeredSkippable = false;
		}
		
		/// rewind any animations that this queue created
		for (int i = m_actions.Length - 1; i >= 0; --i)
		{
			PlayAnimationAction p = m_actions[i] as PlayAnimationAction;
			if (p != null)
			{
				p.m_animation.Play();
				p.m_animation.Rewind();
				p.m_animation.Sample();
				p.m_animation.Stop();
			}
		}
		
		/// reset state
		m_isPlaying = false;
		m_currentAction = 0;
		
		/// do stuff to any critical
		if (m_criticalQueue == this) 
		{
			m_criticalQueue = null;
			/// save when a Critical ActionQueue is done.
			if (ProfileManager.CurrentProfile != null)
			{
				Debug.Log("Post AQ Saving! " + name);
				ProfileManager.CurrentProfile.Save();
			}
		}		
	}
	
	/// <summary>
	/// Disabled mid-run: releases the lockout and the SkipManager registration, but does not clear
	/// Critical or rewind animations.
	/// </summary>
	protected void OnDisable()
	{
		if (m_isPlaying && m_lockout)
		{
			if (m_criticalQueue == this)
			{
				Debug.LogWarning("Left node during Critical ActionQueue " + name + "! Something might've broke!");
			}
			SkippableLockout.Subtract();
		}
		m_isPlaying = false;

		if (m_registeredSkippable)
		{
			Debug.LogWarning("Skippable ActionQueue " + name + "  did not get a chance to clean up after itself");
			SkipManager.RemoveSkippable(this);
			m_registeredSkippable = false;
		}
	}
	
	/// <summary>
	/// Resets this instance when first added.
	/// </summary>
	protected void Reset()
	{
		// Starts with an empty array so AddAction and the run loop always have one to read.
		m_actions = new Action[0];
	}
}
