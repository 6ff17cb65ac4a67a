/*
 * Skip button shown and hidden through static calls on the last instance to run Awake. Hiding
 * moves it to the IgnoreRaycast layer, so it cannot be hovered or pressed while invisible, and
 * showing restores the Default layer. Awake keeps the sprite's UV as its visible look, then hides
 * the button.
 */
using UnityEngine;

public class SkipButton : MonoBehaviour
{
	public static SkipButton m_instance;
	
	public float m_fadeTime;
	
	protected bool m_enabled;
	protected SpriteUV m_spriteUV;
	
	public static void Show()
	{
		m_instance.InstanceShow();
	}
	
	public static void Hide()
	{
		m_instance.InstanceHide();
	}
	
	public static bool IsHovered()
	{
		return HybridInput.LastHovered == m_instance.gameObject;
	}
	
	public void OnInputUp()
	{
		SkipManager.TriggerSkip();
	}
	
	protected void Awake()
	{
		m_instance = this;
		
		m_spriteUV = GetComponent<Sprite>().m_spriteUV;
		
		Hide();
	}
	
	protected void InstanceShow()
	{
		Layer.SetLayerRecursive(gameObject, Layer.Default);

		m_enabled = true;
		Sprite sprite = GetComponent<Sprite>();
		
		// The fade runs as a coroutine, so it is used only on an active object. Otherwise the UV
		// is set at once.
		if (gameObject.active)
		{
			sprite.FadeToSpriteUV(m_spriteUV, m_fadeTime);
		}
		else
		{
			sprite.SetSpriteUV(m_spriteUV);
		}
	}
	
	protected void InstanceHide()
	{
		Layer.SetLayerRecursive(gameObject, Layer.IgnoreRaycast);
		
		m_enabled = false;
		Sprite sprite = GetComponent<Sprite>();
		
		if (gameObject.active)
		{
			sprite.FadeToSpriteUV(null, m_fadeTime);
		}
		else
		{
			sprite.SetSpriteUV(null);
		}
	}
}
