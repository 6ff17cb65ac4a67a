/*
 * Draws a centred box at the bottom of the screen showing product name, revision and branch, only
 * while the system GUI allows version info.
 */
using System;
using UnityEngine;

[AddComponentMenu("Utilities/VersionDisplay")]
public class VersionDisplay : MonoBehaviour
{
    protected void OnGUI()
    {
        if (SystemGUI.ShouldShowVersionInfo)
        {
            string versionLabel = Version.ProductName
                                + " - r" + Version.Revision
                                + " (" + Version.Branch + ")";
            
            Vector2 labelSize = GUI.skin.box.CalcSize(new GUIContent(versionLabel));

            GUIStyle style = new GUIStyle(GUI.skin.box);
            style.alignment = TextAnchor.MiddleCenter;

            // The box takes the label's measured size; for example, a 200-wide label on a
            // 1024-wide screen starts at x 412, with its bottom on the screen edge.
            GUI.Box(new Rect((Screen.width - labelSize.x) / 2.0f,
                             Screen.height - labelSize.y,
                             labelSize.x,
                             labelSize.y),
                    versionLabel,
                    style);
        }
    }
}
