/*
 * Swaps the attached Sprite's UV between the mojo and normal layouts, calling SetSpriteUV only
 * when the mode actually changes.
 */
using UnityEngine;

public class BackgroundSwitcher : MonoBehaviour
{
	public SpriteUV m_mojoUV;
	public SpriteUV m_normalUV;
	private bool inMojoMode;

	public void SetMojoMode(bool b)
	{
		if (b && !inMojoMode)
		{
			GetComponent<Sprite>().SetSpriteUV(m_mojoUV);
		}
		if (!b && inMojoMode)
		{
			GetComponent<Sprite>().SetSpriteUV(m_normalUV);
		}
		inMojoMode = b;
	}
}
