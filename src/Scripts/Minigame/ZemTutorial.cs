/*
 * Shows tutorial placards driven by ZemManager.instance.GameState. The bucket placard inflates
 * after a delay the first time bucket selection begins, and the gem and deal placards appear the
 * first time gem placement begins. Each set hides when the state moves on. The object destroys
 * itself in Start when showTutorial is false.
 */
using UnityEngine;
using System.Collections;

public class ZemTutorial : MonoBehaviour
{
	public static bool showTutorial;
	public GameObject bucketPlacard;
	public GameObject gemPlacard;
	public GameObject dealPlacard;
	bool bucketTutorialDisplayed = false;
	bool gemTutorialDisplayed = false;

    private Vector3 _startBucketScale;

	// Use this for initialization
	void Start ()
	{
        // Captured before any destruction so the inflate scales from the authored size.
        _startBucketScale = bucketPlacard.transform.localScale;
		if (!showTutorial) {
			Destroy (this.gameObject);
		}
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Display bucket tutorial
		if (ZemManager.instance.GameState == ZemGameState.SelectBucket && !bucketTutorialDisplayed) {
			bucketTutorialDisplayed = true;
			StartCoroutine(InflateBucketPlacard());
		}
		
		// The shown flags are never cleared, so a hidden placard is never shown again.
		if (ZemManager.instance.GameState != ZemGameState.SelectBucket && bucketTutorialDisplayed) {
			bucketPlacard.active = false;
		}
		
		// Display gem tutorial
		if (ZemManager.instance.GameState == ZemGameState.SelectGem && !gemTutorialDisplayed) {
			gemTutorialDisplayed = true;
			gemPlacard.active = true;
			dealPlacard.active = true;
		}
		
		if (ZemManager.instance.GameState != ZemGameState.SelectGem && gemTutorialDisplayed) {
			gemPlacard.active = false;
			dealPlacard.active = false;
		}
		
	}
	
	/// <summary>
	/// Waits 1.5 seconds and gives up if bucket selection has ended, then scales up over 0.5
	/// seconds with MyBerp.
	/// </summary>
	IEnumerator InflateBucketPlacard(){
		yield return new WaitForSeconds(1.5f);
		if (ZemManager.instance.GameState != ZemGameState.SelectBucket)
			yield break;
		bucketPlacard.active = true;
		float cur = 0f, max = .5f;
		while(cur < max){
			bucketPlacard.transform.localScale = _startBucketScale * Mathfx.MyBerp(0,1,cur/max);
			yield return 1;
			cur+=Time.deltaTime;
		}
	}
}
