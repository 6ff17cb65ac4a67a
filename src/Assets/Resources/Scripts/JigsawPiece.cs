using UnityEngine;
using System.Collections;

public class JigsawPiece : MonoBehaviour
{
    public InventoryItem m_item;

    /// <summary>
    /// Goal point for the puzzle piece.
    /// </summary>
    public Vector2 m_goalPoint;
    /// <summary>
    /// Parent puzzle that this item is a piece of.
    /// </summary>
    public JigsawPuzzle ParentPuzzle { get; set; }
    
    /// <summary>
    /// Z position of locked pieces.
    /// </summary>
    public float m_lockedPieceZ = -10f;
    /// <summary>
    /// Z position of snapped-in but unlocked pieces.
    /// </summary>
    public float m_loosePieceZ = -50f;
    /// <summary>
    /// Z position of grabbed pieces.
    /// </summary>
    public float m_activePieceZ = -100f;
    /// <summary>
    /// Time in seconds to make lock-in pieces visible.
    /// </summary>
    public float m_lockInFadeIn = 0.15f;
    /// <summary>
    /// Time in seconds to fade out a locked-in piece.
    /// </summary>
    public float m_lockInFadeOut = 1.0f;
    
    /// <summary>
    /// Whether the piece has been placed.
    /// </summary>
    protected bool m_placed;
    public bool Placed
    {
        get
        {
            return m_placed;
        }
        set
        {
            // Placing a piece requires ParentPuzzle to be set, because SortPieces is called on it.
            m_placed = value;
            if (m_placed)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y,
                                                      m_loosePieceZ);
                // A placed piece becomes visible and takes input, and is stamped as the most
                // recently moved.
                Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
                renderer.enabled = true;
                Timestamp = Time.time;
                ParentPuzzle.SortPieces();
            }
            else
            {
                // An unplaced piece is hidden and ignores input.
                Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
                renderer.enabled = false;
                Debug.Log("Set piece " + name + " to unplaced.");
            }
        }
    }
    
    /// <summary>
    /// Whether the piece has been locked-in.
    /// </summary>
    protected bool m_locked;
    public bool Locked
    {
        get
        {
            return m_locked;
        }
        set
        {
            // Locking moves the piece to the ignore layer so it can no longer be dragged.
            // Unlocking does not restore the layer.
            if (value)
            {
                Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
            }
            m_locked = value;
            Debug.Log("Set piece " + name + " to locked.");
        }
    }
    
    /// <summary>
    /// Timestamp of when this object was last dragged.
    /// </summary>
    public float Timestamp { get; private set; }

    /// <summary>
    /// Raised when this item is touched.
    /// </summary>
    /// <param name="position">Position of the touch.</param>
    public void OnInputDown(Vector2 position)
    {
        // A grabbed piece moves in front of loose and locked pieces. Its timestamp makes it the
        // newest for SortPieces.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, m_activePieceZ);
        Timestamp = Time.time;
    }

    /// <summary>
    /// Raised when dragging ends on this object.
    /// </summary>
    public void OnDragEnded()
    {
        // Locked pieces skip the proximity check. The effect plays only when this drop is what
        // locked the piece.
        if (!Locked)
        {
            CheckProximity();
            if (Locked)
            {
                Debug.Log("locking in");
                StartCoroutine(LockInEffect());
            }
        }
        // Sorting also returns the dropped piece from the grab depth to the loose depth.
        ParentPuzzle.SortPieces();
    }

    [ContextMenu("Anchor Goal Here")]
    public void SetGoalAtCurrent()
    {
        m_goalPoint = new Vector2(transform.localPosition.x, transform.localPosition.y);
    }

    /// <summary>
    /// Check if this object is near its goal, then lock it in if needed.
    /// </summary>
    public void CheckProximity()
    {
        // Lock the puzzle piece in place if it's dropped near its goal.
        if ((m_goalPoint - new Vector2(transform.localPosition.x, transform.localPosition.y)).magnitude < ParentPuzzle.m_threshold)
        {
            // Distance uses local x and y only. Locked is set before CheckCompleted so this piece
            // counts toward completion.
            Locked = true;
            MoveToGoalPoint();
            ParentPuzzle.PlayLockSound();
            ParentPuzzle.CheckCompleted();
        }
    }

    /// <summary>
    /// Move to the goal position and set to locked Z.
    /// </summary>
    public void MoveToGoalPoint()
    {
        // This only repositions the piece and does not change Locked.
        transform.localPosition = new Vector3(m_goalPoint.x, m_goalPoint.y, m_lockedPieceZ);
    }

    protected IEnumerator LockInEffect()
    {
        // Brightness rises from 0.5 to 1 over m_lockInFadeIn, then falls back over
        // m_lockInFadeOut. The defaults give 0.15 s up and 1.0 s down.
        float fadeInStartTime = Time.time;
        float fadeInEndTime = Time.time + m_lockInFadeIn;
        float fadeOutEndTime = fadeInEndTime + m_lockInFadeOut;
        
        while (Time.time < fadeOutEndTime)
        {
            float ratio;
            if (Time.time < fadeInEndTime)
                ratio = Mathf.InverseLerp(fadeInStartTime, fadeInEndTime, Time.time);
            else
                ratio = 1f - Mathf.InverseLerp(fadeInEndTime, fadeOutEndTime, Time.time);
            
            renderer.material.color = Color.white * Mathf.Lerp(0.5f, 1f, ratio);
            yield return 1;
        }
        // The last frame can stop short of the end, so the resting tint is set explicitly.
        renderer.material.color = Color.white * 0.5f;
    }
}
