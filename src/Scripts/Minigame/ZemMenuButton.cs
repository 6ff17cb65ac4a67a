/*
 * Clicking this object opens the in-game menu through SystemGUI.
 */
using UnityEngine;

public class ZemMenuButton : MonoBehaviour
{
	protected void OnInputDown ()
	{
		SystemGUI.StartInGameMenu();
	}
}
