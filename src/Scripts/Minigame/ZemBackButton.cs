/*
 * Clicking loads the CE_ZemFinale scene through white, and each frame the label sprite shows its
 * UV only while this object is hovered.
 */
using UnityEngine;

public class ZemBackButton : MonoBehaviour
{	
	public Sprite m_labelSprite;
	public SpriteUV m_labelSpriteUV;

	protected void OnInputDown ()
	{
	  SceneLoader.LoadSceneThroughWhite("CE_ZemFinale");
	}

	protected void Update()
	{
		// Hover swapping is skipped entirely when no label sprite is assigned.
		if (m_labelSprite)
		{
			if (HybridInput.LastHovered == gameObject)
			{
				m_labelSprite.SetSpriteUV(m_labelSpriteUV);
			}
			else
			{
				m_labelSprite.SetSpriteUV(null);
			}
		}
	}
}
