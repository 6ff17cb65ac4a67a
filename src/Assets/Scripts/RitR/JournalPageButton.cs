/*
 * Page-turn button: a negative m_pageTurn goes back a page, and zero or positive goes forward. On
 * an active object each press flashes the lit sprite, then fades back to unlit over half a second.
 */
using UnityEngine;

public class JournalPageButton : MonoBehaviour
{
	public int m_pageTurn;
	
	private Sprite m_sprite;
	public SpriteUV m_unlit;
	public SpriteUV m_lit;
	
	public void Start()
	{
		m_sprite = GetComponent<Sprite>();
	}

	public void OnInputUp(Vector2 position)
	{
		if (m_pageTurn < 0)
		{
			Book.PrevPage();
		}
		else
		{
			Book.NextPage();
		}
		
		if (gameObject.active)
		{
			m_sprite.SetSpriteUV(m_lit);
			m_sprite.FadeToSpriteUV(m_unlit, 0.5f);
		}
	}
}
