using UnityEngine;

/// <summary>
/// The frames of a sprite animation, in order.
/// </summary>
public class SpriteSequence : ScriptableObject
{
	public SpriteUV[] sprites;
}
