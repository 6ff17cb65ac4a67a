using UnityEngine;
using System.Collections;

/// <summary>
/// Pauses for the set number of seconds unless skipped.
/// </summary>
[AddComponentMenu("")]
public class WaitForSecondsAction : Action
{	
	public float m_seconds;
	
	public override string ActionName { get { return "Wait For Seconds"; } }
	
	public override bool AlwaysWaits { get { return true; } }
	
	protected override IEnumerator _StartAction()
	{
		// Skipping ends the pause at once.
		float endTime = Time.time + m_seconds;
		while (Time.time < endTime && !m_skipping)
		{
			yield return 1;
		}
		m_skipping = false;
	}
	
	/// <summary>
	/// Resets this instance when first added.
	/// </summary>
	protected void Reset()
	{
		// Forces waiting on; a non-waiting pause would delay nothing.
		m_wait = true;
	}
}
