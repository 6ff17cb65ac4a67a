/*
 * Advances the assigned book tutorial one step when the action starts, then finishes at once.
 */
using System.Collections;

public class BookTutorialAction : Action
{
	public BookTutorial m_tutorial;
	
	public override string ActionName
	{
		get { return "Book Tutorial"; }
	}

	
	
	
	
	protected override IEnumerator _StartAction()
	{
		m_tutorial.Advance();
		yield break;
	}
}
