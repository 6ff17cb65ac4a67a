using UnityEngine;
using System.Collections;

/// <summary>
/// Plays a sequence of images on the Sprite of this object, one every m_secondsPerFrame.
/// Each frame crossfades from the one before over m_fadingFactor of the frame time.
/// When it ends (not looping) the last frame shown stays.
/// </summary>
[RequireComponent(typeof(Sprite))]
public class SpriteAnimation : MonoBehaviour
{
	public SpriteSequence m_sequence;
	public float m_secondsPerFrame = 0.1f;
	public bool m_loop;
	public bool m_playOnAwake;
	
	/// <summary>
	/// Share of each frame's time (0..1) spent crossfading from the previous frame.
	/// </summary>
	public float m_fadingFactor;
	
	private Sprite m_sprite;
	
	/// <summary>
	/// Seconds for one play through the sequence.
	/// </summary>
	public float Duration
	{
		get
		{
			if (m_sequence == null || m_sequence.sprites == null)
			{
				return 0;
			}
			return m_sequence.sprites.Length * m_secondsPerFrame;
		}
	}
	
	public void Play()
	{
		StartAnimation(false);
	}
	
	public void PlayBackwards()
	{
		StartAnimation(true);
	}
	
	/// <summary>
	/// Stops the animation on the frame it is showing.
	/// </summary>
	public void Stop()
	{
		StopAllCoroutines();
	}
	
	protected void Start()
	{
		if (m_playOnAwake)
		{
			Play();
		}
	}
	
	private void StartAnimation(bool backwards)
	{
		StopAllCoroutines();
		if (m_sequence == null || m_sequence.sprites == null || m_sequence.sprites.Length == 0)
		{
			Debug.LogWarning("SpriteAnimation " + name + " has no frames to play.");
			return;
		}
		if (m_sprite == null)
		{
			m_sprite = GetComponent<Sprite>();
		}
		if (!gameObject.active)
		{
			// can't run, so show where it would end
			m_sprite.SetSpriteUV(m_sequence.sprites[backwards ? 0 : m_sequence.sprites.Length - 1]);
			return;
		}
		StartCoroutine(Animate(backwards));
	}
	
	private IEnumerator Animate(bool backwards)
	{
		SpriteUV[] frames = m_sequence.sprites;
		bool first = true;
		do
		{
			for (int i = 0; i < frames.Length; i++)
			{
				SpriteUV frame = frames[backwards ? frames.Length - 1 - i : i];
				if (first || m_fadingFactor <= 0)
				{
					m_sprite.SetSpriteUV(frame);
				}
				else
				{
					m_sprite.FadeToSpriteUV(frame, m_secondsPerFrame * Mathf.Clamp01(m_fadingFactor));
				}
				first = false;
				yield return new WaitForSeconds(m_secondsPerFrame);
			}
		}
		while (m_loop);
	}
}
