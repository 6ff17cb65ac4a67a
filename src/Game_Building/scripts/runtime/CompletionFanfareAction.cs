using UnityEngine;
using System.Collections;

/// <summary>
/// Action that plays the completion fanfare.
/// </summary>
[AddComponentMenu("")]
public class CompletionFanfareAction : Action
{
	public override string ActionName { get { return "Completion Fanfare"; } }
	
	protected override IEnumerator _StartAction()
	{
		// With no Skip override, a skipped queue does not play the fanfare.
		yield return CompletionFanfare.Go();
	}
}
