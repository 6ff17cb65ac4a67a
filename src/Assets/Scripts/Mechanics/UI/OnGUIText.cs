/*
 * Draws a text label inside a fixed immediate-mode GUI area, only while Visible is set.
 */
using UnityEngine;

public class OnGUIText : MonoBehaviour
{
    public bool Visible { get; set; }
    public string Text { get; set; }
    public Rect m_rect;
    public GUISkin m_skin;
    public string m_styleInSkin;
    public bool m_alignToTop;
    public GUIStyle m_style;
    
    protected virtual void OnGUI()
    {
        if (!Visible) { return; }

        GUILayout.BeginArea(m_rect);

        if (!m_alignToTop)
        {
            GUILayout.FlexibleSpace();
        }

        // When a skin is assigned, its named style is used; m_style is used only when there is no
        // skin.
        GUILayout.Label(Text,
                        m_skin == null ? m_style : m_skin.GetStyle(m_styleInSkin));

        // With m_alignToTop unset, this space and the leading one centre the label vertically;
        // otherwise the label sits at the top.
        GUILayout.FlexibleSpace();

        GUILayout.EndArea();
    }
}
