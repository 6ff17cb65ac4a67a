/*
 * Collects the child tiles and completes once every tile reports Correct, meaning it has been
 * turned back to zero rotation. A saved completion flag hides the tiles at Start. Otherwise the
 * puzzle becomes active at Start if it is on an input layer, or when the zoomup begins opening.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A puzzle consisting of a grid of TileRotateTiles with arrows on them, each of which should
/// be oriented to point up in the correct solution.
/// </summary>
public class TileRotatePuzzle : Puzzle
{
	public ActionQueue m_completionAction;
	public string m_completionBool;

    public AudioClip m_rotationSound;

	protected TileRotateTile[] m_tiles;
	
	protected void Start()
	{
		m_tiles = GetComponentsInChildren<TileRotateTile>();
		
		// Configure the children.
		for(int i = 0; i < m_tiles.Length; i++)
		{
			m_tiles[i].Owner = this;
		}

		// If m_completionBool is already set, the tiles are deactivated and the puzzle never
		// becomes active here.
		if (StateManager.GetBool(m_completionBool))
		{
			for(int i = 0; i < m_tiles.Length; i++)
			{
				m_tiles[i].gameObject.active = false;
			}
		}
		else if (Layer.IsInputLayer(gameObject))
        {
            Active = true;
        }
	}

    protected void OnZoomupBeganOpening()
    {
        Active = true;
    }
	
	public void CheckComplete()
	{
		for(int i = 0; i < m_tiles.Length; i++)
		{
			if (!m_tiles[i].Correct)
			{
				return;
			}
		}
		
		StartCoroutine(OnCompleted());
	}

    public void MakeSound( )
    {
        AudioManager.PlaySFX( m_rotationSound );
    }

    protected override IEnumerator OnCompleted()
    {
        for(int i = 0; i < m_tiles.Length; i++)
        {
            // Setting Correct to true only zeroes a tile's turn count and leaves its current
            // rotation as it is.
            if (m_tiles[i].Correct == false)
            {
                m_tiles[i].Correct = true;
            }
        }

        Active = false;
        
        m_completionAction.MakeCritical();
        m_completionAction.StartActionQueue();

        // After three seconds the barrier flag is set and all tiles are hidden.
        yield return new WaitForSeconds(3f);
        StateManager.Set("Rock_PathHigh_BarrierRemoved", true);

        for(int i = 0; i < m_tiles.Length; i++)
        {
            m_tiles[i].gameObject.active = false;
        }
    }
}
