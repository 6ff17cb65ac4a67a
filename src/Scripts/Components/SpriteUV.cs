using UnityEngine;

/// <summary>
/// One image in a sprite atlas: which texture it is on, where on it, and how big it is on screen.
/// </summary>
public class SpriteUV : ScriptableObject
{
	/// <summary>
	/// The atlas texture holding the image.
	/// </summary>
	public Texture2D atlas;
	
	/// <summary>
	/// The image's region of the atlas, in texture coordinates (0..1, origin bottom left).
	/// </summary>
	public Rect uv;
	
	/// <summary>
	/// The image's size in pixels (world units).
	/// </summary>
	public Vector2 size;
}
