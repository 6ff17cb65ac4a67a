/*
 * Plays voice clips with timed subtitle lines coloured by speaker. SubtitledAudio holds a clip and
 * its lines. The static PlaySubtitle starts the voice and starts a coroutine on the single
 * Subtitles instance; that coroutine steps through the lines, fading each in and out, and writes
 * the text, colour and alpha that OnGUI and UpdateDisplay draw. Every new playback and every
 * HaltSubtitle takes a fresh ticket, so an older coroutine sees the changed ticket after its next
 * frame and stops, while m_activeSubtitleCount tracks how many coroutines are still running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SubtitleLine
{
  public string speaker;
  public float startTime;
  public float endTime;
  public string text;
}

public class SubtitledAudio : ScriptableObject
{
  public string tag;
  public AudioClip audioClip;
  public SubtitleLine[] lines;

  /// <summary>
  /// Compares speaker, times and text pairwise in order. Returns false if either list is null or
  /// the lengths differ.
  /// </summary>
  public bool HasIdenticalLineList(SubtitleLine[] o) {
    if (lines == null || o == null) {
      return false;
    }

    if (lines.Length != o.Length) {
      return false;
    }

    for (int i = 0; i < lines.Length; ++i) {
      if (lines[i].speaker != o[i].speaker ||
          lines[i].startTime != o[i].startTime ||
          lines[i].endTime != o[i].endTime ||
          lines[i].text != o[i].text) {
        return false;
      }
    }

    return true;
  }

  /// <summary>
  /// Ends at the later of the clip's length and the last line's endTime.
  /// </summary>
  public float Duration() {
    if (audioClip != null) {
      return Mathf.Max (audioClip.length, lines[lines.Length - 1].endTime);
    } else {
      return lines[lines.Length - 1].endTime;
    }
  }
}

[System.Serializable]
public class SubtitleCharacter
{
  public string characterName;
  public Color subtitleColour;
  public SpriteUV portrait;
}

public class Subtitles : MonoBehaviour
{
  public float m_subtitleTransitionTime;
  public SubtitleCharacter[] m_characters;
  public GameObject m_subtitleBacking;
  public GUISkin guiskin;
  public Rect m_subtitleTextRect;
  public Sprite m_portraitSprite;

  private static Subtitles s_instance;
  private static Dictionary<string, List<SubtitleLine>> s_subtitles;
  /// <summary>
  /// Number of line coroutines still running; IsPlaying is true while it is above zero.
  /// </summary>
  private static int m_activeSubtitleCount = 0;

  private string m_text = string.Empty;
  private Color m_colour = Color.white;
  private float m_alpha = 0.0f;
  /// <summary>
  /// Incremented for each new playback and each halt. A coroutine keeps running only while its own
  /// ticket is still the current one.
  /// </summary>
  private int m_currentTicket = 0;

  public static void PlaySubtitle(SubtitledAudio sta) {
    if (sta.audioClip != null) {
      AudioManager.PlayVoice(sta.audioClip);
    }
    s_instance.DisplayLines(sta.lines);
  }

  public static void HaltSubtitle() {
    AudioManager.StopVoice();
    s_instance.StopDisplayingLines();
  }

  public static bool IsPlaying() {
    return (m_activeSubtitleCount > 0);
  }

  private void DisplayLines(SubtitleLine[] lines) {
    StartCoroutine(DisplayLinesCoroutine(lines));
  }

  /// <summary>
  /// Taking a ticket without keeping it stops whichever coroutine is running; the backing and
  /// portrait then go transparent at once.
  /// </summary>
  private void StopDisplayingLines() {
    GetNewTicket ();
    m_alpha = 0.0f;
    m_text = string.Empty;
    UpdateDisplay();
  }

  private int GetNewTicket() {
    return (++m_currentTicket);
  }

  private IEnumerator DisplayLinesCoroutine(SubtitleLine[] lines) {
    int myTicket = GetNewTicket ();
    float startTime = Time.time;

    m_activeSubtitleCount++;

    for (int i = 0; i < lines.Length; ++i) {
      // The colour falls back to white when no character matches the speaker, and the portrait is
      // swapped only on a match.
      m_colour = Color.white;
      for (int j = 0; j < m_characters.Length; ++j) {
        if (m_characters[j].characterName == lines[i].speaker) {
          m_colour = m_characters[j].subtitleColour;
          m_portraitSprite.SetSpriteUV(m_characters[j].portrait);
        }
      }

      while (Time.time - startTime < lines[i].endTime) {
        m_text = LocalText.Get(lines[i].text);

        // Fades in over the first m_subtitleTransitionTime seconds of a line and out over the
        // last. Example with transition 0.5 and a line from 1 to 3 s: at 1.25 s alpha is 0.5, and
        // at 2.75 s it is 1 - (1.75 - 2 + 0.5) / 0.5 = 0.5.
        float lineProgress = Time.time - startTime - lines[i].startTime;
        float lineLength = lines[i].endTime - lines[i].startTime;
        if (lineProgress < m_subtitleTransitionTime) {
          m_alpha = lineProgress / m_subtitleTransitionTime;
        }
        else if (lineProgress > lineLength - m_subtitleTransitionTime) {
          m_alpha = 1.0f - (lineProgress - lineLength + m_subtitleTransitionTime) / m_subtitleTransitionTime;
        }
        else {
          m_alpha = 1.0f;
        }
        UpdateDisplay();

        yield return 1;
        // Checked after yielding, so a superseded coroutine stops within one frame and gives back
        // its count.
        if (myTicket != m_currentTicket) {
          --m_activeSubtitleCount;
          yield break;
        }
      }

      // Between lines the alpha stays 0 until the next line's startTime.
      m_alpha = 0.0f;
      if (i < lines.Length - 1) {
        while (Time.time - startTime < lines[i + 1].startTime) {
          UpdateDisplay();
          yield return 1;
          if (myTicket != m_currentTicket) {
            --m_activeSubtitleCount;
            yield break;
          }
        }
      }
    }

    --m_activeSubtitleCount;
    if (m_activeSubtitleCount < 0) {
      Debug.Log("Active sub count dropped below 0, somehow.");
      m_activeSubtitleCount = 0;
    }
    UpdateDisplay();
  }

  /// <summary>
  /// The backing and portrait are drawn at half the text alpha.
  /// </summary>
  private void UpdateDisplay() {
    m_subtitleBacking.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, m_alpha / 2.0f);
    m_portraitSprite.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, m_alpha / 2.0f);
    DontDestroyOnLoad(m_subtitleBacking.renderer.material);
    DontDestroyOnLoad(m_portraitSprite.renderer.material);
  }

  private void Awake() {
    if (s_instance != null) {
      Debug.LogWarning("Multiple instances of Subtitles singleton.");
    } else {
      s_instance = this;
    }
  }

  public void Start() {
    UpdateDisplay();
  }

  private void OnGUI() {
    if (FullscreenFader.Visible) {
      return;
    }

    if (m_text == string.Empty) {
      return;
    }

    GUI.skin = guiskin;
    Color c = m_colour;
    c.a = m_alpha;
    GUI.color = c;
    GUI.Label(m_subtitleTextRect, m_text);
  }
}
