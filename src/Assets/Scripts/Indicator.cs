/*
 * Rotates an arrow toward the current bucket. Setting the bucket to null hides the arrow and every
 * glow; setting a bucket shows them, except pipGlow, and stores a target angle. Update turns the
 * arrow by rotateFactor times the shortest signed angle to that target each second. bucketGlow
 * shows within 1 degree of the target and pipGlow within 2.
 */
using UnityEngine;

public class Indicator : MonoBehaviour
{
	public float rotateFactor;
	public GameObject arrowGraphic;
	public GameObject bucketGlow;
	public GameObject bigBucketGlow;
	public GameObject pipGlow;

	private Bucket _currentBucket;

	private float _trackToAngle;

	public Bucket currentBucket
	{
		get
		{
			return _currentBucket;
		}
		set
		{
			if (value == null)
			{
				_currentBucket = null;
				gameObject.active = false;
				arrowGraphic.active = false;
				bucketGlow.active = false;
				bigBucketGlow.active = false;
				pipGlow.active = false;
				return;
			}
			gameObject.active = true;
			arrowGraphic.active = true;
			bucketGlow.active = true;
			bigBucketGlow.active = true;
			GoToBucket(value);
		}
	}

	private void GoToBucket(Bucket b)
	{
		_currentBucket = b;
		Vector3 direction = b.transform.position - transform.position;
		// Atan2 measures from +x, and subtracting 90 makes the angle measured from +y, so a bucket
		// straight above gives 0.
		_trackToAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90f;
	}

	private void Awake()
	{
		currentBucket = null;
	}

	private void Update()
	{
		float delta = ShortestAngle(transform.eulerAngles.z, _trackToAngle);
		bucketGlow.active = Mathf.Abs(delta) < 1f;
		pipGlow.active = Mathf.Abs(delta) < 2f;
		transform.Rotate(new Vector3(0f, 0f, delta * rotateFactor * Time.deltaTime));
	}

	public static float ShortestAngle(float a, float b)
	{
		return WrapAngle(b - a);
	}

	/// <summary>
	/// The remainder keeps its sign, and one correction brings the result into -180..180. For
	/// example, 350 becomes -10 and -190 becomes 170.
	/// </summary>
	public static float WrapAngle(float angle)
	{
		angle %= 360f;
		if (angle < -180f)
		{
			angle += 360f;
		}
		else if (angle > 180f)
		{
			angle -= 360f;
		}
		return angle;
	}
}
