/*
 * Shows the current macguffin icon with numerator and denominator counts over a backing sprite,
 * driven through the static Icon setter and SetCount. A null Icon fades everything out. A non-null
 * Icon fades the backing in and swaps the icon only when it differs. Awake records the backing
 * sprite's UV as its visible look, then blanks every sprite, so the display starts hidden.
 */
using UnityEngine;

// manages the display of macguffins in the game
public class MacGuffinDisplay : GameGUIItem
{
	private static MacGuffinDisplay s_instance;
	
	public ParticleEmitter m_emitter;
	
	private Sprite m_sprite;
	private SpriteUV m_spriteUV;
	public Sprite m_macguffinIconSprite;
	public Sprite m_numeratorSprite;
	public Sprite m_denominatorSprite;
	public SpriteUV[] m_quantitySpriteUVs;
	public float m_fadeDuration = 0.5f;
	
	private SpriteUV m_currentMacguffinIcon;
	
	/// <summary>
	/// Write-only: the current icon is kept privately in m_currentMacguffinIcon.
	/// </summary>
	public static SpriteUV Icon
	{
		set
		{
			if (value == null)
			{
				s_instance.FadeOut();
			}
			else
			{
				s_instance.SetIcon(value);
			}
		}
	}

	public static void SetCount(int n, int d)
	{
		s_instance._SetCount(n, d);
	}
	
	private void FadeOut()
	{
		m_currentMacguffinIcon = null;
		m_sprite.FadeToSpriteUV(null, m_fadeDuration);
		m_macguffinIconSprite.FadeToSpriteUV(null, m_fadeDuration);
		m_numeratorSprite.FadeToSpriteUV(null, m_fadeDuration);
		m_denominatorSprite.FadeToSpriteUV(null, m_fadeDuration);
	}
	
	private void Disappear()
	{
		m_currentMacguffinIcon = null;
		m_sprite.SetSpriteUV(null);
		m_macguffinIconSprite.SetSpriteUV(null);
		m_numeratorSprite.SetSpriteUV(null);
		m_denominatorSprite.SetSpriteUV(null);
	}
	
	private void SetIcon(SpriteUV icon)
	{
		m_sprite.FadeToSpriteUV(m_spriteUV, m_fadeDuration);
		
		// The same icon again does not restart its fade.
		if (m_currentMacguffinIcon != icon)
		{
			m_currentMacguffinIcon = icon;
			
			m_macguffinIconSprite.FadeToSpriteUV(icon, m_fadeDuration);
		}
	}
	
	private void _SetCount(int n, int d)
	{
		// Counts index m_quantitySpriteUVs directly, so n and d must lie within the array. The
		// numerator fades much faster than the denominator.
		m_numeratorSprite.FadeToSpriteUV(m_quantitySpriteUVs[n], 0.075f);
		m_denominatorSprite.FadeToSpriteUV(m_quantitySpriteUVs[d], m_fadeDuration);

		// A nonzero count replays the pulse animation from its start. While StateManager.Loading
		// is set, the animation still plays but no particles are emitted.
		if (n > 0)
		{
			animation.Rewind();
			animation.Play();
			
			if (!StateManager.Loading)
			{
				m_emitter.Emit();
			}
		}
	}

	// Use this for initialization
	private void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.LogWarning("Multiple instances of MacGuffinDisplay singleton.");
		}
		
		m_sprite = GetComponent<Sprite>();
		m_spriteUV = m_sprite.GetSpriteUV();
		
		Disappear();
	}
	
	private void OnLevelWasLoaded()
	{
		// After a level load the remembered icon is set at once, without a fade.
		m_macguffinIconSprite.SetSpriteUV(m_currentMacguffinIcon);
	}
}
