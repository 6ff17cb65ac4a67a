/*
 * Calls BFGLib.RatingOpportunity both when played and when skipped, so skipping the action still
 * triggers it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Kick the BFGLib's rating opportunity
/// </summary>
[AddComponentMenu("")]
public class RatingPromptAction : Action
{	
	public override string ActionName { get { return "Rating Opportunity"; } }
	
	public override bool RequiresCritical { get { return false; } }
	public override bool RemovesCritical { get { return false; } }
	
	protected override IEnumerator _StartAction()
	{
		BFGLib.RatingOpportunity();
		// No wait follows the call; the coroutine ends right after it.
		yield break;
	}
	
	public override void Skip()
	{
		BFGLib.RatingOpportunity();
	}
}
