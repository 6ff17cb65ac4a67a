/*
 * Runs a jigsaw puzzle whose pieces arrive as inventory items. ItemUsedOnPuzzle reveals the
 * matching piece at the last input position, a piece locks when dropped within m_threshold of its
 * goal, and completion starts once all pieces are locked. Placed and locked flags are saved in
 * StateManager under m_stateVarBase. Placed flags are numbered only over pieces that have an item,
 * while locked flags are numbered over every piece. Start restores both, and the puzzle turns
 * active only once every piece is placed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(JigsawPuzzleItemCatcher))]
public class JigsawPuzzle : Puzzle
{
    public JigsawPiece[] m_pieces;
    public string m_stateVarBase;
    /// <summary>
    /// How close a puzzle piece must be to the right place to lock in.
    /// </summary>
    public float m_threshold = 20f;
    public ActionQueue m_completionAction;

    public AudioClip[] m_placementSounds;
    public AudioClip[] m_addSounds;

    public void PlayAddSound()
    {
        if (m_addSounds.Length > 0)
            AudioManager.PlaySFX(Randomx.Element(m_addSounds));
    }

    public void PlayLockSound()
    {
        if (m_placementSounds.Length > 0)
            AudioManager.PlaySFX(Randomx.Element(m_placementSounds));
    }

    public void CheckActive()
    {
        // A puzzle already saved as completed never turns active again.
        if (StateManager.GetBool(m_stateVarBase + "_Completed"))
            return;

        if (Array.Exists(m_pieces, p => !p.Placed))
            return;

        Active = true;
    }

    /// <summary>
    /// Pass an item to the puzzle to see if it matches an unplaced puzzle piece.
    /// </summary>
    /// <param name="item">Item used on the puzzle.</param>
    /// <returns>
    /// Whether the item matched an unplaced piece.
    /// </returns>
    public bool ItemUsedOnPuzzle(InventoryItem item)
    {
        // i counts only pieces with an item, matching the counter Start uses to read these flags
        // back. For example, with pieces [no item, A, B], using B saves _PiecePlaced1.
        int i = 0;
        for (int j = 0; j < m_pieces.Length; j++)
        {
            if (m_pieces[j].m_item == null)
                continue;

            if (m_pieces[j].m_item == item && !m_pieces[j].Placed)
            {
                m_pieces[j].Placed = true;
                // Keeps the piece's current z while moving it under the last input position.
                m_pieces[j].transform.position = new Vector3(HybridInput.LastInputPosition.x, HybridInput.LastInputPosition.y, m_pieces[j].transform.position.z);
                StateManager.Set(m_stateVarBase + "_PiecePlaced" + i, true);
                PlayAddSound();
                CheckActive();
                // An item dropped close enough to its goal locks at once.
                m_pieces[j].CheckProximity();
                return true;
            }
            i++;
        }

        return false;
    }

    public void CheckCompleted()
    {
        for (int i = 0; i < m_pieces.Length; i++)
        {
            // Locked flags use the index over all pieces, unlike the placed flags.
            if (m_pieces[i].Locked)
            {
                StateManager.Set(m_stateVarBase + "_PieceLocked" + i, true);
            }
        }

        if (Array.TrueForAll(m_pieces, p => p.Locked))
        {
            StartCoroutine(OnCompleted());
        }
    }

    public override void Skip()
    {
        Debug.Log("skip!");
        for (int i = 0; i < m_pieces.Length; i++)
        {
            // Pieces are only moved here, not marked Locked; OnCompleted then saves every piece as
            // locked.
            m_pieces[i].MoveToGoalPoint();
        }
        
        StartCoroutine(OnCompleted());
    }

    protected override IEnumerator OnCompleted()
    {
        for (int i = 0; i < m_pieces.Length; ++i)
        {
            StateManager.Set(m_stateVarBase + "_PieceLocked" + i, true);
        }
        yield return StartCoroutine(base.OnCompleted());
        m_completionAction.MakeCritical();
        m_completionAction.StartActionQueue();
    }

    /// <summary>
    /// Sort the item pieces by their timestamps, so that the most recently moved
    /// piece is on top.
    /// </summary>
    public void SortPieces()
    {
        JigsawPiece[] sortedPieces = new JigsawPiece[m_pieces.Length];
        Array.Copy(m_pieces, sortedPieces, m_pieces.Length);
        // Sorts by Timestamp in ascending order, so the most recently touched piece comes last.
        Array.Sort(sortedPieces, delegate(JigsawPiece x, JigsawPiece y) {
                if (x.Timestamp > y.Timestamp)
                    return 1;
                if (x.Timestamp < y.Timestamp)
                    return -1;
                return 0;
            });

        for (int i = 0; i < sortedPieces.Length; i++)
        {
            JigsawPiece jp = sortedPieces[i];
            // Each placed, loose piece gets a z of m_loosePieceZ minus its sorted index. Locked
            // and unplaced pieces keep their z but still use up an index. For example, with the
            // default -50, loose pieces at sorted indices 0, 2 and 3 get -50, -52 and -53.
            if (jp.Placed && !jp.Locked)
            {
                jp.transform.localPosition = new Vector3(jp.transform.localPosition.x, jp.transform.localPosition.y,
                                                         jp.m_loosePieceZ - i);
            }
        }
    }

    public List<InventoryItem> DesiredItems()
    {
        List<InventoryItem> result = new List<InventoryItem>();
        foreach (JigsawPiece jigsawPiece in m_pieces)
        {
            result.Add(jigsawPiece.m_item);
        }
        return result;
    }

    protected void Start()
    {
        int puzzlePieceSavesIndex = 0;
        for (int i = 0; i < m_pieces.Length; i++)
        {
            // ParentPuzzle must be set first because the Placed setter calls SortPieces on it.
            m_pieces[i].ParentPuzzle = this;
            if (m_pieces[i].m_item == null)
            {
                // This piece isn't puzzle-related, so ignore it entirely!
                m_pieces[i].Placed = true;   
            }
            else
            {
                m_pieces[i].Placed = StateManager.GetBool(m_stateVarBase + "_PiecePlaced" + puzzlePieceSavesIndex);
                puzzlePieceSavesIndex++;
            }
            // This runs after Placed is set, because the Placed setter resets z to m_loosePieceZ
            // and MoveToGoalPoint then applies the locked z.
            if (StateManager.GetBool(m_stateVarBase + "_PieceLocked" + i))
            {
                m_pieces[i].MoveToGoalPoint();
                m_pieces[i].Locked = true;
            }
        }
        // Restored state may already have every piece placed, making the puzzle active at once.
        CheckActive();
    }

    [ContextMenu("Anchor All Pieces")]
    public void SetGoalsAtCurrent()
    {
        foreach (JigsawPiece piece in m_pieces)
        {
            piece.SetGoalAtCurrent();
        }
    }
}
