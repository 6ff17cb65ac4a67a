/*
 * Each frame, shows a sprite in place of the system cursor while a skippable lockout is active,
 * unless the cheat panel is open or the skip button is hovered. While showing, the sprite follows
 * the last input position.
 */
using UnityEngine;

public class LockoutIndicator : MonoBehaviour
{
    protected bool m_showing = false;
    protected void Update()
    {
        if (Cheats.m_showCheatPanel)
        {
            Hide();
        }
        else
        {
            if (SkippableLockout.Active())
            {
                if (SkipButton.IsHovered())
                {
                    Hide();
                }
                else
                {
                    Show();
                }
            }
            else
            {
                Hide();
            }
        }

        if (m_showing)
        {
            transform.position = new Vector3(HybridInput.LastInputPosition.x, HybridInput.LastInputPosition.y, transform.position.z);
        }
    }
    protected void Show()
    {
        // These guards make Show and Hide idempotent, so the cursor flag and the renderer change
        // only when the state actually changes.
        if (m_showing) { return; }
        m_showing = true;
        Screen.showCursor = false;
        renderer.enabled = true;
    }

    protected void Hide()
    {
        if (!m_showing) { return; }
        m_showing = false;
        Screen.showCursor = true;
        renderer.enabled = false;
    }
}
