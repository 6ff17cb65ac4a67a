/*
 * Each time the object is enabled, shows the configured sprite when its state flag is set and
 * clears the sprite otherwise.
 */
using UnityEngine;

public class BookCollectable : MonoBehaviour
{
	public string m_visibleVar;
	public SpriteUV m_visibleSprite;
	
	public bool Visible
	{
		get { return StateManager.GetBool( m_visibleVar ); }
	}
	
	protected void OnEnable()
	{
		if( Visible )
		{
			GetComponent<Sprite>().SetSpriteUV( m_visibleSprite );
		}
		else
		{
			GetComponent<Sprite>().SetSpriteUV( null );
		}
	}
}
