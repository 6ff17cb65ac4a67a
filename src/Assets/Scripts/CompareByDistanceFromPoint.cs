/*
 * Orders points or components by squared distance from a fixed origin, nearest first, so a Compare
 * method can be used as a List.Sort comparison. Using squared lengths keeps the same order without
 * a square root.
 */
using UnityEngine;

public class CompareByDistanceFromPoint
{
	private Vector3 origin;

	public CompareByDistanceFromPoint(Vector3 origin)
	{
		this.origin = origin;
	}

	public int Compare(Vector3 x, Vector3 y)
	{
		float distanceX = (x - origin).sqrMagnitude;
		float distanceY = (y - origin).sqrMagnitude;
		if (distanceX > distanceY)
		{
			return 1;
		}
		if (distanceX < distanceY)
		{
			return -1;
		}
		return 0;
	}

	/// <summary>
	/// Same ordering as above, using each component's transform position.
	/// </summary>
	public int Compare(Component x, Component y)
	{
		float distanceX = (x.transform.position - origin).sqrMagnitude;
		float distanceY = (y.transform.position - origin).sqrMagnitude;
		if (distanceX > distanceY)
		{
			return 1;
		}
		if (distanceX < distanceY)
		{
			return -1;
		}
		return 0;
	}
}
