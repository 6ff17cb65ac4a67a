using UnityEngine;
using System.Collections;

/// <summary>
/// On start, grows the object from zero to its authored scale over springTime seconds with
/// Mathfx.MyBerp easing, then sets that exact scale.
/// </summary>
public class SpringOut : MonoBehaviour
{
	public Vector3 _startScale;
	public float springTime = 0.75f;

	private void Start()
	{
		_startScale = transform.localScale;
		StartCoroutine(Spring());
	}

	private IEnumerator Spring()
	{
		float t = 0f;
		while (t < springTime)
		{
			float u = t / springTime;
			transform.localScale = new Vector3(
				Mathfx.MyBerp(0f, _startScale.x, u),
				Mathfx.MyBerp(0f, _startScale.y, u),
				Mathfx.MyBerp(0f, _startScale.z, u));
			yield return 1;
			t += Time.deltaTime;
		}
		transform.localScale = _startScale;
	}
}
