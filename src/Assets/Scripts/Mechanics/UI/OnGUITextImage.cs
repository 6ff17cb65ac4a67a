/*
 * Extends the text label with an optional image, centred horizontally by flexible space on both
 * sides. The image is drawn above or below the text according to m_placement.
 */
using UnityEngine;

public class OnGUITextImage : OnGUIText
{
    public Texture Image { get; set; }
    public OnGUITextImagePlacement m_placement;
    protected override void OnGUI()
    {
        // This override replaces the base OnGUI entirely rather than calling it, so any change to
        // the shared layout must be made in both classes.
        if (!Visible) { return; }

        GUILayout.BeginArea(m_rect);

        if (!m_alignToTop)
        {
            GUILayout.FlexibleSpace();
        }

        // With no Image, only the text is drawn, using the same layout steps as the base class.
        if (m_placement == OnGUITextImagePlacement.ABOVE
            && Image != null)
        {
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(Image);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }

        GUILayout.Label(Text,
                        m_skin == null ? m_style : m_skin.GetStyle(m_styleInSkin));

        if (m_placement == OnGUITextImagePlacement.BELOW
            && Image != null)
        {
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(Image);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
        }

        GUILayout.FlexibleSpace();

        GUILayout.EndArea();
    }
}
