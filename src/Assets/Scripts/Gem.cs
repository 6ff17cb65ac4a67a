/*
 * A gem with a type index and an owning bucket. Each frame, for every type but the super type, it
 * turns its particle trail on while moving or in its finale, and it refreshes its input layer.
 * Finale spins the gem around the centroid it shares with two partners, then destroys it. Clicks
 * go to ZemManager.SelectGem.
 */
using UnityEngine;
using System.Collections;

public class Gem : MonoBehaviour
{
	public AudioClip clearSound;
	public int type;
	public Bucket bucket;
	public bool inFinale;

	/// <summary>
	/// Types run from 0 to numTypes-1; superType is the last of them.
	/// </summary>
	public static int numTypes = 5;

	public static int superType = 4;

	private void Update()
	{
		if (type != superType)
		{
			GetComponentInChildren<ParticleEmitter>().emit = inFinale || GetComponent<Mover>().isMoving;
		}
		CheckCollider();
	}

	public IEnumerator Finale(Gem otherA, Gem otherB)
	{
		AudioManager.PlaySFX(clearSound);
		inFinale = true;
		CheckCollider();
		Vector3 center = (transform.position + otherA.transform.position + otherB.transform.position) / 3f;
		Vector3 startOffset = transform.position - center;
		GetComponentInChildren<ParticleRenderer>().transform.localPosition = new Vector3(0f, 0f, -2f);
		float u = 0f;
		float startTime = Time.time;
		// Over one second of eased time, the gem turns 720 degrees while its radius shrinks to
		// zero. At u=0.5 it has turned 360 degrees at half its starting offset.
		while (u < 1f)
		{
			yield return 1;
			u = Mathf.InverseLerp(startTime, startTime + 1f, Time.time);
			u = Mathf.SmoothStep(0f, 1f, u);
			transform.position = center + Quaternion.Euler(0f, 0f, u * 720f) * startOffset * (1f - u);
		}
		Destroy(gameObject);
	}

	public void OnInputDown()
	{
		ZemManager.instance.SelectGem(this);
	}

	public void CheckCollider()
	{
		// A gem is selectable only at rest, outside its finale, and in the SelectGem or MojoMode
		// states.
		if (!GetComponent<Mover>().isMoving && !inFinale
			&& (ZemManager.instance.GameState == ZemGameState.SelectGem || ZemManager.instance.GameState == ZemGameState.MojoMode))
		{
			Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
		}
		else
		{
			Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
		}
	}
}
