using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a popup message (from the popup message display) for the given popup message.
/// </summary>
[AddComponentMenu("")]
public class ShowPopupMessageAction : Action
{
	public PopupMessage m_popupMessage;
	
	public override string ActionName { get { return "Show Popup Message"; } }
	
	protected override IEnumerator _StartAction()
	{
		PopupMessageDisplay.ShowMessage(m_popupMessage);
		// Nothing to wait for: the message shows and the queue moves on.
		m_skipping = false;
		yield break;
	}
	
	public override void Skip()
	{
		PopupMessageDisplay.ShowMessage(m_popupMessage);
	}
}
