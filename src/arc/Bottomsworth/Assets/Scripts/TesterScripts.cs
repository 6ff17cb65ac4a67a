/*
 * Small test components, each drawing IMGUI buttons that trigger one feature by hand. They fire
 * the completion fanfare (waited on inside a coroutine), set three inventory-style state bools,
 * play an assigned SubtitledAudio, and give the thaumometer an animated hit of 5 at the world
 * origin.
 */
using UnityEngine;
using System.Collections;

public class CompTest : MonoBehaviour {
  private void OnGUI(){
    if(GUI.Button(new Rect(100, 100, 100, 100), "You did it!")){
      StartCoroutine(DoIt());
    }
  }

  private IEnumerator DoIt() {
    yield return CompletionFanfare.Go ();
  }
}

public class InvTester : MonoBehaviour 
{
	private void Start () {
		
	}

	private void OnGUI () {
		if (GUI.Button (new Rect(100, 100, 100, 100), "gotScrewdriver"))
		{
			StateManager.Set("gotScrewdriver", true);
		}
		if (GUI.Button (new Rect(100, 200, 100, 100), "gotAnotherScrewdriver"))
		{
			StateManager.Set("gotAnotherScrewdriver", true);
		}
		if (GUI.Button (new Rect(100, 300, 100, 100), "doorOpen"))
		{
			StateManager.Set("doorOpen", true);
		}
	}
}

public class SubsTester : MonoBehaviour {
  public SubtitledAudio sub;
  public AudioClip clip;
  public void OnGUI() {
    if (GUI.Button(new Rect(200, 200, 150, 50), "talk")) {
      Subtitles.PlaySubtitle(sub);
    }
  }
}

public class ThaumTest : MonoBehaviour {
	
	private void OnGUI () {
    if (GUI.Button(new Rect(50, 50, 100, 50), "Hit it!")) {
      Thaumometer.GiveAnimatedHit(5, Vector3.zero);
    }
	
	}
}
