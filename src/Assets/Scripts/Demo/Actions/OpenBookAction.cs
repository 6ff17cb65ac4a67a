/*
 * Opens the book by setting its static Open flag, then finishes within the same frame.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("")]
public class OpenBookAction : Action
{	
	public override string ActionName
	{
		get { return "Open Book"; }
	}
	
	
	
	protected override IEnumerator _StartAction()
	{
		Book.Open = true;
		yield break;
	}
}
