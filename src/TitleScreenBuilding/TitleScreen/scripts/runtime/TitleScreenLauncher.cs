/*
 * Opens the main menu on Start and hides the game GUI.
 */
using UnityEngine;

public class TitleScreenLauncher : MonoBehaviour
{
	private void Start()
	{		
		// show title screen
		SystemGUI.StartMainMenu();
		GameGUIManager.Visible = false;
	}
}
