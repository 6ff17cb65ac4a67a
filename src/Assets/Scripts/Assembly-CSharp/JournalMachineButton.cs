/*
 * On press, while its MetaState is at Start, shows journal page m_index + 1.
 */
using UnityEngine;

public class JournalMachineButton : MonoBehaviour
{
	public int m_index;

	public JournalMachine m_machine;

	private void OnInputDown()
	{
		if (GetComponent<MetaState>().State == MetaStateIndex.Start)
		{
			m_machine.SwitchToPage(m_index + 1);
		}
	}
}
