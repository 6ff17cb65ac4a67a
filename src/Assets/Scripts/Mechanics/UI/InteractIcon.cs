/*
 * Fades a renderer's material between invisible and a fixed partial opacity. Show and Hide only
 * set a target and a direction, and Update steps the alpha toward that target each frame.
 */
using UnityEngine;

public class InteractIcon : MonoBehaviour
{
    public float m_fadeInTime = 0.1f;
    public float m_fadeOutTime = 0.5f;
    protected float m_targetAlpha;
    protected float m_currentAlpha;
    protected bool m_fadeIn;
    protected bool m_fadeOut;
    public void Show()
    {
        m_targetAlpha = 0.7f;
        m_fadeIn = true;
        m_fadeOut = false;
    }
    public void Hide()
    {
        m_targetAlpha = 0.0f;
        m_fadeIn = false;
        m_fadeOut = true;
    }
    protected void Update()
    {
        if (m_fadeOut)
        {
            if (m_currentAlpha > m_targetAlpha)
            {
                // Each step covers the whole 0–1 range in the fade time, so going from 0.7 to 0
                // with a time of 0.5 takes about 0.35 s. Any overshoot is snapped to the target on
                // the next frame.
                m_currentAlpha -= Time.deltaTime / m_fadeOutTime;
            }
            else
            {
                m_fadeOut = false;
                m_currentAlpha = m_targetAlpha;
            }
        }
        if (m_fadeIn)
        {
            if (m_currentAlpha < m_targetAlpha)
            {
                m_currentAlpha += Time.deltaTime / m_fadeInTime;
            }
            else
            {
                m_fadeIn = false;
                m_currentAlpha = m_targetAlpha;
            }
        }
        if (m_fadeIn || m_fadeOut)
        {
            // Multiplying the Color by 0.5 also halves alpha, so the 0.7 target renders at 0.35.
            renderer.material.color = new Color(1, 1, 1, m_currentAlpha) * 0.5f;
        }
    }
    protected void Start()
    {
        renderer.material.color = new Color(1, 1, 1, 0) * 0.5f;
    }
}
