/*
 * BackButton is a single GUI button that passes taps on to whichever collider is set as
 * BackHotspot. Setting a hotspot fades the button in, clearing it fades the button out, and a
 * label sprite shows only while the button is hovered and has a hotspot. Button3D sends
 * OnButtonPressed on release, but only while the GUI is interactive.
 */
using UnityEngine;

public class BackButton : GameGUIItem
{
	private static BackButton s_instance;
	public Sprite m_labelSprite;
	private SpriteUV m_spriteUV;
	private SpriteUV m_labelSpriteUV;
	
	private Collider m_backHotspot;
	public static Collider BackHotspot
	{
		get { return s_instance.m_backHotspot; }
		// Goes through Set so that changing the hotspot also fades the button sprite.
		set { s_instance.Set( value ); }
	}
	private void Set( Collider c )
	{
		m_backHotspot = c;
		if( c != null )
		{
			// Fades to the sprite UV cached in Awake; null fades the sprite out.
			GetComponent< Sprite >().FadeToSpriteUV( m_spriteUV, .5f );
		}
		else
		{
			GetComponent< Sprite >().FadeToSpriteUV( null, .5f );
		}		
	}
	
	void OnInputUp()
	{
		if( m_backHotspot != null )
			m_backHotspot.SendMessage( "OnInputUp", HybridInput.LastInputPosition, SendMessageOptions.DontRequireReceiver );			
	}
	
	void OnInputDown()
	{
		if( m_backHotspot != null )
			m_backHotspot.SendMessage( "OnInputDown", HybridInput.LastInputPosition, SendMessageOptions.DontRequireReceiver );
	}
	
	void Awake()
	{
		if( s_instance == null )
		{
			s_instance = this;
		}
		else
		{
			Debug.LogWarning( "Multiple Instances of BackButton singleton." );
		}

		// The button's own UV is cached before any hotspot is set. The label's UV is kept and the
		// label is hidden until hover.
		m_spriteUV = GetComponent< Sprite >().GetSpriteUV();
		if( m_labelSprite )
		{
			m_labelSpriteUV = m_labelSprite.GetSpriteUV();
			m_labelSprite.SetSpriteUV( null );			
		}
	}
	
	protected override void Update ()
	{
		base.Update ();
		if( m_labelSprite )
		{
			// The label shows only while this button is hovered and a hotspot is set.
			if( HybridInput.LastHovered == gameObject && m_backHotspot != null )
				m_labelSprite.SetSpriteUV( m_labelSpriteUV );
			else
				m_labelSprite.SetSpriteUV( null );
		}
	}
}

public class Button3D : GameGUIItem
{
	void OnInputUp()
	{
		if( GameGUIManager.Interactive )
			SendMessage( "OnButtonPressed" );
	}
}
