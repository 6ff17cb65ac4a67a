/*
 * Resets and hides the book and resets hint status when the scene starts.
 */
using UnityEngine;

public class EndGameResetter : MonoBehaviour
{
	void Start()
	{
		Book.ResetAndHide();
		HintStatus.ResetStatus();
	}
}
