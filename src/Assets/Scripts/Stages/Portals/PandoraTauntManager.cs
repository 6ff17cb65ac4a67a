/*
 * Plays the taunts in turn using a persistent int state counter: a stored n plays taunt n mod the
 * taunt count and stores n + 1, so the taunts cycle.
 */
using UnityEngine;

/// <summary>
/// Respond to incorrect portal selections.
/// </summary>
public class PandoraTauntManager : MonoBehaviour
{	
	protected static PandoraTauntManager m_instance;
	
	public string m_stateVar;
	public SubtitledAudio[] m_taunts;
	
	public static void PlayNextTaunt()
	{
		m_instance._PlayNextTaunt();
	}
	
	protected void Awake()
	{
		m_instance = this;
	}
	
	protected void _PlayNextTaunt()
	{
		int current = StateManager.GetInt(m_stateVar);
		Subtitles.PlaySubtitle( m_taunts[current % m_taunts.Length] );
		StateManager.Set (m_stateVar, current + 1);
	}
}
