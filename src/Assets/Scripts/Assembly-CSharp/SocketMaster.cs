using UnityEngine;
using System;

/// <summary>
/// A puzzle with linked canister objects that must all be pressed in.
/// </summary>
public class SocketMaster : Puzzle
{
	/// <summary>
	/// Canisters in this puzzle.
	/// </summary>
	public SocketCanister[] m_canisters;
	
	public AudioClip m_soundIn;
	public AudioClip m_soundOut;

	/// <summary>
	/// Runs in Awake so Owner is set before any canister reports a MetaState change.
	/// </summary>
	private void Awake()
	{
		// Configure the socket canisters.
		for(int i = 0; i < m_canisters.Length; i++)
		{
			m_canisters[i].Owner = this;
		}
	}
	
	public void PlaySoundIn()
	{
		AudioManager.PlaySFX(m_soundIn, true);
	}
	
	public void PlaySoundOut()
	{
		AudioManager.PlaySFX(m_soundOut, true);
	}
	
	/// <summary>
	/// Checks to see if all canisters have slid in.
	/// </summary>
	public void CheckActive()
	{
        // This only ever switches Active on. An empty array counts as all placed.
        if (Array.TrueForAll(m_canisters, s => s.Placed))
        {
            Active = true;
        }
	}
	
	/// <summary>
	/// Checks to see if all canisters are in.
	/// </summary>
	public void CheckComplete()
	{
		// An empty array completes at once.
		for(int i = 0; i < m_canisters.Length; i++)
		{
			if (!m_canisters[i].Engaged)
			{
				return;
			}
		}
		
		StartCoroutine(OnCompleted());
	}
}
