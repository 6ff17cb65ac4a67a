/*
 * Shows its renderer and plays a sound on press, scrolls the journal by m_direction on each drag
 * event, then hides and plays a sound on release.
 */
using UnityEngine;

public class JournalMachineScrollButton : MonoBehaviour
{
	public int m_direction;

	public JournalMachine m_machine;

	public AudioClip m_down;

	public AudioClip m_up;

	private void OnInputDown()
	{
		renderer.enabled = true;
		AudioManager.PlaySFX(m_down);
	}

	private void OnInputDrag()
	{
		m_machine.Scroll(m_direction);
	}

	private void OnInputUp()
	{
		renderer.enabled = false;
		AudioManager.PlaySFX(m_up);
	}
}
