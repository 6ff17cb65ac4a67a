/*
 * Solves a hex-grid circuit in which pieces sit at axial grid coordinates, each with up to six
 * connection sides turned by its rotation. While power is on, CheckConnections floods outward from
 * every source piece through mutually connected neighbours. It then unlights every piece not
 * reached and starts completion when every goal piece is lit. Pieces request that recheck after
 * each rotation, and uses of the repair item are tracked per slot in saved state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HexCircuitPuzzle : Puzzle
{
    public HexCircuitPuzzlePiece[] m_pieces;
    public ActionQueue m_aqOnComplete;
    public string m_stateVar;
    public string m_hasPowerStateVar;
    public float m_gridSpacing = 56f;
    public InventoryItem m_repairItem;

    private static Predicate<HexCircuitPuzzlePiece> ByLocation(int gridX, int gridY)
    {
        return p => (p.m_gridX == gridX && p.m_gridY == gridY);
    }

    [ContextMenu("Arrange Pieces")]
    public void ArrangePieces()
    {
        Vector3 spacingX = new Vector3(m_gridSpacing, 0f, 0f);
        // The second axis points 60 degrees up from the first, so with the default spacing of 56
        // it is about (28, 48.5).
        Vector3 spacingY = new Vector3(m_gridSpacing * Mathf.Cos(2*Mathf.PI / 6),
                                       m_gridSpacing * Mathf.Sin(2*Mathf.PI / 6),
                                       0f);

        foreach (HexCircuitPuzzlePiece piece in m_pieces)
        {
            Vector3 position = piece.transform.localPosition;
            
            // Converts the local position back to grid units and rounds. For example, (84, 48.5)
            // gives y = 1 and x = (84 - 28) / 56 = 1, so the piece snaps to grid (1, 1).
            float y = position.y / spacingY.y;
            float x = (position.x - y * spacingY.x) / spacingX.x;
            int gridX = Mathf.RoundToInt(x);
            int gridY = Mathf.RoundToInt(y);

            piece.transform.localPosition = gridX * spacingX + gridY * spacingY;
            piece.m_gridX = gridX;
            piece.m_gridY = gridY;
        }
    }

    public void CheckConnections()
    {
        // Without power nothing is relit or unlit, so pieces keep their current lit state.
        if (!StateManager.GetBool(m_hasPowerStateVar))
            return;

        foreach (HexCircuitPuzzlePiece piece in m_pieces)
        {
            // Processed marks the pieces already reached in this pass and stops the recursion from
            // revisiting them.
            piece.Processed = false;
        }

        foreach (HexCircuitPuzzlePiece piece in m_pieces)
        {
            if (piece.m_isSource)
                Light(piece);
        }

        foreach (HexCircuitPuzzlePiece piece in m_pieces)
        {
            if (!piece.Processed)
                piece.Lit = false;
        }

        CheckCompleted();
    }

    public void CheckCompleted()
    {
        // Pieces that are not goals pass automatically, so only goal pieces decide completion.
        if (Array.TrueForAll(m_pieces, p => !p.m_isGoal || p.Lit))
        {
            StartCoroutine(OnCompleted());
        }
    }

    public bool ItemUsedOnPuzzle(InventoryItem item, int slot)
    {
        // Returns true only the first time the repair item is used for a given slot; the saved
        // flag makes later uses fail.
        if (item == m_repairItem && !StateManager.GetBool("gdsouth_15_fixed" + slot))
        {
            StateManager.Set("gdsouth_15_fixed" + slot, true);
            return true;
        }

        return false;
    }

    public List<InventoryItem> DesiredItems()
    {
        List<InventoryItem> ret = new List<InventoryItem>();
        ret.Add(m_repairItem);
        return ret;
    }

    protected override IEnumerator OnCompleted()
    {
        yield return StartCoroutine(base.OnCompleted());
        m_aqOnComplete.MakeCritical();
        m_aqOnComplete.StartActionQueue();
        yield break;
    }

    protected void Start()
    {
        foreach (HexCircuitPuzzlePiece piece in m_pieces)
        {
            piece.ParentPuzzle = this;
        }
        CheckConnections();
        
        if (StateManager.GetBool(m_hasPowerStateVar))
        {
            Active = true;
        }
    }

    protected void Light(HexCircuitPuzzlePiece piece)
    {
        piece.Lit = true;
        piece.Processed = true;

        List<HexCircuitPuzzlePiece> neighbours = GetNeighbours(piece);
        foreach (HexCircuitPuzzlePiece neighbour in neighbours)
        {
            // A link counts only when both pieces face each other, meaning the neighbour's own
            // list must also contain this piece.
            if (!neighbour.Processed && GetNeighbours(neighbour).Contains(piece))
                Light(neighbour);
        }
    }

    protected List<HexCircuitPuzzlePiece> GetNeighbours(HexCircuitPuzzlePiece piece)
    {
        List<HexCircuitPuzzlePiece> ret = new List<HexCircuitPuzzlePiece>();
        for (int i = 0; i < 6; ++i)
        {
            if (!piece.m_connections[i])
                continue;

            // Side i of the piece is turned by its rotation. For example, side 0 on a piece with
            // rotation 2 faces direction 2, which is the cell at (x - 1, y + 1).
            int newRotation = (i + piece.m_rotation) % 6;
            HexCircuitPuzzlePiece otherPiece;
            // Directions 0 to 5 go round the hex in 60-degree steps starting along +x: +x, +y,
            // (-1, +1), -x, -y and (+1, -1).
            if (newRotation == 0)
            {
                otherPiece = GetPieceAt(piece.m_gridX + 1, piece.m_gridY);
            }
            else if (newRotation == 1)
            {
                otherPiece = GetPieceAt(piece.m_gridX, piece.m_gridY + 1);
            }
            else if (newRotation == 2)
            {
                otherPiece = GetPieceAt(piece.m_gridX - 1, piece.m_gridY + 1);
            }
            else if (newRotation == 3)
            {
                otherPiece = GetPieceAt(piece.m_gridX - 1, piece.m_gridY);
            }
            else if (newRotation == 4)
            {
                otherPiece = GetPieceAt(piece.m_gridX, piece.m_gridY - 1);
            }
            else
            {
                otherPiece = GetPieceAt(piece.m_gridX + 1, piece.m_gridY - 1);
            }
            if (otherPiece != null)
                ret.Add(otherPiece);
        }
        return ret;
    }

    protected HexCircuitPuzzlePiece GetPieceAt(int gridX, int gridY)
    {
        // Array.Find returns null when no piece has those coordinates, and GetNeighbours skips
        // such results.
        return Array.Find<HexCircuitPuzzlePiece>(m_pieces, ByLocation(gridX, gridY));
    }
}
