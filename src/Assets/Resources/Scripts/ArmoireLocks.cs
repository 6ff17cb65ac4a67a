/*
 * Ties this puzzle's Active flag to its own MetaState, active only while that state is None. On
 * Skip it runs the action queue paired by index with each glyph still at None, one every 0.4
 * seconds.
 */
using UnityEngine;
using System.Collections;

public class ArmoireLocks : Puzzle
{
    public MetaState[] m_glyphs;
    public ActionQueue[] m_actionQueues;
	
    protected void OnMetaStateChange()
    {
        if (GetComponent<MetaState>().State == MetaStateIndex.None)
        {
            Active = true;
        }
        else
        {
            Active = false;
        }
    }

    public override void Skip()
    {
        StartCoroutine(SequentialUnlock());
    }

    protected IEnumerator SequentialUnlock()
    {
        for (int i = 0; i < m_glyphs.Length; i++)
        {
            if (m_glyphs[i].State == MetaStateIndex.None)
            {
                // Entry i of m_actionQueues belongs to glyph i, so that array must be at least as
                // long as m_glyphs.
                m_actionQueues[i].MakeCritical();
                m_actionQueues[i].StartActionQueue();
                yield return new WaitForSeconds(0.4f);
            }
        }
    }
}
