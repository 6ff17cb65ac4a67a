using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Surprise, this action sets state vars.
/// </summary>
[AddComponentMenu("")]
public class SetStateVarsAction : Action
{	
	/// <summary>
	/// The amount of time appearances should take to crossfade.
	/// </summary>
	public float m_crossfadeTime;
	
	public StateBool[] m_bools;
	public StateInt[]  m_ints;
	public List<StateVarHierarchyNode> m_trails;
	
	public override string ActionName { get { return "Set State Vars"; } }
	
	public override bool RequiresCritical { get { return true; } }
	
	/// <summary>
	/// Resets this instance - initializes arrays.
	/// </summary>
	protected void Reset()
	{
		m_bools = new StateBool[0];
		m_ints = new StateInt[0];
		m_crossfadeTime = 0f;
		m_trails = new List<StateVarHierarchyNode>();
	}
	
	protected override IEnumerator _StartAction()
	{
		/// Do all state stuff, batched
		StateManager.StartBatching();
		
		for (int i = 0; i < m_bools.Length; ++i)
		{
			switch (m_bools[i].Mode)
			{
			case SetBoolMode.SetTrue:
				StateManager.Set(m_bools[i].VarName, true);
				break;
			
			case SetBoolMode.SetFalse:
				StateManager.Set(m_bools[i].VarName, false);
				break;
				
			default:
				break;
			}
		}
		
		for (int i = 0; i < m_ints.Length; ++i)
		{
			switch (m_ints[i].Mode)
			{
			case SetIntMode.Increment:
				// Reads the current value first, so 2 becomes 3.
				StateManager.Set(m_ints[i].VarName, StateManager.GetInt(m_ints[i].VarName) + 1);
				break;
			
			case SetIntMode.Set:
				StateManager.Set(m_ints[i].VarName, m_ints[i].SetToValue);
				break;
				
			default:
				break;
			}
		}
		
		/// Set crossfade time if not skipping
		if (!m_skipping)
			Appearance.CrossfadeTime = m_crossfadeTime;
			
		StateManager.EndBatching();
		
		/// handle crossfades
		float endTime = Time.time + m_crossfadeTime;
		while (Time.time < endTime && !m_skipping)
		{
			yield return 1;
		}
		// Back to 0 so later, unrelated state changes switch instantly.
		Appearance.CrossfadeTime = 0;
		
		m_skipping = false;
	}
	
	public override void Skip()
	{
		// Reruns the action with m_skipping already set, so values are still written but the wait
		// and crossfade are skipped.
		m_skipping = true;
		StartAction();
	}
}
