using UnityEngine;
using System.Collections;

/// <summary>
/// A tile that can be rotated by tapping, used for a part of TileRotatePuzzle.
/// </summary>

[AddComponentMenu("Puzzles/Tile Rotation/Tile Rotate Tile")]
public class TileRotateTile : MonoBehaviour
{
	/// <summary>
	/// Time taken, in seconds, for a rotation of the tile.
	/// </summary>
	public float m_rotateTime = 0.2f;
	
	/// <summary>
	/// Number of 90 degree rotations from correct, one of 0, 1, 2 and 3.
	/// </summary>
	private int m_direction;
	
	/// <summary>
	/// Set when the tile is actively rotating. No input while animating.
	/// </summary>
	private bool m_animating;
	
	public TileRotatePuzzle Owner { get; set; }
	public bool Correct { 
		get { 
			return m_direction == 0;
		} 
		set 
		{
			if (value)
			{
				m_direction = 0;
			}
			else
			{
				// The int Random.Range excludes its upper bound, so a fresh tile gets 1 to 3 and
				// never starts solved.
				m_direction = Random.Range(1, 4);
				transform.eulerAngles = new Vector3(0, 0, m_direction * 90);
			}
		}
	}

	private void Start()
	{
		Correct = false;
	}

	private void OnInputDown()
	{
		if (!m_animating)
		{
			StartCoroutine(Rotate());
		}
	}
	
	private IEnumerator Rotate()
	{
		// Blocks new taps until this rotation ends.
		m_animating = true;
		
		if (Owner != null)
		{
			Owner.MakeSound();
		}
		
		// Each tap adds 90° to the current angle.
		float initialRot = transform.eulerAngles.z;
		
		for (float t = 0f; t < m_rotateTime; t += Time.deltaTime)
		{
			float rot = Mathf.Lerp(0, 90, Mathf.SmoothStep(0, 1, t / m_rotateTime));
			Vector3 newAngles = new Vector3(0, 0, initialRot + rot);
			transform.eulerAngles = newAngles;
			yield return 1;
		}
		
		// Snaps to the exact angle so frame-time drift can't build up. From 3 (270°), a tap gives
		// 0.
		m_direction = (m_direction + 1) % 4;
		transform.eulerAngles = new Vector3(0, 0, m_direction * 90);
		
		if (Owner == null)
		{
			Debug.LogError("TileRotateTile " + name + " doesn't know where its owner TileRotatePuzzle is.");
		}
		else
		{
			Owner.CheckComplete();
		}
		
		m_animating = false;
	}
}
