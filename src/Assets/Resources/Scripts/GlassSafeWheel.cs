/*
 * Models one safe wheel with six 60-degree orientations, of which only 0 is correct. A MetaState
 * change scrambles the wheel to a random wrong orientation and asks the owner to recheck
 * activation. Each press while the state is Start animates one step and asks the owner to check
 * completion.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(MetaState))]
public class GlassSafeWheel : MonoBehaviour
{
    /// <summary>
    /// Parent puzzle that this item is a piece of.
    /// </summary>
    public GlassSafePuzzle Owner { get; set; }

    /// <summary>
    /// Rotation amount in seconds for each 60-degree rotation.
    /// </summary>
    private float m_rotateTime = 0.25f;
    private int m_orientation = 1;

    /// <summary>
    /// Whether we're correct.
    /// </summary>
    public bool Correct
    {
        get
        {
            return m_orientation == 0;
        }
    }

    private void OnInputDown()
    {
        if (GetComponent<MetaState>().State == MetaStateIndex.Start)
        {
            StartCoroutine(RotateOne());
        }
    }

    private IEnumerator RotateOne()
    {
        SkippableLockout.Add();
        Owner.PlaySound();
        float t = 0;
        while (t < m_rotateTime)
        {
            // Spreads 60 degrees over m_rotateTime frame by frame. The summed angle can differ
            // slightly from 60, so UpdateOrientation afterwards snaps it to orientation times 60.
            transform.Rotate(new Vector3(0f, 0f, 60f * Time.deltaTime / m_rotateTime));
            yield return 1;
            t += Time.deltaTime;
        }
        m_orientation = (m_orientation + 1) % 6;
        UpdateOrientation();
        SkippableLockout.Subtract();
        Owner.CheckCompletion();
    }

    private void OnMetaStateChange()
    {
        // Integer Random.Range excludes the maximum, so this picks 1 to 5 and never starts the
        // wheel solved.
        m_orientation = UnityEngine.Random.Range(1, 6);
        UpdateOrientation();
        Owner.CheckActive();
    }

    private void UpdateOrientation()
    {
        Vector3 euler = transform.eulerAngles;
        euler.z = m_orientation * 60;
        transform.eulerAngles = euler;
    }
}
