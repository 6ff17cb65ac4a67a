/*
 * Shows one popup at a time through a static instance. ShowMessage starts a coroutine that enables
 * the layer, fades in the backdrop and text, and waits for a tap or a Clear before hiding
 * everything. The coroutine, OnInputUp and _Clear share m_showing, m_dismissable and m_dismissed.
 * A coroutine ID stops an older coroutine from tearing down a newer popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupMessageDisplay : MonoBehaviour
{
    public OnGUITextImage text;
    public Sprite m_backdropSprite;
    public SpriteUV m_backdropSpriteUV;
    public Sprite m_continueSprite;
    public SpriteUV m_continueSpriteUV;
    public ParticleEmitter[] m_emitters;
    /// <summary>
    /// Incremented for each coroutine; only the coroutine holding the latest ID may hide the popup.
    /// </summary>
    protected int m_currentCoroutineId = 0;
    protected static PopupMessageDisplay s_instance;
    protected bool m_showing = false;
    protected bool m_dismissable = false;
    protected bool m_dismissed = false;

    public static void ShowMessage(PopupMessage pm)
    {
        s_instance._ShowMessage(pm);
    }
    public static void Clear()
    {
        s_instance._Clear();
    }
    protected int GetNewCoroutineID()
    {
        return ++m_currentCoroutineId;
    }
    protected int CurrentCoroutineID
    {
        get { return m_currentCoroutineId; }
    }
    protected virtual void _ShowMessage(PopupMessage pm)
    {
        if (m_showing)
        {
            Debug.LogWarning("Was already showing a popup message.");
            return;
        }
        StartCoroutine(MessageCoroutine(pm));
    }

    protected virtual IEnumerator MessageCoroutine(PopupMessage pm)
    {
        int coroutineID = GetNewCoroutineID();

        m_showing = true;

        //enable messages
        Layer.SetLayerRecursive(gameObject, Layer.Default);

        //fade in backdrop
        m_backdropSprite.FadeToSpriteUV(m_backdropSpriteUV, 0.25f);

        //show text
        text.Visible = true;
        text.Text = LocalText.Get(pm.key);
        text.Image = pm.image;

        for (int i = 0; i < m_emitters.Length; i++)
        {
            m_emitters[i].emit = true;
        }

        //wait for a bit to read the text before showing the continue button
        yield return new WaitForSeconds(0.33f);

        //fade in continue button
        m_continueSprite.FadeToSpriteUV(m_continueSpriteUV, 0.25f);

        //wait for dismissal, unless cleared meanwhile
        m_dismissable = true;
        // If _Clear ran during the wait, m_showing is already false, so the loop below is skipped.
        m_dismissed = !m_showing;

        while (!m_dismissed)
        {
            // Yields one frame per check until a tap or a Clear sets m_dismissed.
            yield return 1;
        }

        // After a Clear, a new message may already have started; its higher ID makes this older
        // coroutine skip the teardown.
        if (coroutineID == CurrentCoroutineID)
        {
            //hide text
            text.Visible = false;

            //fade out backdrop
            m_backdropSprite.FadeToSpriteUV(null,0.25f);

            //fade out continue button
            m_continueSprite.FadeToSpriteUV(null, 0.25f);

            //stop emitters
            for (int i = 0; i < m_emitters.Length; i++)
            {
                m_emitters[i].emit = false;
            }

            Layer.SetLayerRecursive(gameObject, Layer.IgnoreRaycast);

            m_showing = false;
        }
    }

    protected void _Clear()
    {
        if (m_showing)
        {
            // Clearing m_showing here lets a new ShowMessage start before the running coroutine
            // finishes.
            m_dismissed = true;
            m_showing = false;
        }
    }
    protected virtual void Awake()
    {
        //singleton sanity
        if (s_instance == null)
        {
            s_instance = this;
        }
        else
        {
            Debug.Log("Multiple instances of PopupMessageDisplay.");
        }

        // Starts on IgnoreRaycast with emitters, text and sprites off; the coroutine switches to
        // Default while a message shows.
        Layer.SetLayerRecursive(gameObject, Layer.IgnoreRaycast);

        //make sure everything is disabled
        for (int i = 0; i < m_emitters.Length; ++i)
        {
            m_emitters[i].emit = false;
        }
        text.Visible = false;
        m_backdropSprite.SetSpriteUV(null);
        m_continueSprite.SetSpriteUV(null);
    }

    /// <summary>
    /// Only flags the dismissal once the coroutine has made the popup dismissable; the coroutine
    /// reacts on its next frame.
    /// </summary>
    protected virtual void OnInputUp(Vector2 position)
    {
        if (m_dismissable)
        {
            m_dismissed = true;
        }
    }
}
