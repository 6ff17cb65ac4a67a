/*
 * Holds one laser-grid level: its pieces, the size of its grid, and the beams currently drawn.
 * FireLaser walks from every emitting piece across the grid cell by cell. Each hit piece lights up
 * and re-emits the beam through its reflection tables, which recurses through SpawnLaser, and the
 * level is marked Completed once no target piece is left unhit. A rotation clears every beam and
 * hit flag, turns the piece, and fires again from scratch. AnimatedSetup and AnimatedCleanup fly
 * the pieces from or into a point for LaserGrid's transitions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class LaserGridLevel : MonoBehaviour
{
	public int m_cellsX;

	public int m_cellsY;

	public float m_cellSize;

	public Transform m_oppositeCorner;

	public LaserGridLaser m_laserPrefab;

	protected LaserGridPiece[] m_pieces;

	protected List<LaserGridLaser> m_lasers;

	/// <summary>
	/// Only FireLaser sets this, and only to true.
	/// </summary>
	public bool Completed
	{
		get;
		private set;
	}

	public LaserGridPiece[] Pieces
	{
		get
		{
			// The child pieces are fetched once and cached, so pieces added to the hierarchy later
			// are not seen.
			if (m_pieces == null)
			{
				m_pieces = base.GetComponentsInChildren<LaserGridPiece>();
			}
			return m_pieces;
		}
	}

	public void OnPieceSelected(LaserGridPiece piece)
	{
		LaserGrid.PlayRotateSound();
		RotatePiece(piece);
	}

	public Coroutine RotatePiece(LaserGridPiece piece)
	{
		return StartCoroutine(_RotatePiece(piece));
	}

	protected IEnumerator _RotatePiece(LaserGridPiece piece)
	{
		// The lockout brackets the whole clear, rotate and fire sequence.
		SkippableLockout.Add();
		ClearLaser();
		yield return piece.Rotate();
		FireLaser();
		SkippableLockout.Subtract();
	}

	public void ClearLaser()
	{
		foreach (LaserGridLaser laser in m_lasers)
		{
			UnityEngine.Object.Destroy(laser.gameObject);
		}
		m_lasers.Clear();
		foreach (LaserGridPiece piece in Pieces)
		{
			piece.ClearEmitting();
			piece.IsHit = false;
		}
	}

	public void FireLaser()
	{
		foreach (LaserGridPiece piece in Pieces)
		{
			foreach (LaserGridDirection dir in piece.m_emission)
			{
				SpawnLaser(piece, piece.LocalDirectionToWorld(dir));
			}
		}
		// True once every piece with m_isTarget is hit. A level with no targets completes on its
		// first firing.
		if (!Array.Exists(Pieces, (LaserGridPiece p) => p.m_isTarget && !p.IsHit))
		{
			Completed = true;
		}
	}

	public Coroutine AnimatedSetup(Vector3 source)
	{
		return StartCoroutine(_AnimatedSetup(source));
	}

	protected IEnumerator _AnimatedSetup(Vector3 source)
	{
		// Each piece except the last is teleported to the source and flies back to its saved
		// position, staggered by 0.15 s. For example, piece 3 leaves after 0.45 s.
		for (int i = 0; i < Pieces.Length - 1; i++)
		{
			Vector3 destination = Pieces[i].transform.position;
			Pieces[i].transform.position = source;
			Pieces[i].Fly(destination, 720f, 1f, i * 0.15f, true, false);
		}
		int final = Pieces.Length - 1;
		Vector3 finalDestination = Pieces[final].transform.position;
		Pieces[final].transform.position = source;
		// Only the last piece is awaited. It has the largest delay and the same duration as the
		// others, so it lands last. The level needs at least one piece here.
		yield return Pieces[final].Fly(finalDestination, 720f, 1f, final * 0.15f, true, false);
	}

	public Coroutine AnimatedCleanup(Vector3 destination)
	{
		return StartCoroutine(_AnimatedCleanup(destination));
	}

	protected IEnumerator _AnimatedCleanup(Vector3 destination)
	{
		for (int i = 0; i < Pieces.Length - 1; i++)
		{
			Pieces[i].Fly(destination, 720f, 1f, i * 0.15f, false, true);
		}
		int final = Pieces.Length - 1;
		yield return Pieces[final].Fly(destination, 720f, 1f, final * 0.15f, false, true);
	}

	protected void Awake()
	{
		m_lasers = new List<LaserGridLaser>();
	}

	protected void SpawnLaser(LaserGridPiece emitter, LaserGridDirection dir)
	{
		// The piece is marked as emitting this world direction before any recursion, so a
		// reflection that comes back along the same direction is skipped. Each piece therefore
		// emits each direction at most once per firing, which bounds the recursion.
		emitter.SetEmitting(dir);
		LaserGridLaser laser = UnityEngine.Object.Instantiate(m_laserPrefab, Vector3.zero, Quaternion.identity) as LaserGridLaser;
		m_lasers.Add(laser);
		int gridX = emitter.m_gridX;
		int gridY = emitter.m_gridY;
		LaserGridPiece target = null;
		// The on-grid check runs before each step, so a miss ends one cell past the edge. For
		// example, on a 4-wide grid a beam heading East from x = 2 stops at x = 4.
		while (target == null && IsOnGrid(gridX, gridY))
		{
			switch (dir)
			{
			case LaserGridDirection.North:
				gridY++;
				break;
			case LaserGridDirection.South:
				gridY--;
				break;
			case LaserGridDirection.East:
				gridX++;
				break;
			case LaserGridDirection.West:
				gridX--;
				break;
			}
			target = Array.Find(Pieces, (LaserGridPiece p) => p.m_gridX == gridX && p.m_gridY == gridY);
		}
		if (target != null)
		{
			target.IsHit = true;
			laser.Span(emitter.transform.position, target.transform.position);
			// The travel direction is converted into the target's frame, and the reflection table
			// chosen is the one for that incoming direction. A beam travelling North into an
			// unrotated piece uses m_reflectNorth.
			LaserGridDirection localDir = target.WorldDirectionToLocal(dir);
			LaserGridDirection[] reflections = null;
			switch (localDir)
			{
			case LaserGridDirection.North:
				reflections = target.m_reflectNorth;
				break;
			case LaserGridDirection.South:
				reflections = target.m_reflectSouth;
				break;
			case LaserGridDirection.East:
				reflections = target.m_reflectEast;
				break;
			default:
				reflections = target.m_reflectWest;
				break;
			}
			foreach (LaserGridDirection reflected in reflections)
			{
				if (!target.IsEmitting(target.LocalDirectionToWorld(reflected)))
				{
					SpawnLaser(target, target.LocalDirectionToWorld(reflected));
				}
			}
		}
		else
		{
			// Misses end at the centre of the first off-grid cell. With a cell size of 64, cell
			// (4, 1) maps to local (288, 96).
			laser.Span(emitter.transform.position, base.transform.TransformPoint(new Vector3((gridX + 0.5f) * m_cellSize, (gridY + 0.5f) * m_cellSize, 0f)));
		}
	}

	protected bool IsOnGrid(int x, int y)
	{
		return x >= 0 && x < m_cellsX && y >= 0 && y < m_cellsY;
	}

	/// <summary>
	/// Editor helper. The cell size comes from the x offset of the opposite corner, so cells are
	/// square. For example, with the corner at x = 256 and 4 cells, the size is 64; a piece at
	/// (150, 70) goes to cell (2, 1) and snaps to (160, 96) with its z kept.
	/// </summary>
	[ContextMenu("Arrange Pieces")]
	protected void ArrangePieces()
	{
		m_cellSize = m_oppositeCorner.transform.localPosition.x / m_cellsX;
		LaserGridPiece[] pieces = GetComponentsInChildren<LaserGridPiece>();
		foreach (LaserGridPiece piece in pieces)
		{
			Vector3 localPosition = piece.transform.localPosition;
			int cellX = Mathf.FloorToInt(localPosition.x / m_cellSize);
			int cellY = Mathf.FloorToInt(localPosition.y / m_cellSize);
			piece.m_gridX = cellX;
			piece.m_gridY = cellY;
			piece.transform.localPosition = new Vector3((cellX + 0.5f) * m_cellSize, (cellY + 0.5f) * m_cellSize, localPosition.z);
		}
	}
}
