/*
 * Builds, saves and shows the minigame's high-score table. Start reads the tab-separated score
 * file and inserts this round's score in descending position. It keeps the top
 * m_scoreboardDisplayLength rows, plus one lower row for each local profile not already in them,
 * and writes the file back before playing trophy animations. OnGUI draws the round score, the top
 * rows with this round's row pulsing, and a Back button whose destination comes from ZemManager's
 * static fields. m_scoreThisRound is static and is filled in by ZemManager during play.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ZemFinale : MonoBehaviour
{
  public static int m_scoreThisRound = 0;
  public const string m_yourScoreKey = "Final Score";
  public const string m_highScoresKey = "High Scores";
  public const string m_backKey = "Back";

  /// <summary>
  /// Ascending cutoffs; TrophyLevel counts how many are met, so levels run 0 to 3.
  /// </summary>
  public static int[] m_trophyThresholds = new[] { 200, 4000, 10000 };
	
  public GUISkin m_guiSkin;
  public Animation[] m_trophyAnimations;

  protected ScoreboardEntry[] m_scores;
  protected int m_thisRoundHighScoreEntry;

  public int m_scoreboardDisplayLength = 10;

  public static string Filename
  {
    get { return "zemScores.txt"; }
  }

  /// <summary>
  /// Returns the first score in file order under an exact name match, or -1 when there is none or
  /// the file can't be read.
  /// </summary>
  public static int UserHighScore(string username)
  {
    ScoreboardEntry[] highScores = ReadHighScoresFile();
    for (int i = 0; i < highScores.Length; i++)
    {
      if (username == highScores[i].name) return highScores[i].score;
    }
    return -1;
  }

  /// <summary>
  /// Returns the index of the first threshold the score is below, or the threshold count if it
  /// meets all. Example: 4500 meets 200 and 4000 but is below 10000, so the level is 2.
  /// </summary>
  public static int TrophyLevel(int score)
  {
    int level = 0;
    for (; level < m_trophyThresholds.Length; ++level)
    {
      if (score < m_trophyThresholds[level])
      {
        return level;
      }
    }
    return level;
  }

  public static ScoreboardEntry[] ReadHighScoresFile()
  {
    ScoreboardEntry[] existingHighScoreEntries;
    // Any failure (missing file, a line without a tab, or a non-numeric score) discards the whole
    // table and yields an empty array instead of throwing.
    try
    {
      string[] lines = File.ReadAllLines(Paths.GameAppDataPath + Filename);
      existingHighScoreEntries = new ScoreboardEntry[lines.Length];

      for (int i = 0; i < lines.Length; i++)
      {
        string[] entry = lines[i].Split('\t');
        existingHighScoreEntries[i].name = entry[0];
        existingHighScoreEntries[i].score = int.Parse(entry[1]);
      }
    }
    catch
    {
      Debug.LogWarning("Could not read existing high scores table");
      existingHighScoreEntries = new ScoreboardEntry[0];
    }
    return existingHighScoreEntries;
  }

  protected void Start()
  {
    m_scores = ReadHighScoresFile();

    m_thisRoundHighScoreEntry = 0;

    // The insertion index is the first row scoring at or below this round, so a tie goes above
    // existing equal scores. Example: 50, 30, 10 with a round score of 30 gives index 1.
    while (m_thisRoundHighScoreEntry < m_scores.Length)
    {
      if (m_scoreThisRound >= m_scores[m_thisRoundHighScoreEntry].score) break;

      m_thisRoundHighScoreEntry++;
    }

    // Copies the rows before the index, writes the new row, then shifts the rest down one slot
    // into the array grown by one.
    ScoreboardEntry[] newScores = new ScoreboardEntry[m_scores.Length + 1];
    Array.Copy(m_scores, 0, newScores, 0, m_thisRoundHighScoreEntry);
    newScores[m_thisRoundHighScoreEntry].name = ProfileManager.CurrentProfile.Name;
    newScores[m_thisRoundHighScoreEntry].score = m_scoreThisRound;
    Array.Copy(m_scores, m_thisRoundHighScoreEntry, newScores, m_thisRoundHighScoreEntry + 1, m_scores.Length - m_thisRoundHighScoreEntry);

    m_scores = newScores;

    // Names already visible in the top rows need no extra line in the file.
    HashSet<string> existingTopLines = new HashSet<string>();
    for (int i = 0; i < m_scoreboardDisplayLength && i < m_scores.Length; ++i)
    {
      existingTopLines.Add(m_scores[i].name);
    }

    Dictionary<string, int> outOfTopLines = new Dictionary<string, int>();
    foreach (UserProfile profile in ProfileManager.Profiles)
    {
      if (existingTopLines.Contains(profile.Name))
      {
        continue;
      }

      // For each remaining profile, takes its first row below the top rows; rows beyond the top
      // belonging to other names are dropped from the file.
      for (int i = m_scoreboardDisplayLength; i < m_scores.Length; ++i)
      {
        if (m_scores[i].name == profile.Name)
        {
          outOfTopLines[profile.Name] = m_scores[i].score;
          break;
        }
      }
    }

    string[] lines;
    if (m_scores.Length > m_scoreboardDisplayLength)
    {
      // Top rows come first, then one line per listed profile, in dictionary enumeration order.
      lines = new string[m_scoreboardDisplayLength + outOfTopLines.Count];
      for (int i = 0; i < m_scoreboardDisplayLength; i++)
      {
        lines[i] = m_scores[i].name + "\t" + m_scores[i].score;
      }

      int curLine = m_scoreboardDisplayLength;
      foreach (string name in outOfTopLines.Keys)
      {
        lines[curLine] = name + "\t" + outOfTopLines[name];
        curLine++;
      }
    }
    else
    {
      lines = new string[m_scores.Length];
      for (int i = 0; i < lines.Length; i++)
      {
        lines[i] = m_scores[i].name + "\t" + m_scores[i].score;
      }
    }

    File.WriteAllLines(Paths.GameAppDataPath + Filename, lines);

    StartCoroutine(PlayTrophyAnimations());
  }

  /// <summary>
  /// Plays one animation per trophy level reached and waits each clip's length before the next;
  /// levels beyond the array are skipped.
  /// </summary>
  protected IEnumerator PlayTrophyAnimations()
  {
    for (int i = 0; i < TrophyLevel(m_scoreThisRound); ++i)
    {
      if (m_trophyAnimations.Length > i)
      {
        m_trophyAnimations[i].Play();
        yield return new WaitForSeconds(m_trophyAnimations[i].clip.length);
      }
    }
  }

  protected void OnGUI()
  {
    GUI.skin = m_guiSkin;

    GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));
    GUILayout.FlexibleSpace();
    GUILayout.BeginHorizontal();
    GUILayout.FlexibleSpace();
    GUILayout.BeginVertical(m_guiSkin.box);
    GUILayout.BeginHorizontal();
    GUILayout.Space(12);
    GUILayout.Label(LocalText.Get(m_yourScoreKey));
    GUILayout.Space(12);
    GUILayout.EndHorizontal();
    GUILayout.Space(16);
    GUILayout.BeginHorizontal();
    GUILayout.Space(12);
    GUILayout.Label(m_scoreThisRound.ToString());
    GUILayout.Space(12);
    GUILayout.EndHorizontal();
    GUILayout.EndVertical();
    GUILayout.FlexibleSpace();
    GUILayout.EndHorizontal();

    GUILayout.BeginHorizontal();
    GUILayout.FlexibleSpace();
    GUILayout.BeginVertical(m_guiSkin.box);
    GUILayout.Label(LocalText.Get(m_highScoresKey));

    for (int i = 0; i < m_scores.Length && i < m_scoreboardDisplayLength; i++)
    {
      // Only this round's row pulses, and only when it lands within the displayed rows; PingPong
      // swings between the two colours each second.
      if (i == m_thisRoundHighScoreEntry)
      {
        GUI.color = Color.Lerp(new Color32(255, 204, 0, 255), new Color32(204, 255, 0, 255), Mathf.PingPong(Time.time, 1f));
      }

      GUILayout.BeginHorizontal();
      GUILayout.Label(m_scores[i].name, GUILayout.Width(240));
      GUILayout.Space(12);
      GUILayout.Label(m_scores[i].score.ToString(), GUILayout.Width(240));
      GUILayout.EndHorizontal();
      // Resetting to white stops the tint from carrying over to later rows.
      GUI.color = Color.white;
    }
    GUILayout.Space(8);

    if (GUILayout.Button(LocalText.Get(m_backKey)))
    {
      // Deactivating first stops further OnGUI calls, so the button can't start a second scene
      // load.
      gameObject.SetActive(false); 
      if (ZemManager.m_enteredFromTitle)
      {
        SceneLoader.LoadSceneThroughBlack(ZemManager.titleReturnNode);
      }
      else
      {
        SceneLoader.LoadSceneThroughBlack(ZemManager.regularReturnNode);
      }
    }

    GUILayout.EndVertical();
    GUILayout.FlexibleSpace();
    GUILayout.EndHorizontal();

    GUILayout.FlexibleSpace();
    GUILayout.EndArea();
  }
}
