/*
 * Starts the referenced animation queue player and waits its Length in seconds, ending early if
 * the action is skipped.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the reference AnimationQueue
/// </summary>
[AddComponentMenu("")]
public class PlayAnimationQueueAction : Action
{	
	public AnimationQueuePlayer m_animationQueuePlayer;
	
	public override string ActionName { get { return "Play Animation Queue"; } }
	
	protected override IEnumerator _StartAction()
	{
		m_animationQueuePlayer.PlayQueue();
		
		/// wait for animation to complete
		float endTime = Time.time + m_animationQueuePlayer.Length;
		while (Time.time < endTime && !m_skipping)
		{
			yield return 1;
		}
		// Only a skipped wait stops the player; a wait that runs its full length leaves it alone.
		if (m_skipping)
			m_animationQueuePlayer.Stop();
		m_skipping = false;
	}
}
