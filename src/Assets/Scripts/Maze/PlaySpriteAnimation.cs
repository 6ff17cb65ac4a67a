/*
 * Plays the assigned sprite animation when PlayAnimation is called.
 */
using UnityEngine;

public class PlaySpriteAnimation : MonoBehaviour {	
	public SpriteAnimation m_animation;
	public void PlayAnimation()
	{	
		m_animation.Play();
	}
}
