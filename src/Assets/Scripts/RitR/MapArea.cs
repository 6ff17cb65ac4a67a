/*
 * Clickable map region. On enable it takes raycasts unless a linked MapSprite exists and is not
 * visible. While it is hovered, it reports its icon and name to Book every frame.
 */
using UnityEngine;

public class MapArea : MonoBehaviour
{
	public SpriteUV m_areaIcon;
	public string m_areaName;
	public MapSprite m_linkedSprite;
	
	protected void OnEnable()
	{
		// With no linked sprite, the area can always be hovered.
		if (!m_linkedSprite || m_linkedSprite.Visible)
		{
			Layer.SetLayerRecursive(gameObject, Layer.Default);
		}
		else
		{
			Layer.SetLayerRecursive(gameObject, Layer.IgnoreRaycast);
		}
	}
	
	protected void Update()
	{
		if (HybridInput.LastHovered == gameObject)
		{
			Book.MapAreaHovered(m_areaIcon, m_areaName);
		}
	}
}
