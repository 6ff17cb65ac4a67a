/*
 * Represents one hex circuit piece. A tap on a non-fixed piece advances its rotation by one
 * 60-degree step, animates the turn and then asks the parent puzzle to recompute which pieces are
 * lit. Non-fixed pieces start at a random rotation. The Lit setter updates the piece's look only
 * when the value changes: goals play their animation and sounds, and other pieces swap sprite UVs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HexCircuitPuzzlePiece : MonoBehaviour
{
    public const float m_rotationTime = 0.16f;
    public bool m_fixed;
    public bool m_isSource;
    public bool m_isGoal;
    public SpriteAnimation m_goalAnimation;
    public AudioClip m_rotationSound;
    public AudioClip m_goalOnSound;
    public AudioClip m_goalOffSound;
    public SpriteUV m_unlitUV;
    public SpriteUV m_litUV;
    public int m_gridX;
    public int m_gridY;
    public bool[] m_connections = new bool[6];
    public HexCircuitPuzzle ParentPuzzle { get; set; }
    public int m_rotation = 0;
    public bool Broken { get; set; }
    
    public bool Processed { get; set; }
    protected bool m_lit = false;
    public virtual bool Lit
    {
        get
        {
            return m_lit;
        }
        set
        {
            // Assigning the same value does nothing, so recomputing the circuit does not replay
            // goal animations or sounds.
            if (value != m_lit)
            {
                if (m_isGoal)
                {
                    if (value)
                    {
                        m_goalAnimation.Play();
                        AudioManager.PlaySFX(m_goalOnSound);
                    }
                    else
                    {
                        m_goalAnimation.PlayBackwards();
                        AudioManager.PlaySFX(m_goalOffSound);
                    }
                }
                else if (GetComponent<Sprite>() != null)
                {
                    if (value)
                    {
                        GetComponent<Sprite>().SetSpriteUV(m_litUV);
                    }
                    else
                    {
                        GetComponent<Sprite>().SetSpriteUV(m_unlitUV);
                    }
                }
                m_lit = value;
            }
        }
    }

    public void OnInputDown(Vector2 position)
    {
        if (m_fixed)
            return;
        
        StartCoroutine(RotateAnimation());
    }

    public IEnumerator RotateAnimation()
    {
        int oldRotation = m_rotation;
        // The rotation changes before the animation, so any connection check during the
        // 0.16-second turn already sees the new side layout.
        m_rotation = (m_rotation + 1) % 6;
        float startTime = Time.time;
        float endTime = Time.time + m_rotationTime;
        AudioManager.PlaySFX(m_rotationSound);
        SkippableLockout.Add();
        while (Time.time < endTime)
        {
            // Quaternion.Slerp takes the shorter arc, so going from rotation 5 (300 degrees) to
            // rotation 0 still turns 60 degrees forward.
            transform.localRotation = Quaternion.Slerp(Quaternion.Euler(0f, 0f, oldRotation * 60),
                                                       Quaternion.Euler(0f, 0f, m_rotation * 60), 
                                                       (Time.time - startTime)/(endTime - startTime));
            yield return 1;
        }
        transform.localRotation = Quaternion.Euler(0f, 0f, m_rotation * 60);
        ParentPuzzle.CheckConnections();
        // The lockout added above is released only after the circuit has been rechecked.
        SkippableLockout.Subtract();
    }

    protected void Awake()
    {
        if (!m_fixed)
        {
            // Integer Random.Range excludes 6, so the starting rotation is 0 to 5.
            m_rotation = UnityEngine.Random.Range(0, 6);
            transform.localRotation = Quaternion.Euler(0f, 0f, 60*m_rotation);
        }
    }
}
