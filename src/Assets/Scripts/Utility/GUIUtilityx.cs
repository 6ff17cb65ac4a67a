using UnityEngine;

/// <summary>
/// GUI helpers.
/// </summary>
public static class GUIUtilityx
{
	/// <summary>
	/// A rect of the given size in the middle of the screen.
	/// </summary>
	public static Rect CentredRect(Vector2 size)
	{
		return new Rect((Screen.width - size.x) / 2f, (Screen.height - size.y) / 2f, size.x, size.y);
	}
}
