							/*
							 * Repeats forever: waits a random time between the min and max, then
							 * picks a lightning clip from the season flags in StateManager. It
							 * plays that clip, passes m_sounds to AudioManager.PlaySFX, and waits
							 * out the clip's length before the next wait.
							 */
							using UnityEngine;
							using System.Collections;

#pragma warning disable 109

												public class HubLightningAnimation : MonoBehaviour 
												{
	public float m_minTimeBetween;
	public float m_maxTimeBetween = 5.0f;
	
	public AudioClip[] m_sounds;
	public AnimationClip[] m_animations;
	
	private void Start()
	{
		StartCoroutine(Timer());
	}

	private IEnumerator Timer()
	{
		while(true)
		{
			yield return new WaitForSeconds(Random.Range(m_minTimeBetween, m_maxTimeBetween));
			
			int anim = 0;
			
			// Checked from winter back to spring, so the latest unchained season decides. Integer
			// Random.Range excludes its maximum, so Range(2, 4) gives 2 or 3, and m_animations
			// needs at least four clips.
			if(StateManager.GetBool("Hub_Main_WinterUnchained"))
			{
				anim = -1; //No anim
			}
			else if(StateManager.GetBool("Hub_Main_FallUnchained"))
			{
				anim = 3; //Only Fall
			}
			else if(StateManager.GetBool("Hub_Main_SummerUnchained"))
			{
				anim = Random.Range(2, 4); //Only Summer, Fall
			}
			else if(StateManager.GetBool("Hub_Main_SpringUnchained"))
			{
				anim = Random.Range(1, 4); //Everything but winter
			}
			else
			{
				anim = Random.Range(0, 4); //Everything
			}
			
			if(anim >= 0)
			{
				animation.clip = m_animations[anim];
				animation.Play();
				
				AudioManager.PlaySFX(m_sounds, true);
				
				yield return new WaitForSeconds(animation.clip.length);
			}
		}
	}
}
