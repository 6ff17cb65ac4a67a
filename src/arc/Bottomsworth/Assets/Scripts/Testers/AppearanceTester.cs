/*
 * Loads state variables in Awake, before any OnGUI call, then shows two buttons that flip testBool
 * and testInt between their two values.
 */
using UnityEngine;

[AddComponentMenu("")]
public class AppearanceTester : MonoBehaviour 
{
	public TextAsset stateVars;

  void Awake() {
    Debug.Log("State Manager GO!");
    StateManager.LoadStateVariables(stateVars);
  }

  void OnGUI() {

    if (!StateManager.GetBool("testBool")) {
      if (GUI.Button(new Rect(0,0,100,100), "SET BOOL TRUE")) {
        StateManager.Set ("testBool", true);
      }
    }
    else {
      if (GUI.Button(new Rect(0,0,100,100), "SET BOOL FALSE")) {
        StateManager.Set ("testBool", false);
      }
    }

    // Any nonzero testInt shows the button that resets it to 0.
    if (StateManager.GetInt ("testInt") == 0) {
      if (GUI.Button(new Rect(100,0,100,100), "SET INT 1")) {
        StateManager.Set ("testInt", 1);
      }
    }
    else {
      if (GUI.Button(new Rect(100,0,100,100), "SET INT 0")) {
        StateManager.Set ("testInt", 0);
      }
    }
  }
}
