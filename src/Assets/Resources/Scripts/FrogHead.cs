/*
 * Drives one rotatable head of the frog puzzle. A click turns every head in m_linkedFrogHeads a
 * quarter step through two animation frames, then asks the owning FrogMaster to check completion.
 * Orientation runs from 0 to 3, and 0 counts as correct. A head that is not index 0 and whose
 * MetaState has not reached Start ignores input and keeps its frame. The static s_clickable flag
 * is shared by all heads, so one click locks every head out for 0.2 seconds.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Extensable puzzle element on the Crown of Gold puzzle, as per Frog Master.
/// </summary>
public class FrogHead : MonoBehaviour
{
    public const int NumDirections = 4;
    static public bool s_clickable = true;

    public FrogMaster Owner { get; set; }
    public int m_initialOrientation = 1;
    private int m_orientation;
    private Sprite m_sprite;
    public ParticleEmitter m_spew;
    public ParticleEmitter m_ripples;
    public int m_index = 0;
    public FrogHead[] m_linkedFrogHeads;
    public SpriteUV[] m_spriteUVs;

    public bool Correct
    {
        get
        {
            return m_orientation == 0 && MetaStateVisible;
        }
    }

    public bool MetaStateVisible
    {
        get
        {
            if (m_index == 0)
            {
                return true;
            }
            return !(GetComponent<MetaState>().State < MetaStateIndex.Start);
        }
    }
    
    public bool Done
    {
        get
        {
            return StateManager.GetBool("Garden_FrogsMG_CrownGold"); 
        }
    }

    private void Start()
    {
        m_sprite = GetComponent<Sprite>();
        if (!Done)
        {
            SetOrientation(m_initialOrientation);
        }
        else
        {
            SetOrientation(0);
        }
    }

    public void Rotate()
    {
        StartCoroutine(_Rotate());
    }

    /// <summary>
    /// m_spriteUVs holds two frames per direction, eight in all: the even entry is the resting
    /// frame and the odd entry is the in-between frame.
    /// </summary>
    private void SetOrientation(int i)
    {
        m_orientation = i % NumDirections;
        if (MetaStateVisible)
        {
            m_sprite.SetSpriteUV(m_spriteUVs[m_orientation*2]);
        }
    }

    private void Update()
    {
        m_spew.emit = m_ripples.emit = (Correct || Done);
    }

    private IEnumerator _Rotate()
    {
        if (!MetaStateVisible || Done)
        {
            yield break;    
        }
        // Example: from orientation 3 this shows frame 7, then frame 8 % 8 = 0, and the
        // orientation wraps to 0.
        m_sprite.SetSpriteUV(m_spriteUVs[(m_orientation*2 + 1) % (NumDirections * 2)]);
        yield return new WaitForSeconds(0.05f);
        m_sprite.SetSpriteUV(m_spriteUVs[(m_orientation*2 + 2) % (NumDirections * 2)]);
        yield return new WaitForSeconds(0.05f);
        m_orientation = (m_orientation + 1) % NumDirections;
    }

    private void OnInputUp()
    {
        StartCoroutine(IssueRotations());
    }

    private IEnumerator IssueRotations()
    {
        if (s_clickable && MetaStateVisible && !Done)
        {
            s_clickable = false;
            Owner.MakeSound();
            foreach (FrogHead head in m_linkedFrogHeads)
            {
                head.Rotate();
            }
            // Each rotation takes two 0.05-second steps. After 0.2 seconds every linked head
            // already has its new orientation when completion is checked.
            yield return new WaitForSeconds(0.2f);
            s_clickable = true;
            Owner.CheckCompletion();
        }
    }

    protected void OnMetaStateChange()
    {
        Owner.CheckActive();
    }
}
