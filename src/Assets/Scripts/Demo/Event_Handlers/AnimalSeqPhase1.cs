/*
 * Plays optional opening voice-over on start, with the object on the ignore-raycast layer until
 * the subtitle ends. A release input then removes the collider so the sequence fires once. It
 * plays the animation and, after a second, drains the full thaum sprite into the empty one over
 * m_thaumDrainTime seconds.
 */
using System.Collections;
using UnityEngine;

public class AnimalSeqPhase1 : MonoBehaviour 
{
	public SubtitledAudio m_openingVO;
	public Animation m_animation;
	public Sprite m_thaumFullSprite;
	public Sprite m_thaumEmptySprite;
	public float m_thaumDrainTime;
	
	private void Start()
	{
		StartCoroutine(StartUp());
	}
	
	private IEnumerator StartUp()
	{				
		if (m_openingVO != null)
		{
			gameObject.layer = Layer.IgnoreRaycast;
			Subtitles.PlaySubtitle(m_openingVO);
			yield return new WaitForSeconds(m_openingVO.Duration());
			gameObject.layer = Layer.Default;
		}
	}
	
	private void OnInputUp()
	{
		Destroy(collider);
		StartCoroutine(RunSequence());
	}
	
	private IEnumerator RunSequence()
	{
		m_animation.Play();
		yield return new WaitForSeconds(1.0f);
		
		float time = 0.0f;
		while (time < m_thaumDrainTime)
		{
			// Runs 0 to just under 1, for example 0.5 at 1.5 s of a 3 s drain, where the two
			// sprites' borders meet halfway.
			float flUVOffset = time / m_thaumDrainTime;
						
			m_thaumFullSprite.m_topBorder = flUVOffset;
			m_thaumEmptySprite.m_bottomBorder = 1.0f - flUVOffset;
						
			m_thaumFullSprite.SyncWithAtlas();
			m_thaumEmptySprite.SyncWithAtlas();
			yield return 1;
				
			time += Time.deltaTime;
		}
		
		// The loop exits before the ratio reaches 1, so the final state is set explicitly.
		m_thaumFullSprite.m_topBorder = 1.0f;
		m_thaumEmptySprite.m_bottomBorder = 0.0f;
		m_thaumFullSprite.SyncWithAtlas();
		m_thaumEmptySprite.SyncWithAtlas();
	}
}
