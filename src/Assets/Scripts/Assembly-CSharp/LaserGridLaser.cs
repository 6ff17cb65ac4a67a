/*
 * Draws one laser beam between two world points as a two-vertex line inset m_endOffset from each
 * end, with an endcap at each end rotated along the beam, and flickers the line and endcap colours
 * each frame.
 */
using UnityEngine;

public class LaserGridLaser : MonoBehaviour
{
	public const float m_endOffset = 32f;

	public Transform m_endcapA;

	public Transform m_endcapB;

	protected LineRenderer m_lr;

	public void Awake()
	{
		m_lr = GetComponent<LineRenderer>();
	}

	public void Span(Vector3 a, Vector3 b)
	{
		m_lr.SetVertexCount(2);
		Vector3 delta = b - a;
		Vector3 direction = delta.normalized;
		// Subtracting Vector3.forward places the beam one unit nearer in z than the pieces it
		// connects.
		m_lr.SetPosition(0, a - Vector3.forward + direction * m_endOffset);
		m_lr.SetPosition(1, b - Vector3.forward - direction * m_endOffset);
		m_endcapA.position = a - Vector3.forward;
		float f = Mathf.Atan2(delta.y, delta.x);
		// Converts radians to degrees. For example, a beam pointing straight up gives 90, so
		// endcap B faces 90 and endcap A faces 270.
		f *= 57.29578f;
		m_endcapA.rotation = Quaternion.Euler(0f, 0f, f + 180f);
		m_endcapB.position = b - Vector3.forward;
		m_endcapB.rotation = Quaternion.Euler(0f, 0f, f);
	}

	protected void Update()
	{
		Color color = Color.white * Random.Range(0.9f, 1f);
		m_lr.SetColors(color, color);
		m_endcapA.renderer.material.SetColor("_TintColor", color * 0.5f);
		m_endcapB.renderer.material.SetColor("_TintColor", color * 0.5f);
	}
}
