/*
 * Keeps a per-stage table of state-variable names and works out from the current state which stage
 * is active, how full its thaum meter is and what the macguffin counter shows. One instance
 * registers itself in Awake, and the static members read that instance. Start subscribes it to
 * every stage's counter, ending and macguffin bools, so a change to any of them calls
 * OnStateChange and redraws the macguffin display. On level load the thaumometer is set straight
 * to the current stage's fill.
 */
using UnityEngine;

[System.Serializable]
public class StageData
{
  public string name;
  public string[] thaumBools;
  public string[] macguffinBools;
  public string stageEndingBool;
  public string showMacguffinCounterBool;
  public SpriteUV macguffinIcon;
}

public class StageDataManager : MonoBehaviour, IStateListener {

  public StageData[] m_stageData;
  private static StageDataManager m_instance;

  /// <summary>
  /// Searches from the end for the latest stage whose ending bool is true and returns the stage
  /// after it. Example: with three stages and only stage 1 ended, stage 2 is returned. If none has
  /// ended, stageIndex stays -1 and stage 0 is returned. If the last stage has ended, that stage
  /// itself is returned. Returns null when no instance is registered.
  /// </summary>
  private static StageData CurrentStageData() {
    if (m_instance == null) {
      Debug.Log("No instance of StageData.");
      return null;
    }

    int stageIndex = -1;
    for (int i = m_instance.m_stageData.Length - 1; i >= 0; --i) {
      if (m_instance.m_stageData[i].stageEndingBool != string.Empty && StateManager.GetBool(m_instance.m_stageData[i].stageEndingBool)) {
        stageIndex = i;
        break;
      }
    }

    if (stageIndex == m_instance.m_stageData.Length - 1) {
      return m_instance.m_stageData[stageIndex];
    }
    return m_instance.m_stageData[stageIndex + 1];
  }

  /// <summary>
  /// Share of the meter one thaum bool is worth; four bools give 0.25.
  /// </summary>
  public static float CurrentSingleThaumHitFactor {
    get {
      StageData data = CurrentStageData();

      return (1.0f / (float)data.thaumBools.Length);
    }
  }

  /// <summary>
  /// Fraction of the current stage's thaum bools that are true, so 2 of 4 gives 0.5. A stage with
  /// no thaum bools gives 0.
  /// </summary>
  public static float CurrentThaumFillFactor {
    get {
      StageData data = CurrentStageData();
      if (data.thaumBools.Length == 0) {
        return 0.0f;
      }
      
      int count = 0;
      for (int i = 0; i < data.thaumBools.Length; ++i) {
        if (StateManager.GetBool(data.thaumBools[i])) {
          ++count;
        }
      }
      return (float)count / (float)data.thaumBools.Length;
    }
  }

  protected void Awake() {
    // Only the first instance becomes m_instance; later ones log a warning and stay unregistered.
    if (m_instance != null) {
      Debug.LogWarning("Multiple instances of StageDataManager trying to set up");
    } else {
      m_instance = this;
    }
  }

  protected void OnLevelWasLoaded() {
    Thaumometer.SetInstant(CurrentThaumFillFactor);
  }

  protected void Start() {
    for (int i = 0; i < m_stageData.Length; ++i) {
      if (m_stageData[i].showMacguffinCounterBool != string.Empty) {
        StateManager.Subscribe(m_stageData[i].showMacguffinCounterBool, this);
      }

      if (m_stageData[i].stageEndingBool != string.Empty) {
        StateManager.Subscribe(m_stageData[i].stageEndingBool, this);
      }

      for (int j = 0; j < m_stageData[i].macguffinBools.Length; ++j) {
        StateManager.Subscribe(m_stageData[i].macguffinBools[j], this);
      }
    }
  }

  public void OnStateChange() {
    UpdateMacGuffinDisplay();
  }

  /// <summary>
  /// The count is set only for stages that have a counter bool, and while that bool is false the
  /// count is 0 and the icon is cleared. Stages without a counter bool leave the count alone and
  /// still clear the icon.
  /// </summary>
  public void UpdateMacGuffinDisplay() {
    Debug.Log("Updating MacGuffin Display.");
    SpriteUV icon = null;
    int macGuffinCount = 0;
    StageData data = CurrentStageData();
    if (data.showMacguffinCounterBool != string.Empty) {
      if (StateManager.GetBool(data.showMacguffinCounterBool)) {
        icon = data.macguffinIcon;

        for (int i = 0; i < data.macguffinBools.Length; ++i) {
          if (StateManager.GetBool(data.macguffinBools[i])) {
            ++macGuffinCount;
          }
        }
      }

      MacGuffinDisplay.SetCount(macGuffinCount, data.macguffinBools.Length);
    }
    MacGuffinDisplay.Icon = icon;
  }
}
