using UnityEngine;
using System.Collections;

/// <summary>
/// Plays the referenced sprite animation.
/// </summary>
[AddComponentMenu("")]
public class PlaySpriteAnimationAction : Action
{
	public SpriteAnimation m_spriteAnimation;
	
	public bool m_fadeInFromCurrent;
	
	/// <summary>
	/// Post-skip leaves the sprite at this SpriteUV if not null, otherwise uses last frame.
	/// </summary>
	public SpriteUV m_fadeOutTo;
	
	public override string ActionName { get { return "Play Sprite Animation"; } }
	
	protected override IEnumerator _StartAction()
	{
		Sprite sprite = m_spriteAnimation.GetComponent<Sprite>();
		if (m_fadeInFromCurrent)
		{
			// The fade takes the m_fadingFactor share of one frame and the wait takes the rest.
			// Example: 0.1 s per frame at 0.4 gives 0.04 s of fade plus 0.06 s of wait.
			yield return sprite.FadeToSpriteUV(m_spriteAnimation.m_sequence.sprites[0], m_spriteAnimation.m_secondsPerFrame * m_spriteAnimation.m_fadingFactor);
			yield return new WaitForSeconds(m_spriteAnimation.m_secondsPerFrame * (1 - m_spriteAnimation.m_fadingFactor));
			// A skip during the fade returns before Play.
			if (m_skipping) yield break;
		}
		/// play
		m_spriteAnimation.Play();
		// A looping animation never ends, so there is nothing to wait for.
		if (m_spriteAnimation.m_loop) yield break;
		
		/// wait for animation to complete
		yield return StartCoroutine(SkippableWait(m_spriteAnimation.Duration));
		m_skipping = false;
	}
	
	public override void SkipPostPlay()
	{
		Skip();
	}
	
	public override void SkipWhilePlaying()
	{
		Skip();
	}
	
	/// <summary>
	/// Every skip path ends the same way: stopped on m_fadeOutTo or the last frame. m_skipping ends
	/// any running wait.
	/// </summary>
	public override void Skip()
	{
		m_spriteAnimation.Stop();
		m_skipping = true;
		Sprite sprite = m_spriteAnimation.GetComponent<Sprite>();
		sprite.SetSpriteUV((m_fadeOutTo != null) ? m_fadeOutTo : m_spriteAnimation.m_sequence.sprites[m_spriteAnimation.m_sequence.sprites.Length - 1]);
	}
	
	/// <summary>
	/// Allows the animation to be skippable.
	/// </summary>
	protected IEnumerator SkippableWait(float duration)
	{
		/// wait for animation to complete
		float endTime = Time.time + duration;
		while (Time.time < endTime && !m_skipping)
		{
			yield return 0;
		}
	}
}
