/*
 * Builds a Rect from separate position and size vectors.
 */
using UnityEngine;

/// <summary>
/// Rect helpers.
/// </summary>
public static class Rectx
{
	public static Rect MakeRect(Vector2 position, Vector2 size)
	{
		// The position becomes the rect's minimum corner (x, y).
		return new Rect(position.x, position.y, size.x, size.y);
	}
}
