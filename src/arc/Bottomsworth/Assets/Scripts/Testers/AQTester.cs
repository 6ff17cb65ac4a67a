/*
 * Top-left button that starts the assigned ActionQueue.
 */
using UnityEngine;

[AddComponentMenu("")]
public class AQTester : MonoBehaviour 
{
	public ActionQueue m_launched;

	protected void OnGUI () {
		if (GUI.Button(new Rect(0,0,60,60), "Hit it."))
			m_launched.StartActionQueue();
	}
}
