using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Tells the given launcher to prompt the user to go.
/// </summary>
[AddComponentMenu("")]
public class PromptLauncherAction : Action
{	
	public OnStateLauncher m_launcherToPrompt;
	
	public override string ActionName { get { return "Prompt Launcher"; } }
	
	public override bool RequiresCritical { get { return false; } }
	public override bool RemovesCritical
	{
		/// We remove it if a descendant requires it and we didn't have it.
		get { return RecursiveRequiresCritical(new HashSet<ActionQueue>()); }
	}
	
	public OnStateLauncher LauncherToPrompt
	{
		get { return m_launcherToPrompt; }
	}
	
	protected override IEnumerator _StartAction()
	{
		// Relies on this action sitting on its queue's GameObject.
		bool hasCritical = GetComponent<ActionQueue>().IsCritical;
		if (m_launcherToPrompt.ReadyActionQueue != null)
		{
			bool launchRequiresCritical = m_launcherToPrompt.ReadyActionQueue.RequiresCritical;
			
			/// proceeds only when prompting is done
			yield return m_launcherToPrompt.Prompt(hasCritical && launchRequiresCritical);
			
			/// if hadCritical and we removed it, save, because we know this isn't an 
			/// ActionQueue that will save for us.
			if (hasCritical && !launchRequiresCritical && RemovesCritical && ProfileManager.CurrentProfile != null)
			{
				Debug.Log("Crit-removing prompt action saving! " + name);
				ProfileManager.CurrentProfile.Save();
			}
		}
		else if (RemovesCritical && ProfileManager.CurrentProfile != null)
		{
			/// if we have no AQ selected, then we must REMOVE critical
			/// thus we must save! 
			Debug.Log("Crit-removing prompt action saving! " + name);
			ProfileManager.CurrentProfile.Save();
		}
	}
	
	public override void Skip()
	{
		bool hadCritical = GetComponent<ActionQueue>().IsCritical;
		if (m_launcherToPrompt.ReadyActionQueue != null)
		{
			if (hadCritical)
			{
				// Critical is handed over before the launched queue is skipped, so its Critical
				// check passes.
				if (m_launcherToPrompt.ReadyActionQueue.RequiresCritical)
					m_launcherToPrompt.ReadyActionQueue.MakeCritical();
				else if (RemovesCritical && ProfileManager.CurrentProfile != null)
				{
					/// We're not going to skip anything, so we should save
					Debug.Log("Crit-removing prompt action saving! " + name);
					ProfileManager.CurrentProfile.Save();
				}
			}
			m_launcherToPrompt.ReadyActionQueue.Skip();		
		}	
		else if (RemovesCritical && ProfileManager.CurrentProfile != null)
		{
			/// if we have no AQ selected, then we must REMOVE critical
			/// thus we must save! 
			Debug.Log("Crit-removing prompt action saving! " + name);
			ProfileManager.CurrentProfile.Save();
		}
	}
	
	public override bool RecursiveRequiresCritical(HashSet<ActionQueue> visited)
	{
		if (LauncherToPrompt == null)
			return false;
	
		// The same visited set is passed down, so a queue seen earlier counts as false.
		foreach (ActionQueue a in LauncherToPrompt.LaunchesQueues())
		{
			if (a.RecursiveRequiresCritical(visited))
				return true;
		}
		return false;
	}
}
