/*
 * Holds one grid piece: its cell, whether it is a target, its starting emissions, and four
 * reflection tables written in the piece's own frame. The piece's z rotation is bucketed into 0,
 * 90, 180 or 270 degrees, and LocalDirectionToWorld and WorldDirectionToLocal use that to convert
 * between the tables and the grid. SetEmitting, IsEmitting and IsHit hold the per-firing state
 * that LaserGridLevel clears and rebuilds. Rotate turns the piece a quarter turn, Fly animates its
 * entry and exit, and a release reports the piece to the parent level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaserGridPiece : MonoBehaviour
{
	public bool m_isTarget;

	public int m_gridX;

	public int m_gridY;

	public LaserGridDirection[] m_emission;

	public LaserGridDirection[] m_reflectNorth;

	public LaserGridDirection[] m_reflectSouth;

	public LaserGridDirection[] m_reflectEast;

	public LaserGridDirection[] m_reflectWest;

	public SpriteUV m_spriteUVWhenHit;

	/// <summary>
	/// Created on first use, so IsEmitting and ClearEmitting both treat null as empty.
	/// </summary>
	protected List<LaserGridDirection> m_currentlyEmitting;

	protected bool m_isHit;

	/// <summary>
	/// Captured in Awake, so IsHit can fade back to the piece's original image.
	/// </summary>
	protected SpriteUV m_defaultSpriteUV;

	public bool IsHit
	{
		get
		{
			return m_isHit;
		}
		set
		{
			m_isHit = value;
			// Pieces without a hit image keep their look and only track the flag.
			if (m_isHit && m_spriteUVWhenHit != null)
			{
				GetComponent<Sprite>().FadeToSpriteUV(m_spriteUVWhenHit, 0.1f);
			}
			if (!m_isHit && m_spriteUVWhenHit != null)
			{
				GetComponent<Sprite>().FadeToSpriteUV(m_defaultSpriteUV, 0.1f);
			}
		}
	}

	public Coroutine Rotate()
	{
		return StartCoroutine(_Rotate());
	}

	protected IEnumerator _Rotate()
	{
		float rotateTime = 0.2f;
		float sinceStart = 0f;
		Quaternion startRotation = base.transform.localRotation;
		// Each call adds a 90-degree counterclockwise quarter turn to the current rotation.
		Quaternion endRotation = base.transform.localRotation * Quaternion.Euler(0f, 0f, 90f);
		while (sinceStart < 1f)
		{
			base.transform.localRotation = Quaternion.Slerp(startRotation, endRotation, sinceStart);
			yield return 1;
			// The time step is added after the yield, so the loop reaches 1 in about 0.2 s no
			// matter the frame rate.
			sinceStart += Time.deltaTime / rotateTime;
		}
		base.transform.localRotation = endRotation;
		// Snaps the final angle to an exact multiple of 90 to remove drift from the slerp. The
		// angle is split into 45-degree octants that pair into quarters, so 359.99 (octant 7)
		// snaps to 0 and 89.9 (octant 1) snaps to 90.
		int octant = Mathf.FloorToInt(Mathfx.NormalizeAngle360(base.transform.localRotation.eulerAngles.z) / 45f) % 8;
		if (octant == 0 || octant == 7)
		{
			base.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		}
		else if (octant == 1 || octant == 2)
		{
			base.transform.localRotation = Quaternion.Euler(0f, 0f, 90f);
		}
		else if (octant == 3 || octant == 4)
		{
			base.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
		}
		else if (octant == 5 || octant == 6)
		{
			base.transform.localRotation = Quaternion.Euler(0f, 0f, 270f);
		}
	}

	public bool IsEmitting(LaserGridDirection dir)
	{
		if (m_currentlyEmitting == null)
		{
			return false;
		}
		return m_currentlyEmitting.Contains(dir);
	}

	public void SetEmitting(LaserGridDirection dir)
	{
		if (m_currentlyEmitting == null)
		{
			m_currentlyEmitting = new List<LaserGridDirection>();
		}
		// Duplicates are ignored, so each direction is listed at most once.
		if (!m_currentlyEmitting.Contains(dir))
		{
			m_currentlyEmitting.Add(dir);
		}
	}

	public void ClearEmitting()
	{
		if (m_currentlyEmitting != null)
		{
			m_currentlyEmitting.Clear();
		}
	}

	public LaserGridDirection LocalDirectionToWorld(LaserGridDirection dir)
	{
		// Uses the same octant bucketing as _Rotate. At 90 degrees, a local direction turns one
		// step counterclockwise: East becomes North and South becomes East.
		int octant = Mathf.FloorToInt(Mathfx.NormalizeAngle360(base.transform.localRotation.eulerAngles.z) / 45f) % 8;
		if (octant == 0 || octant == 7)
		{
			return dir;
		}
		if (octant == 1 || octant == 2)
		{
			if (dir == LaserGridDirection.East)
			{
				return LaserGridDirection.North;
			}
			if (dir == LaserGridDirection.North)
			{
				return LaserGridDirection.West;
			}
			if (dir == LaserGridDirection.West)
			{
				return LaserGridDirection.South;
			}
			return LaserGridDirection.East;
		}
		if (octant == 3 || octant == 4)
		{
			if (dir == LaserGridDirection.East)
			{
				return LaserGridDirection.West;
			}
			if (dir == LaserGridDirection.North)
			{
				return LaserGridDirection.South;
			}
			if (dir == LaserGridDirection.West)
			{
				return LaserGridDirection.East;
			}
			return LaserGridDirection.North;
		}
		if (dir == LaserGridDirection.East)
		{
			return LaserGridDirection.South;
		}
		if (dir == LaserGridDirection.North)
		{
			return LaserGridDirection.East;
		}
		if (dir == LaserGridDirection.West)
		{
			return LaserGridDirection.North;
		}
		return LaserGridDirection.West;
	}

	/// <summary>
	/// Undoes LocalDirectionToWorld for the same rotation. At 90 degrees, world North maps back to
	/// local East.
	/// </summary>
	public LaserGridDirection WorldDirectionToLocal(LaserGridDirection dir)
	{
		int octant = Mathf.FloorToInt(Mathfx.NormalizeAngle360(base.transform.localRotation.eulerAngles.z) / 45f) % 8;
		if (octant == 0 || octant == 7)
		{
			return dir;
		}
		if (octant == 1 || octant == 2)
		{
			if (dir == LaserGridDirection.East)
			{
				return LaserGridDirection.South;
			}
			if (dir == LaserGridDirection.North)
			{
				return LaserGridDirection.East;
			}
			if (dir == LaserGridDirection.West)
			{
				return LaserGridDirection.North;
			}
			return LaserGridDirection.West;
		}
		if (octant == 3 || octant == 4)
		{
			if (dir == LaserGridDirection.East)
			{
				return LaserGridDirection.West;
			}
			if (dir == LaserGridDirection.North)
			{
				return LaserGridDirection.South;
			}
			if (dir == LaserGridDirection.West)
			{
				return LaserGridDirection.East;
			}
			return LaserGridDirection.North;
		}
		if (dir == LaserGridDirection.East)
		{
			return LaserGridDirection.North;
		}
		if (dir == LaserGridDirection.North)
		{
			return LaserGridDirection.West;
		}
		if (dir == LaserGridDirection.West)
		{
			return LaserGridDirection.South;
		}
		return LaserGridDirection.East;
	}

	public Coroutine Fly(Vector3 destination, float spin, float duration, float delay, bool fadeInOnStart, bool fadeOutOnArrival)
	{
		return StartCoroutine(_Fly(destination, spin, duration, delay, fadeInOnStart, fadeOutOnArrival));
	}

	/// <summary>
	/// The sprite image is read before anything changes, so a fade-in can restore it after the
	/// sprite is blanked.
	/// </summary>
	protected IEnumerator _Fly(Vector3 destination, float spin, float duration, float delay, bool fadeInOnStart, bool fadeOutOnArrival)
	{
		Sprite sprite = GetComponent<Sprite>();
		SpriteUV startSprite = sprite.m_spriteUV;
		if (fadeInOnStart)
		{
			// Hides the piece instantly for the whole delay, so staggered pieces do not show at
			// the source before they launch.
			sprite.FadeToSpriteUV(null, 0f);
		}
		yield return new WaitForSeconds(delay);
		if (fadeInOnStart)
		{
			sprite.FadeToSpriteUV(startSprite, 0.05f);
		}
		Vector2 startPosition = new Vector2(base.transform.position.x, base.transform.position.y);
		float startTime = Time.time;
		float startSpin = base.transform.rotation.eulerAngles.z;
		const float startScale = 0.3f;
		while (startTime + duration > Time.time)
		{
			float t = (Time.time - startTime) / duration;
			// Only x and y follow the curve; z stays as it was during the flight.
			Vector2 bezier = Mathfx.Swing(startPosition, new Vector2(destination.x, destination.y), 1f, t);
			base.transform.position = new Vector3(bezier.x, bezier.y, base.transform.position.z);
			base.transform.rotation = Quaternion.Euler(0f, 0f, startSpin + spin * t);
			if (fadeOutOnArrival)
			{
				// Flips the scale ramp. A normal flight grows from 0.3 to 1.0 and an exit shrinks
				// from 1.0 to 0.3; at t = 0.5 both are 0.65.
				t = 1f - t;
			}
			base.transform.localScale = Vector3.one * (startScale + t * 0.7f);
			yield return 1;
		}
		// Snaps exactly to the destination, including its z, because the loop stops on time and
		// not on position.
		base.transform.position = destination;
		// A spin of 720 ends two full turns later, back at the starting angle.
		base.transform.rotation = Quaternion.Euler(0f, 0f, startSpin + spin);
		if (!fadeOutOnArrival)
		{
			base.transform.localScale = Vector3.one;
		}
		if (fadeOutOnArrival)
		{
			// Exiting pieces keep their shrunken scale and finish with the sprite blanked.
			yield return sprite.FadeToSpriteUV(null, 0.05f);
		}
	}

	protected void Awake()
	{
		m_defaultSpriteUV = GetComponent<Sprite>().m_spriteUV;
	}

	/// <summary>
	/// The piece's parent must carry the LaserGridLevel that owns it.
	/// </summary>
	protected void OnInputUp(Vector2 position)
	{
		base.transform.parent.GetComponent<LaserGridLevel>().OnPieceSelected(this);
	}
}
