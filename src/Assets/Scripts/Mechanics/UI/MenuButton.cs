/*
 * Opens the in-game menu when the button is pressed.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour
{

    public void OnButtonPressed()
    {
        SystemGUI.StartInGameMenu();
    }
}
