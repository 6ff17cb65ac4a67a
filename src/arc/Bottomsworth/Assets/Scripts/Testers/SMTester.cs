/*
 * Loads the assigned state variables into StateManager at start.
 */
using UnityEngine;

[AddComponentMenu("")]
public class SMTester : MonoBehaviour 
{
	public TextAsset m_stateVars;

	private void Start () {
    StateManager.LoadStateVariables(m_stateVars);
	}
}
