using UnityEngine;

/// <summary>
/// Random picks that UnityEngine.Random lacks.
/// </summary>
public static class Randomx
{
	/// <summary>
	/// A random element of the array; the default value for a null or empty array.
	/// </summary>
	public static T Element<T>(T[] array)
	{
		if (array == null || array.Length == 0)
		{
			return default(T);
		}
		return array[Index(array.Length)];
	}

	/// <summary>
	/// A random index into something of the given length.
	/// </summary>
	public static int Index(int length)
	{
		return Random.Range(0, length);
	}

	/// <summary>
	/// A point spread evenly over the triangle.
	/// </summary>
	public static Vector3 PointInTriangle(Vector3 a, Vector3 b, Vector3 c)
	{
		float u = Random.value;
		float v = Random.value;

		// a point past the ab-ac diagonal folds back into the triangle
		if (u + v > 1f)
		{
			u = 1f - u;
			v = 1f - v;
		}
		return a + (b - a) * u + (c - a) * v;
	}
}
