using UnityEngine;
using System.Collections;

/// <summary>
/// Plays a list of animation clips on this object's Animation, one after another.
/// </summary>
[AddComponentMenu("Game Building/Animation Queue Player")]
[RequireComponent(typeof(Animation))]
public class AnimationQueuePlayer : MonoBehaviour
{
	public AnimationClip[] m_clips = new AnimationClip[0];
	
	/// <summary>
	/// Seconds the whole queue takes.
	/// </summary>
	public float Length
	{
		get
		{
			float length = 0;
			foreach (AnimationClip clip in m_clips)
			{
				if (clip != null)
				{
					length += clip.length;
				}
			}
			return length;
		}
	}
	
	public void PlayQueue()
	{
		StopAllCoroutines();
		StartCoroutine(PlayClips());
	}
	
	/// <summary>
	/// Stops the queue, leaving the object posed at the end of the last clip.
	/// </summary>
	public void Stop()
	{
		StopAllCoroutines();
		
		AnimationClip last = LastClip();
		if (last != null)
		{
			animation.clip = last;
			animation.Play();
			foreach (AnimationState state in animation)
			{
				if (state.clip == last)
				{
					state.normalizedTime = 1;
				}
			}
			animation.Sample();
		}
		animation.Stop();
	}
	
	protected IEnumerator PlayClips()
	{
		foreach (AnimationClip clip in m_clips)
		{
			if (clip == null)
			{
				continue;
			}
			animation.clip = clip;
			animation.Play();
			yield return new WaitForSeconds(clip.length);
		}
	}
	
	protected AnimationClip LastClip()
	{
		for (int i = m_clips.Length - 1; i >= 0; --i)
		{
			if (m_clips[i] != null)
			{
				return m_clips[i];
			}
		}
		return null;
	}
}
