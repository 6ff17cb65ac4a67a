using UnityEngine;

/// <summary>
/// The layers that take input, and the "ignore" layer that goes with each: the same object
/// while it is blocked (its state allows no click, a lockout holds, a zoom-up is closed over it).
///  0 Default - scene objects that take clicks
///  2 Ignore Raycast - scene objects that are blocked
///  8 ZoomupOpen - objects in an open zoom-up that take clicks
///  9 ZoomupOpenIgnore - objects in an open zoom-up that are blocked
/// 10 ZoomupClosed - objects of a closed zoom-up that will take clicks when it opens
/// 11 ZoomupClosedIgnore - objects of a closed zoom-up that are blocked
/// Zoomup moves its objects between 8/9 and 10/11 as it opens and closes; HybridInput raycasts
/// Default, and ZoomupOpen while a zoom-up is open.
/// </summary>
public static class Layer
{
	public const int Default = 0;
	public const int IgnoreRaycast = 2;
	public const int ZoomupOpen = 8;
	public const int ZoomupOpenIgnore = 9;
	public const int ZoomupClosed = 10;
	public const int ZoomupClosedIgnore = 11;

	/// <summary>
	/// The layer mask holding the given layers.
	/// </summary>
	public static int Mask(params int[] layers)
	{
		int mask = 0;
		foreach (int layer in layers)
		{
			mask |= 1 << layer;
		}
		return mask;
	}

	/// <summary>
	/// The input layer that fits where the object is now (scene, open or closed zoom-up).
	/// </summary>
	public static int GetDefault(GameObject go)
	{
		switch (go.layer)
		{
			case ZoomupOpen:
			case ZoomupOpenIgnore:
				return ZoomupOpen;
			case ZoomupClosed:
			case ZoomupClosedIgnore:
				return ZoomupClosed;
			default:
				return Default;
		}
	}

	/// <summary>
	/// The ignore layer that fits where the object is now (scene, open or closed zoom-up).
	/// </summary>
	public static int GetIgnore(GameObject go)
	{
		switch (go.layer)
		{
			case ZoomupOpen:
			case ZoomupOpenIgnore:
				return ZoomupOpenIgnore;
			case ZoomupClosed:
			case ZoomupClosedIgnore:
				return ZoomupClosedIgnore;
			default:
				return IgnoreRaycast;
		}
	}

	/// <summary>
	/// True if the object can be clicked now: on a layer that HybridInput raycasts.
	/// </summary>
	public static bool IsInputLayer(GameObject go)
	{
		return go.layer == Default || go.layer == ZoomupOpen;
	}

	public static void SetLayerRecursive(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform child in go.transform)
		{
			SetLayerRecursive(child.gameObject, layer);
		}
	}
}
