using UnityEngine;
using System.Collections;

/// <summary>
/// Counts a money total up on totalDisplay. Each prize or penalty spawns a number that is destroyed
/// after 1.4 s and adds its amount at once to totalDisplayed. Update reveals the added amount
/// gradually after countDelay and plays chaching whenever the shown text changes.
/// </summary>
public class ScoreDisplay : MonoBehaviour
{
	public Number3D totalDisplay;
	public Number3D countingDisplay;
	public Number3D prizePrefab;
	public Number3D penaltyPrefab;
	public float countDelay;
	public float countSpeed;
	public float smallDisplayFadeSpeed;
	public AudioClip chaching;

	private float moneyCountProgress;
	private float countingMoneyDelay;
	private int moneyToCount;
	private int uncountedMoney;
	private int totalDisplayed;
	private float smallDisplayAlpha;
	private string oldTotalDisplay = string.Empty;

	private void Update()
	{
		if (countingMoneyDelay > 0f)
		{
			countingMoneyDelay -= Time.deltaTime;
		}
		else
		{
			// Dividing by the natural log makes large sums take longer, but only slightly. With
			// countSpeed 1, 1000 takes about 6.9 s. Amounts below 2.717, including penalties, use
			// a divisor of about 1.
			moneyCountProgress += countSpeed * Time.deltaTime / Mathf.Log(Mathf.Max((float)moneyToCount, 2.717f));
			if (moneyCountProgress > 1f)
			{
				moneyCountProgress = 1f;
				smallDisplayAlpha -= Time.deltaTime * smallDisplayFadeSpeed;
				if (smallDisplayAlpha < 0f)
				{
					smallDisplayAlpha = 0f;
				}
			}
		}
		// The shown total is totalDisplayed minus the part not yet revealed.
		uncountedMoney = Mathf.FloorToInt(moneyToCount * (1f - moneyCountProgress));
		oldTotalDisplay = totalDisplay.display;
		totalDisplay.display = (totalDisplayed - uncountedMoney).ToString();
		if (totalDisplay.display != oldTotalDisplay && chaching != null)
		{
			AudioSource.PlayClipAtPoint(chaching, Vector3.zero);
		}
	}

	private void StartMoneyCount(int amount)
	{
		totalDisplayed += amount;
		// Money not yet revealed carries into the new count. If 100 is half counted and 30
		// arrives, 80 is counted from zero progress.
		moneyToCount = amount + Mathf.FloorToInt(moneyToCount * (1f - moneyCountProgress));
		moneyCountProgress = 0f;
		countingMoneyDelay = countDelay;
		smallDisplayAlpha = 1f;
	}

	public IEnumerator DisplayPrize(int amount, Vector3 spawnPosition)
	{
		Number3D prizeDisplay = (Number3D)Instantiate(prizePrefab, spawnPosition, Quaternion.identity);
		yield return StartCoroutine(DisplayAdjustment(prizeDisplay, amount));
	}

	public IEnumerator DisplayPenalty(int amount, Vector3 spawnPosition)
	{
		Number3D penaltyDisplay = (Number3D)Instantiate(penaltyPrefab, spawnPosition, Quaternion.identity);
		yield return StartCoroutine(DisplayAdjustment(penaltyDisplay, amount));
	}

	/// <summary>
	/// Returns without waiting, so callers who yield on it continue at once.
	/// </summary>
	public IEnumerator DisplayAdjustment(Number3D adjustmentDisplay, int amount)
	{
		adjustmentDisplay.display = amount.ToString();
		Destroy(adjustmentDisplay.gameObject, 1.4f);
		StartMoneyCount(amount);
		yield break;
	}
}
