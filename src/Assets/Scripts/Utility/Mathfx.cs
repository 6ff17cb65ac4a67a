using UnityEngine;

/// <summary>
/// Interpolation and geometry helpers that Mathf lacks.
/// </summary>
public static class Mathfx
{
	/// <summary>
	/// The point at t (0..1) on the quadratic Bezier curve from p0 to p2, pulled towards p1.
	/// </summary>
	public static Vector2 Bezier(Vector2 p0, Vector2 p1, Vector2 p2, float t)
	{
		float u = 1f - t;
		return p0 * (u * u) + p1 * (2f * u * t) + p2 * (t * t);
	}

	/// <summary>
	/// Cosine ease-in from start to end: slow at first, fastest at the end. value is clamped to 0..1.
	/// </summary>
	public static float Cerp01(float start, float end, float value)
	{
		value = Mathf.Clamp01(value);
		return Mathf.Lerp(start, end, 1f - Mathf.Cos(value * Mathf.PI * 0.5f));
	}

	public static Rect Lerp(Rect from, Rect to, float t)
	{
		return new Rect(Mathf.Lerp(from.x, to.x, t),
		                Mathf.Lerp(from.y, to.y, t),
		                Mathf.Lerp(from.width, to.width, t),
		                Mathf.Lerp(from.height, to.height, t));
	}

	/// <summary>
	/// A springy ease from start to end: it shoots past end, swings back and settles on it.
	/// value is clamped to 0..1.
	/// </summary>
	public static float MyBerp(float start, float end, float value)
	{
		value = Mathf.Clamp01(value);
		float spring = 1f - Mathf.Cos(value * Mathf.PI * 2.5f) * Mathf.Pow(1f - value, 2.2f);
		return start + (end - start) * spring;
	}

	/// <summary>
	/// The same angle in degrees, in 0..360 (360 itself excluded).
	/// </summary>
	public static float NormalizeAngle360(float angle)
	{
		angle %= 360f;
		if (angle < 0f)
		{
			angle += 360f;
		}
		return angle;
	}

	/// <summary>
	/// Hermite smoothing of t, clamped to 0..1.
	/// </summary>
	public static float SmoothStep01(float t)
	{
		t = Mathf.Clamp01(t);
		return t * t * (3f - 2f * t);
	}

	/// <summary>
	/// The point at t (0..1) on an arc from one point to another that rises above the straight
	/// line. height is in parts of the distance between the points: at 1 the arc peaks half that
	/// distance above the middle.
	/// </summary>
	public static Vector2 Swing(Vector2 from, Vector2 to, float height, float t)
	{
		Vector2 middle = (from + to) * 0.5f;
		Vector2 control = new Vector2(middle.x, middle.y + height * (to - from).magnitude);
		return Bezier(from, control, to, t);
	}

	/// <summary>
	/// The area of the triangle, whatever its winding.
	/// </summary>
	public static float TriangleArea(Vector3 a, Vector3 b, Vector3 c)
	{
		Vector3 ab = b - a;
		Vector3 ac = c - a;
		Vector3 cross = new Vector3(ab.y * ac.z - ab.z * ac.y,
		                            ab.z * ac.x - ab.x * ac.z,
		                            ab.x * ac.y - ab.y * ac.x);
		return cross.magnitude * 0.5f;
	}
}
