using UnityEngine;

/// <summary>
/// An outline around part of a sprite's image, in the sprite's local space.
/// </summary>
[System.Serializable]
public class SpriteCollisionPolygon
{
	public Vector2[] points;
}
