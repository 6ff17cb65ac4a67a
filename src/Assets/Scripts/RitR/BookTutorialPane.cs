/*
 * Tutorial pane that fades its sprite in or out over 0.1 seconds. Show and Hide return the fade
 * coroutine so callers can yield on it. Start keeps the sprite's initial UV as the visible look
 * and blanks it.
 */
using UnityEngine;

public class BookTutorialPane : MonoBehaviour
{
	public const float m_fadeTime = 0.1f;
	
	protected SpriteUV m_spriteUV;
	
	public Coroutine Show()
	{
		return GetComponent<Sprite>().FadeToSpriteUV(m_spriteUV, m_fadeTime);
	}
	
	public Coroutine Hide()
	{
		return GetComponent<Sprite>().FadeToSpriteUV(null, m_fadeTime);
	}
	
	protected void Start()
	{
		Sprite sprite = GetComponent<Sprite>();
		
		m_spriteUV = sprite.m_spriteUV;
		
		sprite.SetSpriteUV(null);
	}
}
