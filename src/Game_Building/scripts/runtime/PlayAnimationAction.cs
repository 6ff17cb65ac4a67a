using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the reference animation clip
/// </summary>
[AddComponentMenu("")]
public class PlayAnimationAction : Action
{	
	public Animation m_animation;
	public AnimationClip m_clip;
	
	public override string ActionName { get { return "Play Animation"; } }
	
	protected override IEnumerator _StartAction()
	{
		/// In case object is disabled, turn it on so animation will work
		bool rootWasInactive = false;
		// Activates the whole hierarchy so the Animation can play.
		if (!m_animation.gameObject.active)
		{
			rootWasInactive = true;
			m_animation.gameObject.SetActiveRecursively(true);
		}
		
		m_animation.clip = m_clip;
		m_animation.Play();
		
		/// wait for animation to complete
		float endTime = Time.time + m_clip.length;
		while (Time.time < endTime && !m_skipping)
		{
			yield return 1;
		}
		m_skipping = false;
		
		/// restore accurate hierarchy info
		if (rootWasInactive)
		{
			m_animation.gameObject.SetActiveRecursively(false);
		}
	}
}
