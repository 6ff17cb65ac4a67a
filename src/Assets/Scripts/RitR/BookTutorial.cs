using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Should be on the same gameobject as the Book.
/// This object is used to progress the player forward through the little introductory tutorial
/// which tells them how to incorporate the book into gameplay, becoming a book monk.
/// </summary>
public class BookTutorial : MonoBehaviour
{
	/// <summary>
	/// A big, invisible GameObject that intercepts raycasts to keep the player from
	/// clicking whilst in a tutorial sequence of messages or tooltips.
	/// </summary>
	public GameObject m_blocker;
	
	/// <summary>
	/// A button press in the middle of the screen that moves the tutorial to the next
	/// state when pressed.
	/// </summary>
	public GameObject m_button;
	
	/// <summary>
	/// The steps of the tutorial, in order: each one sets the book tab, the button
	/// location and the panes to show.
	/// </summary>
	public BookTutorialState[] m_states;
	public BookTutorialPane[] m_panes;
	public PopupMessage m_postTutorialMessage;
	
	/// <summary>
	/// -1 so the first Advance moves to state 0.
	/// </summary>
	protected int m_stateIndex = -1;
	
	public Coroutine Advance()
	{
		return StartCoroutine( _Advance() );
	}

	protected IEnumerator _Advance()
	{
		yield return 1; // You have to wait at least one frame for the hothandlers to update
		m_stateIndex++;
		if( m_stateIndex < m_states.Length )
		{
			BookTutorialState state = m_states[ m_stateIndex ];
			// The blocker catches raycasts for the whole step.
			Layer.SetLayerRecursive( m_blocker.gameObject, Layer.Default );
			
			m_button.transform.localPosition = state.m_buttonLocation;
			// The button stays unclickable while panes change, so a step cannot be advanced
			// mid-transition.
			Layer.SetLayerRecursive( m_button.gameObject, Layer.IgnoreRaycast );
			
			// Before the book is fixed, this setter forces the journal tab.
			Book.CurrentTab = state.m_bookTab;
			
			foreach( BookTutorialPane btp in m_panes )
			{
				// Panes are hidden one after another, each waited on before the next.
				yield return btp.Hide();
			}
			yield return new WaitForSeconds( 0.1f );
			foreach( BookTutorialPane btp in state.m_show )
			{
				yield return btp.Show();
			}
			
			Layer.SetLayerRecursive( m_button.gameObject, Layer.Default );
		}
		else
		{
			// Past the last state, and on every later Advance, the book closes, input is released
			// and the panes hide without waiting.
			Book.Open = false;
			Layer.SetLayerRecursive( m_blocker.gameObject, Layer.IgnoreRaycast );
			Layer.SetLayerRecursive( m_button.gameObject, Layer.IgnoreRaycast );
			foreach( BookTutorialPane btp in m_panes )
			{
				btp.Hide();
			}
			
			if( m_postTutorialMessage != null )
			{
				PopupMessageDisplay.ShowMessage( m_postTutorialMessage );
			}
		}
	}
}

[System.Serializable]
public class BookTutorialState
{
	public string m_stateName;
	public BookTutorialPane[] m_show;
	public Vector3 m_buttonLocation;
	public BookTab m_bookTab;
}
