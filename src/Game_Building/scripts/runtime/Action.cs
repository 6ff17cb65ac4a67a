using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An action class is a completely wizzy way to tell the game to do something.
/// </summary>
[AddComponentMenu("")]
public class Action : MonoBehaviour
{	
	/// <summary>
	/// Base of every queue step. AddAction puts each one on the queue's own GameObject.
	/// </summary>
	public bool m_isEditingDescription;
	public string m_description = string.Empty;
	
	public bool m_isExpanded = true;
	
	/// <summary>
	/// If true, ActionQueue waits for this to finish before continuing.
	/// </summary>
	public bool m_wait = true;
	
	public virtual string ActionName { get { return "Abstract Action"; } }
	
	public virtual bool AlwaysWaits { get { return false; } }
	
	public virtual bool RequiresCritical { get { return false; } }
	public virtual bool RemovesCritical { get { return false; } }
	
	public bool m_errorDetected;
	public virtual bool ErrorDetected
	{
		get { return m_errorDetected; }
		set { m_errorDetected = value; }
	}
	
	/// <summary>
	/// Runs the action.
	/// </summary>
	public Coroutine StartAction()
	{
		return StartCoroutine(_StartAction());
	}
	protected virtual IEnumerator _StartAction()
	{
		Debug.LogWarning("Action does not override StartAction");
		yield break;
	}
	
	public bool Waits
	{
		get { return m_wait; }
	}
	
	/// <summary>
	/// Set by a skip. Subclass wait loops poll it to end early, then clear it so the next run
	/// starts fresh.
	/// </summary>
	protected bool m_skipping;
	/// <summary>
	/// This method is called after an action queue;
	/// any changes that should be displayed must be done here.
	/// </summary>
	public virtual void SkipPostPlay()
	{
		/// do nothing
	}
	
	/// <summary>
	/// This method is called while an action queue is playing;
	/// changes made here will be skipped when they finish,
	/// yet it exactly simulates the outcome of the action
	/// </summary>
	public virtual void SkipWhilePlaying()
	{
		m_skipping = true;
	}
	
	/// <summary>
	/// If an action gets skipped at the start of an ActionQueue, this is called.
	/// 
	/// IMPORTANT: this WILL NOT be followed by "SkipPostPlay"
	/// Meaning that implementations of this must take the actions of that function into account!
	/// (So for instance, it can call _Start)
	/// 
	/// *Actions that REMOVE Critical MUST implement this.*
	/// </summary>
	public virtual void Skip()
	{
		// By default a skip does nothing, except for Critical-requiring actions, which run
		// normally so their effects are not lost.
		if (RequiresCritical)
		{
			Debug.LogError("Critical Action does not override Skip()! Playing action normally", this);
			StartAction();
		}
	}
	
	/// <summary>
	/// Returns true if any queue in any descendant requires critical.
	/// Should only be called by parent ActionQueues.  (Which is all of them, but lets not flaunt that)
	/// </summary>
	/// <returns>
	/// <c>true</c> if this instance recursive requires critical; otherwise, <c>false</c>.
	/// </returns>
	public virtual bool RecursiveRequiresCritical(HashSet<ActionQueue> visited)
	{
		// Plain actions reference no other queues.
		return false;
	}
}
