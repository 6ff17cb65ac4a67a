/*
 * Owns the frog heads found among its children and gives each one a back reference. Once every
 * head reports Correct, it turns itself inactive and runs m_completionAction instead of the base
 * completion coroutine.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Frog Master puzzle, which is part of the Crown of Gold puzzle.
/// </summary>
public class FrogMaster : Puzzle
{

    private FrogHead[] m_frogheads;
    public AudioClip m_rotationSound;
    public ActionQueue m_completionAction;

    protected void Awake()
    {
        m_frogheads = GetComponentsInChildren<FrogHead>();
        for (int i = 0; i < m_frogheads.Length; i++)
        {
            m_frogheads[i].Owner = this;
        }
        // s_clickable is static, so its value carries over from any earlier instance; resetting it
        // here starts every head clickable.
        FrogHead.s_clickable = true;
    }

    public void CheckCompletion()
    {
        for (int i = 0; i < m_frogheads.Length; ++i)
        {
            if (!m_frogheads[i].Correct)
            {
                return;
            }
        }

        StartCoroutine(OnCompleted());
    }

    public void MakeSound()
    {
        AudioManager.PlaySFX(m_rotationSound);
    }

    public void CheckActive()
    {
        // Only ever turns Active on, and only when every head is visible and the Done flag is
        // unset.
        if (Array.TrueForAll(m_frogheads, head => head.MetaStateVisible && !head.Done))
        {
            Active = true;
        }
    }

    protected override IEnumerator OnCompleted()
    {
        Active = false;
        m_completionAction.MakeCritical();
        m_completionAction.StartActionQueue();
        yield break;
    }
}
