/*
 * On input release, clears ZemManager.m_enteredFromTitle and loads m_levelToLoad through
 * SceneLoader.
 */
using UnityEngine;

public class LaunchZem : MonoBehaviour {
  public string m_levelToLoad;

  protected void OnInputUp () {
    ZemManager.m_enteredFromTitle = false;
    SceneLoader.LoadSceneThroughBlack(m_levelToLoad);
  }
}
