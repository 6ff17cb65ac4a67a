using UnityEngine;

public class BookButton : MonoBehaviour
{
	/// <summary>
	/// Particle emitter which is fired off when the journal has new elements.
	/// </summary>
	public ParticleEmitter m_newEntryParticles;

	
	/// <summary>
	/// An animation for the book, which opens and closes it according to what the
	/// Book is doing.
	/// </summary>
	public SpriteAnimation m_bookAnimation;
	
	public SpriteUV m_brokenBookSprite;
	
	public SpriteUV m_fixedBookSprite;
	public Sprite m_bookIconSprite;

	private static BookButton s_instance;
	private bool m_showingFixedBook;

	
	public static void AnimateBookOpen()
	{
		s_instance.m_bookAnimation.Play();
	}
	
	public static void AnimateBookClosed()
	{
		s_instance.m_bookAnimation.PlayBackwards();
	}
	
	private void Awake()
	{
		// Static access goes to whichever instance woke last.
		s_instance = this;
	}

	
	private void OnButtonPressed()
	{
		Book.Open = !Book.Open;
	}
	
	private void Update()
	{
		// The icon is swapped only when the fixed state changes. While the book stays broken from
		// the start, the icon keeps the sprite it starts with.
		if( Book.BookIsFixed && !m_showingFixedBook )
		{
			m_bookIconSprite.SetSpriteUV( m_fixedBookSprite );
			m_showingFixedBook = true;
		}
		else if( !Book.BookIsFixed && m_showingFixedBook )
		{
			m_bookIconSprite.SetSpriteUV( m_brokenBookSprite );
			m_showingFixedBook = false;
		}
		// New-entry particles show only while the game GUI is visible.
		m_newEntryParticles.emit = Book.JournalHasUnreadEntries && GameGUIManager.Visible;
	}
}
