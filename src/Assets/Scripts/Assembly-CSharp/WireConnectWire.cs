/*
 * Each frame, turns and stretches a uniformly colored wire mesh so it runs from this object to
 * m_target, then turns the target to match.
 */
using UnityEngine;

[AddComponentMenu("Puzzles/WireConnect/WireConnectWire")]
public class WireConnectWire : MonoBehaviour
{
	public Color m_color;
	public Transform m_target;
	
	public MeshFilter m_cap;
	
	// Length to subtract when the target plug is not in a socket.
	private float m_jackLength = 50;
	
	protected void Awake()
	{
		ColorMesh(GetComponent<MeshFilter>().mesh);
		ColorMesh(m_cap.mesh);
	}
	
	protected void LateUpdate()
	{
		// The angle is -atan2(x, y) in degrees, measured from the up axis, so a target straight to
		// the right gives -90.
		Vector3 direction = m_target.position - transform.position;
        direction.z = 0;

		// Update rotation of this wire.
        transform.localEulerAngles = new Vector3(0, 0, -57.29578f * Mathf.Atan2(direction.x, direction.y));
			
		// Update length of this wire.
		Vector3 newScale = transform.localScale;
		if (m_target && m_target.GetComponent<WireConnectPlug>() && m_target.GetComponent<WireConnectPlug>().m_currentSocket == null)
		{
			// While the plug is out of a socket the wire is shortened to leave room for the jack:
			// a distance of 200 gives a y scale of 150.
			newScale.y = direction.magnitude - m_jackLength;
		}
		else
		{
			newScale.y = direction.magnitude;
		}
		transform.localScale = newScale;
		
		m_target.transform.rotation = transform.rotation;
	}
	
	protected void ColorMesh(Mesh mesh)
	{
		// Gives every vertex the same color, so the mesh's material must use vertex colors to show
		// it.
		Color[] vertexColors = new Color[mesh.vertexCount];
		for(int i = 0; i < vertexColors.Length; i++)
		{
			vertexColors[i] = m_color;
		}
		mesh.colors = vertexColors;
	}
}
