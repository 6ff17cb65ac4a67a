/*
 * On-screen browser for checking localised text. A top bar picks one of three lists (popup
 * messages, lines of the assigned subtitles, or hidden-object keys), steps to the next entry,
 * reloads the text or hides the panel. The list shows as a button each localised string that
 * contains the filter text. Pressing a button shows that string through the game's own display for
 * its kind: the popup display, a one-line subtitle or the hidden-object label. Fullscreen and Exit
 * buttons are drawn in the bottom-right corner.
 */
using UnityEngine;

public class LocalTextTester : MonoBehaviour
{
  public PopupMessage[] m_popups;
  public SubtitledAudio[] m_subtitles;
  public HOSceneKeys[] m_hoKeys;
  public HiddenObjectLabel m_hoLabel;

  protected LocalTextTesterMode m_mode;
  protected Vector2 m_scrollPos;
  protected enum LocalTextTesterMode {
    POPS,
    SUBS,
    OBJS,
  }

  protected bool m_hidden;
  /// <summary>
  /// Position of the last shown entry among the entries that passed the filter in the current list.
  /// It is -1 for none and is reset whenever the mode or the filter changes.
  /// </summary>
  protected int m_last = -1;
  protected string m_filter = string.Empty;

	protected void Start () 
  {
    // Removes the MeshCollider from the popup display clone found at this root path.
    Destroy(GameObject.Find("/ PopupMessageDisplay(Clone)").GetComponent<MeshCollider>());
	}

	protected void OnGUI () 
  {
    // cur numbers the filtered entries as they are drawn in this pass. setNext, raised by Next,
    // fires the entry whose cur is m_last + 1, so after entry 3 is shown, Next shows entry 4. The
    // top bar is drawn first, so the flag is already set when the list is walked in the same call.
    int cur = 0;
    bool setNext = false;

    GUIStyle style = new GUIStyle(GUI.skin.button);
    style.wordWrap = true;
    style.alignment = TextAnchor.MiddleLeft;

    GUILayout.BeginArea(new Rect(0,0,400,32));
    GUILayout.BeginHorizontal(GUI.skin.box);

    if (m_hidden) {
      GUILayout.FlexibleSpace();
      if (GUILayout.Button("Show", GUILayout.MaxWidth(100))) {
        m_hidden = false;
      }
    }
    else {
      if (GUILayout.Button("Popups")) {
        m_mode = LocalTextTesterMode.POPS;
        m_scrollPos = new Vector2(0, 0);
        m_last = -1;
      }
      
      if (GUILayout.Button("Subtitles")) {
        m_mode = LocalTextTesterMode.SUBS;
        m_scrollPos = new Vector2(0, 0);
        m_last = -1;
        PopupMessageDisplay.Clear();
      }
      
      if (GUILayout.Button("Objects")) {
        m_mode = LocalTextTesterMode.OBJS;
        m_scrollPos = new Vector2(0, 0);
        m_last = -1;
        PopupMessageDisplay.Clear();
      }
      
      if (GUILayout.Button("Next")) {
        setNext = true;
      }
      
      if (GUILayout.Button("Reload")) {
        LocalText.RequestReload();
      }
      
      if (GUILayout.Button("Hide")) {
        m_hidden = true;
      }
    }

    GUILayout.EndHorizontal();
    GUILayout.EndArea();

    if (!m_hidden) {
      GUILayout.BeginArea(new Rect(0,40,500,500));
      GUILayout.BeginVertical(GUI.skin.box);
      
      GUILayout.BeginHorizontal();
      GUILayout.Label("Filter:", GUILayout.Width(75));
      string before = m_filter;
      m_filter = GUILayout.TextField(m_filter);
      if (before != m_filter) m_last = -1;
      GUILayout.EndHorizontal();
      
      m_scrollPos = GUILayout.BeginScrollView(m_scrollPos);
      switch (m_mode) {
      case LocalTextTesterMode.POPS:
        GUILayout.Label("Popups");
        foreach (var pair in m_popups) {
          string str = LocalText.Get(pair.key);
          if (str.Contains(m_filter)) {
            // The last shown entry is tinted green, and the colour is reset to white after each
            // button.
            if (m_last == cur) GUI.color = Color.green;
              if (GUILayout.Button(str, style) || (setNext && m_last == (cur - 1))) {
              PopupMessageDisplay.Clear();
              PopupMessageDisplay.ShowMessage(pair);
              m_last = cur;
              setNext = false;
            }
            GUI.color = Color.white;
            cur++;
          }
        }
        break;
      case LocalTextTesterMode.SUBS:
        GUILayout.Label("Subtitles");
        foreach (var pair in m_subtitles) {
          foreach (var sub in pair.lines) {
            string str = LocalText.Get(sub.text);
            if (str.Contains(m_filter)) {
              if (m_last == cur) GUI.color = Color.green;
              if (GUILayout.Button(str, style) || (setNext && m_last == (cur - 1))) {
                // Wraps the already localised string in a temporary SubtitledAudio with no clip
                // and a 1200-second line, so it stays on screen until another subtitle replaces
                // it.
                SubtitledAudio sa = ScriptableObject.CreateInstance(typeof(SubtitledAudio)) as SubtitledAudio;
                sa.lines = new SubtitleLine[1];
                sa.lines[0] = new SubtitleLine();
                sa.lines[0].text = str;
                sa.lines[0].startTime = 0.0f;
                sa.lines[0].endTime = 1200.0f;

                Subtitles.PlaySubtitle(sa);
                m_last = cur;
                setNext = false;
              }
              GUI.color = Color.white;
              cur++;
            }
          }
        }
        break;
      case LocalTextTesterMode.OBJS:
        GUILayout.Label("OBJS");
       
        foreach (var pair in m_hoKeys) {
          // prevs lets each distinct key of one scene appear only once.
          System.Collections.Generic.List<string> prevs = new System.Collections.Generic.List<string>();
          foreach (var key in pair.keys) {
            if (prevs.Contains(key) == false) {
              prevs.Add(key);
              string str = LocalText.Get(key);
              if (str.Contains(m_filter)) {
                if (m_last == cur) GUI.color = Color.green;
                if (GUILayout.Button(str, style) || (setNext && m_last == (cur - 1))) {
                  m_hoLabel.Clear();

                  // The string is added to the label once per occurrence of the key in the scene's
                  // list, so a key listed three times is added three times.
                  for (int i = System.Array.FindAll<string>(pair.keys, (string s) => { return s == key; }).Length; i > 0; --i) {
                    m_hoLabel.Add(str);
                  }
                  m_hoLabel.UpdateName();

                  m_last = cur;
                  setNext = false;
                }
                cur++;
                GUI.color = Color.white;
              }
              
            }
          }
        }
        break;
      }
      GUILayout.EndScrollView();
      GUILayout.EndVertical();
      GUILayout.EndArea();
    }

    // Drawn even while the panel is hidden.
    if (GUI.Button(new Rect(Screen.width - 100, Screen.height - 100, 100, 50), "Fullscreen")) {
      Screen.fullScreen = !Screen.fullScreen;
    }

    if (GUI.Button(new Rect(Screen.width - 100, Screen.height -  50, 100, 50), "Exit")) {
      Application.Quit();
    }
	}
}

/// <summary>
/// Localised-text keys for one hidden-object scene; the same key may appear more than once.
/// </summary>
[System.Serializable]
public class HOSceneKeys {
  public string[] keys;
}
