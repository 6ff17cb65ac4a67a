/*
 * Plays the next taunt from the taunt manager when started, then finishes within the same frame.
 */
using System.Collections;

using UnityEngine;

[AddComponentMenu("")]
public class PandoraTauntAction : Action
{
	public override string ActionName
	{
		get { return "Pandora Taunt"; }
	}
	
	
	
	
	
	protected override IEnumerator _StartAction()
	{
		PandoraTauntManager.PlayNextTaunt();
		yield break;
	}
}
