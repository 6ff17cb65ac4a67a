/*
 * Sets the game GUI's visibility to m_showGUI when played or skipped, so a skipped queue ends with
 * the same GUI state.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Shows the game's GUI
/// </summary>
[AddComponentMenu("")]
public class ShowGUIAction : Action
{
	public bool m_showGUI;
	
	public override string ActionName { get { return (m_showGUI ? "Show GUI" : "Hide GUI"); } }
	
	public override bool RequiresCritical { get { return false; } }
	public override bool RemovesCritical { get { return false; } }
	
	protected override IEnumerator _StartAction()
	{
		GameGUIManager.Visible = m_showGUI;
		// Showing also makes the GUI interactive; hiding leaves Interactive unchanged.
		if (m_showGUI) GameGUIManager.Interactive = true;
		yield break;
	}
	
	public override void Skip()
	{
		GameGUIManager.Visible = m_showGUI;
		if (m_showGUI) GameGUIManager.Interactive = true;
	}
}
