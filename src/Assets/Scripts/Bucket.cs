/*
 * Holds a bucket's gems, lays them out on a hexagonal spiral of offsets centred on the bucket, and
 * animates each gem to a slot through its Mover coroutines. CalculateBaseGemPositions fills a
 * static table shared by every bucket, so it must run before any layout call, with a count at
 * least as large as any bucket's gem count. Every frame a coroutine asks ZemManager to match three
 * gems of one type, but only in non-central buckets whose gems are all at rest. A click becomes a
 * bucket selection unless the bucket already holds a triple.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Bucket : MonoBehaviour
{
	[HideInInspector]
	public Bucket nextBucket;

	private List<Gem> m_gems;

	private static Vector3[] baseGemPositions;

	public AudioClip moveSound;

	public List<Gem> Gems
	{
		get
		{
			if (m_gems == null)
			{
				m_gems = new List<Gem>();
			}
			return m_gems;
		}
	}

	/// <summary>
	/// Walks outward ring by ring in 60-degree steps of 40 units. For example, index 0 is the
	/// origin, index 1 is (40,0), and the next five are (20,-34.6), (-20,-34.6), (-40,0),
	/// (-20,34.6) and (20,34.6), closing ring 1. Index 7 then starts ring 2 at (60,34.6).
	/// </summary>
	public static void CalculateBaseGemPositions(int upTo)
	{
		// Returns without touching the table, so any earlier table stays in use.
		if (upTo == 0)
		{
			Debug.LogWarning("Cannot calculate position with 0 gems");
			return;
		}
		float spacing = 40f;
		baseGemPositions = new Vector3[upTo];
		baseGemPositions[0] = Vector3.zero;
		Vector3 right = new Vector3(1f, 0f, 0f) * spacing;
		// 0.8660254 is sin 60 degrees, so upRight is a unit step at 60 degrees scaled by the
		// spacing.
		Vector3 upRight = new Vector3(0.5f, 0.8660254f, 0f) * spacing;
		int ring = 1;
		int side = 0;
		int index = 1;
		while (index < baseGemPositions.Length)
		{
			switch (side)
			{
			case 0:
				baseGemPositions[index] = baseGemPositions[index - 1] + right;
				side++;
				index++;
				break;
			case 1:
				// This side takes ring-1 steps, so ring 1 adds nothing here; side 0 has already
				// stepped outward onto the new ring.
				for (int step = 0; step < ring - 1 && index < baseGemPositions.Length; index++, step++)
				{
					baseGemPositions[index] = baseGemPositions[index - 1] + right - upRight;
				}
				side++;
				break;
			case 2:
				for (int step = 0; step < ring && index < baseGemPositions.Length; index++, step++)
				{
					baseGemPositions[index] = baseGemPositions[index - 1] - upRight;
				}
				side++;
				break;
			case 3:
				for (int step = 0; step < ring && index < baseGemPositions.Length; index++, step++)
				{
					baseGemPositions[index] = baseGemPositions[index - 1] - right;
				}
				side++;
				break;
			case 4:
				for (int step = 0; step < ring && index < baseGemPositions.Length; index++, step++)
				{
					baseGemPositions[index] = baseGemPositions[index - 1] - right + upRight;
				}
				side++;
				break;
			case 5:
				for (int step = 0; step < ring && index < baseGemPositions.Length; index++, step++)
				{
					baseGemPositions[index] = baseGemPositions[index - 1] + upRight;
				}
				side++;
				break;
			case 6:
				for (int step = 0; step < ring && index < baseGemPositions.Length; index++, step++)
				{
					baseGemPositions[index] = baseGemPositions[index - 1] + right;
				}
				side = 0;
				ring++;
				break;
			}
		}
	}

	private void Update()
	{
		// A new check starts every frame, and most of these return at once through the guards
		// below.
		StartCoroutine(CheckForMatches());
	}

	private IEnumerator CheckForMatches()
	{
		if (this == ZemManager.instance.centralBucket)
		{
			yield break;
		}
		// Matches are judged only once every gem has settled in its slot.
		if (Gems.Find(g => g.GetComponent<Mover>().isMoving) != null)
		{
			yield break;
		}
		if (Gems.Count < 3)
		{
			yield break;
		}
		// A match is pure when the triple is the bucket's whole contents.
		bool isPureMatch = Gems.Count == 3;
		for (int i = 0; i < Gem.numTypes; i++)
		{
			List<Gem> singleType = GemsOfType(i);
			if (singleType.Count < 3)
			{
				continue;
			}
			bool isSuperMatch = i == Gem.superType;
			// Only the first three gems of the type are passed, and the next type is checked only
			// after this Match finishes.
			yield return StartCoroutine(ZemManager.instance.Match(this, singleType[0], singleType[1], singleType[2], isPureMatch, isSuperMatch, false));
		}
	}

	public void AddGem(Gem gem)
	{
		Gems.Add(gem);
		gem.bucket = this;
		// Gems nearest the new gem claim their slots first, and each takes the nearest remaining
		// slot. The new gem sorts first at distance zero, so it lands in the slot closest to where
		// it is now.
		CompareByDistanceFromPoint gemComparer = new CompareByDistanceFromPoint(gem.transform.position);
		Gems.Sort(gemComparer.Compare);
		List<Vector3> positions = GetGemPositionList(Gems.Count);
		for (int i = 0; i < Gems.Count; i++)
		{
			CompareByDistanceFromPoint positionComparer = new CompareByDistanceFromPoint(Gems[i].transform.position);
			positions.Sort(positionComparer.Compare);
			StartCoroutine(Gems[i].GetComponent<Mover>().MoveTo(positions[0], 0.3f));
			positions.RemoveAt(0);
		}
	}

	/// <summary>
	/// The gems list must be non-empty, because its last element is read by index. Existing gems
	/// are ordered by distance from the incoming gem farthest from the bucket, then placed first.
	/// </summary>
	public void AddGems(List<Gem> gems)
	{
		CompareByDistanceFromPoint bucketComparer = new CompareByDistanceFromPoint(transform.position);
		gems.Sort(bucketComparer.Compare);
		Vector3 farthest = gems[gems.Count - 1].transform.position;
		CompareByDistanceFromPoint farthestComparer = new CompareByDistanceFromPoint(farthest);
		Gems.Sort(farthestComparer.Compare);
		Gems.AddRange(gems);
		foreach (Gem gem in gems)
		{
			gem.bucket = this;
		}
		List<Vector3> positions = GetGemPositionList(Gems.Count);
		for (int i = 0; i < Gems.Count - gems.Count; i++)
		{
			CompareByDistanceFromPoint positionComparer = new CompareByDistanceFromPoint(Gems[i].transform.position);
			positions.Sort(positionComparer.Compare);
			StartCoroutine(Gems[i].GetComponent<Mover>().MoveTo(positions[0], 0.3f));
			positions.RemoveAt(0);
		}
		// Incoming gems pick slots from farthest to nearest, but their delays grow with that
		// order. With three incoming gems, the farthest waits 0.12 s, the middle one 0.06 s and
		// the nearest 0 s.
		for (int i = Gems.Count - 1; i >= Gems.Count - gems.Count; i--)
		{
			CompareByDistanceFromPoint positionComparer = new CompareByDistanceFromPoint(Gems[i].transform.position);
			positions.Sort(positionComparer.Compare);
			StartCoroutine(Gems[i].GetComponent<Mover>().DelayedMoveTo(positions[0], 0.3f, 0.06f * (i - Gems.Count + gems.Count), moveSound));
			positions.RemoveAt(0);
		}
	}

	/// <summary>
	/// Reassigns every gem to the nearest free slot in list order.
	/// </summary>
	public void JuggleGems()
	{
		List<Vector3> positions = GetGemPositionList(Gems.Count);
		for (int i = 0; i < Gems.Count; i++)
		{
			CompareByDistanceFromPoint positionComparer = new CompareByDistanceFromPoint(Gems[i].transform.position);
			positions.Sort(positionComparer.Compare);
			StartCoroutine(Gems[i].GetComponent<Mover>().MoveTo(positions[0], 0.3f));
			positions.RemoveAt(0);
		}
	}

	public void MoveAllGems(Bucket destination)
	{
		// The source list itself is passed, and AddGems sorts it in place. Clear must come after
		// the copy into the destination, or nothing would move.
		destination.AddGems(Gems);
		Gems.Clear();
	}

	public void MoveGem(Gem g, Bucket destination)
	{
		Gems.Remove(g);
		destination.AddGem(g);
	}

	public void SnapGems()
	{
		// Ending the moves makes any running MoveTo coroutines exit on their next frame.
		foreach (Gem gem in Gems)
		{
			gem.GetComponent<Mover>().FinishMovement();
		}
	}

	public Vector3 GetPositionForGem(int index, int gemCount)
	{
		// Subtracting the centroid of the first gemCount offsets centres the group on the bucket.
		// With two gems the offsets are (0,0) and (40,0), the centroid is (20,0), and the gems sit
		// 20 units either side of the bucket.
		Vector3 center = Vector3.zero;
		for (int i = 0; i < gemCount; i++)
		{
			center += baseGemPositions[i];
		}
		center /= gemCount;
		// Gems are drawn 2 units along -z from the bucket.
		Vector3 depthOffset = -Vector3.forward * 2f;
		return transform.position + depthOffset + baseGemPositions[index] - center;
	}

	public List<Vector3> GetGemPositionList(int count)
	{
		List<Vector3> positions = new List<Vector3>();
		Vector3 center = Vector3.zero;
		for (int i = 0; i < count; i++)
		{
			center += baseGemPositions[i];
		}
		center /= count;
		Vector3 depthOffset = -Vector3.forward * 2f;
		for (int i = 0; i < count; i++)
		{
			positions.Add(transform.position + depthOffset + baseGemPositions[i] - center);
		}
		return positions;
	}

	public List<Gem> GemsOfType(int type)
	{
		return Gems.FindAll(g => g.type == type);
	}

	public void OnInputDown()
	{
		// A bucket holding three of one type cannot be selected.
		for (int i = 0; i < Gem.numTypes; i++)
		{
			List<Gem> ofType = GemsOfType(i);
			if (ofType.Count >= 3)
			{
				return;
			}
		}
		ZemManager.instance.SelectBucket(this);
	}

	public void CheckCollider()
	{
		// The bucket is put on its default layer only in the SelectBucket state.
		if (ZemManager.instance.GameState == ZemGameState.SelectBucket)
		{
			Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
		}
		else
		{
			Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
		}
	}
}
