/*
 * Opens the referenced zoomup as a queued step and waits out its zoom time unless skipped;
 * skipping opens it at once instead.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Opens a zoomup.
/// </summary>
[AddComponentMenu("")]
public class OpenZoomupAction : Action
{
	public Zoomup m_zoomup;
	
	public override string ActionName { get { return "Open Zoomup"; } }
	
	public override bool RequiresCritical { get { return false; } }
	public override bool RemovesCritical { get { return false; } }
	
	protected override IEnumerator _StartAction()
	{
		m_zoomup.Open();
		
		/// wait while zoomup opens
		float endTime = Time.time + m_zoomup.m_zoomTime;
		while (Time.time < endTime && !m_skipping)
		{
			yield return 1;
		}
		m_skipping = false;
		yield break;
	}
	
	public override void Skip()
	{
		float oldTime = m_zoomup.m_zoomTime;
		// Open runs with a zero zoom time, and the old value is put back so later plays use it.
		m_zoomup.m_zoomTime = 0f;
		m_zoomup.Open();
		m_zoomup.m_zoomTime = oldTime;
	}
}
