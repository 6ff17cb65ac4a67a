/*
 * Moves its transform to a point as a coroutine with smoothstep easing, then runs the optional
 * callback. isMoving marks a move in progress, and FinishMovement clears it, snapping to the end
 * point and stopping the loop on its next frame. DelayedMoveTo stores the end point and sets
 * isMoving before waiting, so a snap during the delay still lands on the target.
 */
using UnityEngine;
using System.Collections;

public class Mover : MonoBehaviour
{
	private Vector3 moveEndPoint;
	private Vector3 moveStartPoint;
	private float moveStartTime;
	private float moveEndTime;
	private Mover.callbackDelegate callback;
	public bool isMoving;

	public delegate void callbackDelegate();

	public IEnumerator MoveTo(Vector3 point, float time)
	{
		yield return StartCoroutine(MoveTo(point, time, null));
	}

	public IEnumerator MoveTo(Vector3 point, float time, AudioClip moveSound)
	{
		if (moveSound != null)
		{
			AudioManager.PlaySFX(moveSound);
		}
		isMoving = true;
		moveStartPoint = transform.position;
		moveEndPoint = point;
		moveStartTime = Time.time;
		moveEndTime = moveStartTime + time;
		float u = 0f;
		// A time of zero or less skips the loop and snaps at once.
		while (u < 1f && moveEndTime > moveStartTime)
		{
			yield return 1;
			// Stops here once FinishMovement has cleared the flag.
			if (!isMoving)
			{
				break;
			}
			u = Mathf.InverseLerp(moveStartTime, moveEndTime, Time.time);
			transform.position = new Vector3(
				Mathf.SmoothStep(moveStartPoint.x, moveEndPoint.x, u),
				Mathf.SmoothStep(moveStartPoint.y, moveEndPoint.y, u),
				Mathf.SmoothStep(moveStartPoint.z, moveEndPoint.z, u));
		}
		isMoving = false;
		transform.position = moveEndPoint;
		if (callback != null)
		{
			callback();
		}
	}

	public IEnumerator DelayedMoveTo(Vector3 point, float time, float delayTime)
	{
		yield return StartCoroutine(DelayedMoveTo(point, time, delayTime, null));
	}

	public IEnumerator DelayedMoveTo(Vector3 point, float time, float delayTime, AudioClip moveSound)
	{
		// Setting the flag during the delay keeps the gem counted as moving for match and input
		// checks.
		isMoving = true;
		moveEndPoint = point;
		yield return new WaitForSeconds(delayTime);
		yield return StartCoroutine(MoveTo(point, time, moveSound));
	}

	public void FinishMovement()
	{
		if (isMoving)
		{
			isMoving = false;
			transform.position = moveEndPoint;
		}
	}

	public void SetCallback(Mover.callbackDelegate callback)
	{
		this.callback = callback;
	}

	public void SelfDestruct()
	{
		Destroy(gameObject);
	}
}
