/*
 * Releasing input on this object triggers a skip through SkipManager.
 */
using UnityEngine;

public class SimpleSkipButton : MonoBehaviour
{
	public void OnInputUp()
	{
		SkipManager.TriggerSkip();
	}
}
