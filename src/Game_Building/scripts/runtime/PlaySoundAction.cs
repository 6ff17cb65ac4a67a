using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the reference audioclip
/// </summary>
[AddComponentMenu("")]
public class PlaySoundAction : Action
{
	public AudioClip m_soundClip;
	
	/// <summary>
	/// Should this sound persist through scene transitions, 
	/// freed only by a stop or the song ending
	/// </summary>
	public bool m_continueOverLevelLoad = true;
	
	public PlaySoundAction()
	{
		// Sounds default to not holding the queue, so later actions start at once.
		m_wait = false;
	}
	
	public override string ActionName { get { return "Play Sound"; } }
	
	protected override IEnumerator _StartAction()
	{
		AudioManager.PlaySFX(m_soundClip, m_continueOverLevelLoad);
		
		/// wait for sound to complete
		float endTime = Time.time + m_soundClip.length;
		while (Time.time < endTime && !m_skipping)
		{
			yield return 1;
		}
		m_skipping = false;
	}
}
