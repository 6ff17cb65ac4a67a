using UnityEngine;
using System.Collections;

/// <summary>
/// Action that triggers a zoomup to close.  Currently blasts it closed.
/// </summary>
[AddComponentMenu("")]
public class CloseZoomupAction : Action
{
	public override string ActionName { get { return "Close Zoomup"; } }
	
	protected override IEnumerator _StartAction()
	{
		// Acts on whichever zoomup is current, not on a referenced one.
		yield return Zoomup.Current.Close();
	}
	
	public override void Skip()
	{
		// Closes without waiting.
		Zoomup.Current.Close();
	}
}
