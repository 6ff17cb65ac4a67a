/*
 * GameGUIItem copies the global GUI flags onto its object every frame: renderer and OnGUIText
 * visibility follow Visible, and the layer follows Interactive. GameGUIManager holds those two
 * flags, and its setters keep them consistent.
 */
using UnityEngine;

public class GameGUIItem : MonoBehaviour
{
	protected virtual void Update()
	{
		if( renderer )
			renderer.enabled = GameGUIManager.Visible;
		
		OnGUIText textItem = GetComponent< OnGUIText >();
		if( textItem )
			textItem.Visible = GameGUIManager.Visible;
		
		// Non-interactive items go to the ignore-raycast layer, so they stop receiving input.
		gameObject.layer = GameGUIManager.Interactive ? Layer.Default : Layer.IgnoreRaycast;
	}
}

public static class GameGUIManager
{
	static bool sInteractive = true;
	static bool sVisible = true;
	
	public static bool Visible
	{
		get { return sVisible; }
		// Hiding the GUI also makes it non-interactive, and making it interactive also shows it,
		// so it is never interactive while hidden.
		set { sVisible = value; if( !value ) Interactive = false; }
	}	
	
	public static bool Interactive
	{
		get { return sInteractive; }
		set { sInteractive = value; if( value ) Visible = true; }
	}		
	
	public static void Reset()
	{
		sInteractive = true;
		sVisible = true;
	}
}
