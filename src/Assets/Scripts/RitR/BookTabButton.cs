/*
 * A book tab that asks Book to switch to its tab when pressed while the game GUI is interactive;
 * Book then sets Lit on each tab button. The sprite's original image is captured lazily, so Lit
 * still works if it is set before Start runs.
 */
using UnityEngine;

[RequireComponent( typeof( Sprite ) )]
public class BookTabButton : GameGUIItem
{
	public BookTab m_tab;
	public Book m_book;
	
	private Sprite m_sprite;
	private SpriteUV m_originalSpriteUV;
	private bool m_gotSprites;
	
	private bool m_lit;
	private float m_fadeOutTime = 0.5f;
	
	private void OnInputDown()
	{
		if( GameGUIManager.Interactive )
		{
			Book.CurrentTab = m_tab;
		}
	}

	public bool Lit
	{
		get { return m_lit; }
		set
		{
			if( !m_gotSprites )
			{
				GetSprites();
			}
			if( value )
			{
				m_sprite.SetSpriteUV( m_originalSpriteUV );
			}
			else if( gameObject.active && m_lit )
			{
				m_sprite.FadeToSpriteUV( null, m_fadeOutTime );
			}
			m_lit = value;
		}
	}
	
	private void OnEnable()
	{
		// Ignore raycasding and hiding for tutorial
		if (!Book.BookIsFixed)
		{
			renderer.enabled = false;
			gameObject.layer = Layer.IgnoreRaycast;
		}
		else {
		    renderer.enabled = true;
			gameObject.layer = Layer.Default;
		}
			
	}
	
	
	
	private void Start()
	{
		GetSprites();
		if( Book.CurrentTab != m_tab )
		{
			m_sprite.SetSpriteUV( null );
		}
	}
	
	private void GetSprites()
	{
        m_gotSprites = true;
		m_sprite = GetComponent<Sprite>();
		m_originalSpriteUV = m_sprite.GetSpriteUV();
	}
}
