/*
 * Slides this object 150 units right over one second, then fills the thaum gauge over three
 * seconds by moving the two sprites' shared border. It then slides the object back towards its
 * start. Go returns the coroutine, so callers can yield on the whole sequence.
 */
using System.Collections;

using UnityEngine;

public class ThaumAnimationHack : MonoBehaviour
{
	public Sprite m_thaumFullSprite;
	public Sprite m_thaumEmptySprite;
	
	
	
	
	
	public Coroutine Go()
	{
		return StartCoroutine(_Go());
	}
	
	protected IEnumerator _Go()
	{
		const float kOutDuration = 1.0f;
		const float kThaumDuration = 3.0f;
		const float kInDuration = 1.0f;
		const float kDistance = 150.0f;
		
		Vector3 start = transform.position;
		
		// Kablam out
		for (float t = 0.0f; t < kOutDuration; t += Time.deltaTime)
		{
			transform.position = start + Vector3.right * Mathf.Lerp(0.0f, +kDistance, t);
			yield return 1;
		}
		
		// Thaumometer
		for (float t = 0.0f; t < kThaumDuration; t += Time.deltaTime)
		{
			// Runs from 0 towards 1 over three seconds; the full sprite's top border and the empty
			// sprite's bottom border always sum to one, for example 0.25 and 0.75 at 0.75 s.
			float unlerp = t / kThaumDuration;
			
			m_thaumFullSprite.m_topBorder = unlerp;
			m_thaumEmptySprite.m_bottomBorder = 1.0f - unlerp;
			
			m_thaumFullSprite.SyncWithAtlas();
			m_thaumEmptySprite.SyncWithAtlas();
			
			yield return 1;
		}
		
		// Kablam in
		for (float t = 0.0f; t < kInDuration; t += Time.deltaTime)
		{
			transform.position = start + Vector3.right * Mathf.Lerp(+kDistance, 0.0f, t);
			yield return 1;
		}
	}
}
