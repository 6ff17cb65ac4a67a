/*
 * Card-matching puzzle. Start gives each child MemoryCard this puzzle as its Owner, then either
 * clears every card when "Rock_HolesMG_Completed" is already set or activates the puzzle.
 * CheckComplete finishes the puzzle once all cards report IsClear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Memory : Puzzle
{
	public AudioClip m_matchClip;
	
	public AudioClip m_hideClip;

	public ActionQueue m_completionAction;

	private MemoryCard[] m_cards;

	public MemoryCard RevealedCard
	{
		get;
		set;
	}

	public void CheckComplete()
	{
		for (int i = 0; i < m_cards.Length; i++)
		{
			if (!m_cards[i].IsClear)
			{
				return;
			}
		}
		StartCoroutine(OnCompleted());
	}

	protected override IEnumerator OnCompleted()
	{
		// The base completion runs as its own coroutine, so the critical action queue starts at
		// once and does not wait for it.
		StartCoroutine(base.OnCompleted());
		m_completionAction.MakeCritical();
		m_completionAction.StartActionQueue();
		yield break;
	}

	public void MatchSFX()
	{
		AudioManager.PlaySFX(m_matchClip);
	}
	
	public void HideSFX()
	{
		AudioManager.PlaySFX(m_hideClip);
	}

	private void Start()
	{
		m_cards = GetComponentsInChildren<MemoryCard>();
		for (int i = 0; i < m_cards.Length; i++)
		{
			m_cards[i].Owner = this;
		}
		if (StateManager.GetBool("Rock_HolesMG_Completed"))
		{
			for (int j = 0; j < m_cards.Length; j++)
			{
				m_cards[j].Clear();
			}
		}
		else
		{
			Active = true;
		}
	}
}
