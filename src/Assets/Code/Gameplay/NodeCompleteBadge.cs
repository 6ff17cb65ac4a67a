/*
 * Static front end to one badge animation: Show and Hide jump straight to its end or start pose,
 * and Animate plays it through. Awake stores the instance, so the static calls need Awake to have
 * run first.
 */
using UnityEngine;

public class NodeCompleteBadge : GameGUIItem
{
	protected static NodeCompleteBadge m_instance;
	
	public static void Show()
	{
		m_instance.animation.Play();
		
		// Playing, setting every state to its end, sampling and stopping leaves the end pose in
		// place without playing the clip.
		foreach (AnimationState state in m_instance.animation)
		{
			state.normalizedTime = 1;
		}
		
		m_instance.animation.Sample();
		m_instance.animation.Stop();
	}
	
	public static void Animate()
	{
		m_instance.animation.Play();
	}
	
	public static void Hide()
	{
		m_instance.animation.Play();
		
		foreach (AnimationState state in m_instance.animation)
		{
			state.normalizedTime = 0;
		}
		
		m_instance.animation.Sample();
		m_instance.animation.Stop();
	}
	
	protected void Awake()
	{
		m_instance = this;
	}
}
