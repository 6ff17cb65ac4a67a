/*
 * Shows or hides the shared completion badge for a node, depending on whether every listed bool
 * and int state condition holds. Start subscribes to each condition's variable, so a change calls
 * OnStateChange, which re-checks with animation. OnDisable unsubscribes again, and OnEnable
 * re-runs Start only after the first Start has happened.
 */
using UnityEngine;
using System.Linq;

public class NodeComplete : MonoBehaviour, IStateListener
{
	public StateBool[] m_bools = new StateBool[0];
	public StateInt[] m_ints = new StateInt[0];
	
	protected bool m_started;
	
	public void OnStateChange()
	{
		CheckStatus(true);
	}
	
	protected void OnEnable()
	{
		// enabled again: subscribe again and show the status now
		if (m_started)
		{
			Start();
		}
	}
	
	protected void Start()
	{
		m_started = true;
		foreach (StateBool stateBool in m_bools)
		{
			StateManager.Subscribe(stateBool.VarName, this);
		}

		foreach (StateInt stateInt in m_ints)
		{
			StateManager.Subscribe(stateInt.VarName, this);
		}
		
		// When the Node's m_titleInitOnly is set, the first check is skipped and the badge is left
		// as it is until a state change arrives.
		if (!GetComponent<Node>().m_titleInitOnly)
		{
			CheckStatus(false);
		}
	}
	
	protected void Reset()
	{
		m_bools = new StateBool[0];
		m_ints = new StateInt[0];
	}
	
	protected void OnDisable()
	{
		foreach (StateBool stateBool in m_bools)
		{
			StateManager.Unsubscribe(stateBool.VarName, this);
		}

		foreach (StateInt stateInt in m_ints)
		{
			StateManager.Unsubscribe(stateInt.VarName, this);
		}
	}
	
	protected void CheckStatus(bool animate)
	{
		// With no conditions at all the badge is hidden, not shown, even though All over two empty
		// arrays would be true.
		if (m_bools.Length == 0 && m_ints.Length == 0)
		{
			NodeCompleteBadge.Hide();
		}
		else
		{
			if (m_bools.All(sb => sb.IsTrue) && m_ints.All(si => si.IsTrue))
			{
				if (animate)
				{
					NodeCompleteBadge.Animate();
				}
				else
				{
					NodeCompleteBadge.Show();
				}
			}
			else
			{
				NodeCompleteBadge.Hide();
			}
		}
	}
}
