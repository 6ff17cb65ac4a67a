/*
 * Chooses a map region's sprite on enable from state bools. The complete sprite wins when a
 * completion variable is named and true; otherwise the visible sprite is used when the visible
 * variable is true; otherwise the sprite is blank. MapArea also reads Visible.
 */
using UnityEngine;

public class MapSprite : MonoBehaviour
{
	public string m_visibleVar;
	public string m_completeVar;
	public SpriteUV m_visibleSprite;
	public SpriteUV m_completeSprite;
	
	public bool Visible
	{
		get { return StateManager.GetBool(m_visibleVar); }
	}
	
	protected void OnEnable()
	{
		// An empty completion variable name skips the completion check.
		if (m_completeVar != string.Empty && StateManager.GetBool(m_completeVar))
		{
			GetComponent<Sprite>().SetSpriteUV(m_completeSprite);
		}
		else if (Visible)
		{
			GetComponent<Sprite>().SetSpriteUV(m_visibleSprite);
		}
		else
		{
			GetComponent<Sprite>().SetSpriteUV(null);
		}
	}
}
