/*
 * Coordinates the glass safe wheels. At Start it gives each wheel a back reference. It becomes
 * active when it is on the input layer and every wheel's MetaState is at Start. It runs the base
 * completion once every wheel reports Correct.
 */
using UnityEngine;
using System;

public class GlassSafePuzzle : Puzzle
{

    public GlassSafeWheel[] m_wheels;
    public AudioClip m_rotateSound;

    public void CheckActive()
    {
        if (Layer.IsInputLayer(gameObject))
        {
            if (Array.TrueForAll(m_wheels, w => w.GetComponent<MetaState>().State == MetaStateIndex.Start))
            {
                Active = true;
            }
        }
    }

    private void Start()
    {
        for (int i = 0; i < m_wheels.Length; ++i)
        {
            m_wheels[i].Owner = this;
        }
    }

    protected void OnZoomupBeganOpening()
    {
        CheckActive();
    }

    public void CheckCompletion()
    {
        for (int i = 0; i < m_wheels.Length; ++i)
        {
            if (!m_wheels[i].Correct)
            {
                // The first wheel not at orientation 0 stops the check, and the log names it.
                Debug.Log("failing because " + m_wheels[i].name + " says it's not done.");
                return;
            }
        }

        StartCoroutine(OnCompleted());
    }

    public void PlaySound()
    {
        AudioManager.PlaySFX(m_rotateSound, true);
    }
}
