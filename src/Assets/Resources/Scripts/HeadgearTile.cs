/*
 * Represents one flippable headgear tile whose Correct value also chooses its sprite face. A click
 * flips the tile and then asks the parent Headgear to check completion.
 */
using UnityEngine;
using System.Collections;

public class HeadgearTile : MonoBehaviour
{
    public SpriteUV m_correctUV, m_incorrectUV;

    public bool m_correct;
    public Headgear m_parentPuzzle;

    public Vector3 m_rotationAxis = Vector3.up;

    public bool Correct
    {
        get
        {
            return m_correct;
        }
        set
        {
            if (value)
            {
                GetComponent<Sprite>().SetSpriteUV(m_correctUV);
            }
            else
            {
                GetComponent<Sprite>().SetSpriteUV(m_incorrectUV);
            }
            m_correct = value;
        }
    }

    public bool IsFlipping
    {
        private set;
        get;
    }

    protected float m_rotation;

    protected void OnInputUp()
    {
        // A click during a flip is ignored, so each flip toggles Correct exactly once.
        if (!IsFlipping)
        {
            StartCoroutine(Flip());
        }
    }

    protected IEnumerator Flip()
    {
        IsFlipping = true;
        AudioManager.PlaySFX(m_parentPuzzle.m_flipSound);
        while (m_rotation < 90f)
        {
            yield return 1;
            // At 450 degrees per second, each half of the flip takes 0.2 seconds.
            m_rotation += Time.deltaTime * 450f;
            transform.rotation = Quaternion.AngleAxis(m_rotation, m_rotationAxis);
        }
        m_rotation = 90f;
        transform.rotation = Quaternion.AngleAxis(m_rotation, m_rotationAxis);
        // The face swaps at 90 degrees, midway through the flip, before the tile turns back to 0.
        Correct = !Correct;
        while (m_rotation > 0f)
        {
            yield return 1;
            m_rotation -= Time.deltaTime * 450f;
            transform.rotation = Quaternion.AngleAxis(m_rotation, m_rotationAxis);
        }
        m_rotation = 0f;
        transform.rotation = Quaternion.AngleAxis(m_rotation, m_rotationAxis);
        // IsFlipping is cleared before the check because CheckComplete rejects any tile that is
        // still flipping.
        IsFlipping = false;
        m_parentPuzzle.CheckComplete();
    }
}
