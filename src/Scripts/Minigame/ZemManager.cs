/*
 * Runs a timed gem-sorting minigame in which buckets form a ring and each round deals groups of
 * three same-type gems into them. Awake links the ring and starts SetupBoard. Update decides when
 * a round is finished, drains the mojo meter, counts down the timer, and plays warning, sound and
 * trophy effects. SelectBucket and SelectGem, called from outside, move gems according to
 * GameState. Match scores a triple, may add a super gem, and feeds the meter. The score lives in
 * ZemFinale.m_scoreThisRound, and timer expiry loads the finale scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent (typeof(ScoreDisplay))]
public class ZemManager : MonoBehaviour
{
  /// <summary>
  /// Read by ZemFinale's Back button to choose between titleReturnNode and regularReturnNode.
  /// </summary>
  public static bool m_enteredFromTitle = false;

	static public string titleReturnNode = "Title";
	static public string regularReturnNode = "CE_ZemIsland";
	/// <summary>
	/// Starts at 1, multiplies every match score, and is incremented by NextLevel.
	/// </summary>
	int round = 1;

	
	public Bucket centralBucket;
	public Bucket[] buckets;
	Bucket targetBucket;
  /// <summary>
  /// Clamped to 0..1 in Update; reaching 1 starts mojo mode.
  /// </summary>
  float mojo = 0f;
  bool mojoModeActive = false;
	
	public Gem[] gemPrefabs;
	public int numTriples;
	public Indicator indicator;

	ZemGameState m_gameState;
	/// <summary>
	/// The setter also makes every bucket, including the central one, re-check its collider, so
	/// state changes go through this property rather than the field.
	/// </summary>
	public ZemGameState GameState 
  { 
	  get {
		  return m_gameState;
	  } set {
		  
		  m_gameState = value;
		  centralBucket.CheckCollider();
		  foreach (Bucket b in buckets) {
			  b.CheckCollider();
		  }
	  }
	}
	/// <summary>
	/// Saved on entering mojo mode and restored by DeactivateMojoMode.
	/// </summary>
	ZemGameState oldGameState;

	public MojoMeterDisplay mojoMeter;
	public Transform mojoSelectorPrefab;
	List<Gem> mojoSelections;

	public float mojoDecayRate;
	public float mojoActiveTime;
	public float impureMojoBonus, pureMojoBonus, superMojoBonus;

	public float timeLimit;
	public float timeGainedPerLevel;
	float timeElapsed = 0f;
	bool timerPaused = false;
	public Number3D timeDisplay;
	public AudioClip[] timeLowSounds;
	public AudioClip timeAddedSound;
	public AudioClip[] moveSounds;
	/// <summary>
	/// Marker objects parented to each gem in mojoSelections; they are destroyed whenever that
	/// selection resets.
	/// </summary>
	List<Transform> mojoSelectors;
	
	public BackgroundSwitcher background;

  public Animation[] m_trophyAnimations;
  private bool m_timeWarningGiven = false;
  private int m_currentTrophyLevel = 0;
  public Animation timeAddedAnimation;
	
	public static ZemManager instance = null;
	
	void Awake ()
	{
		// Resets the shared round score before play begins.
		ZemFinale.m_scoreThisRound = 0;

	    SystemGUI.DirtyZemCache();

	    ZemTutorial.showTutorial = true;
		
		instance = this;
		mojoSelections = new List<Gem> ();
		mojoSelectors = new List<Transform>();
		GameState = ZemGameState.NoClick;

		Bucket.CalculateBaseGemPositions( 60 );
		// Links each bucket to the next and the last back to the first, so single gems and
		// unloaded stacks travel around a ring.
		for (int n = 0; n < buckets.Length-1; n++) {
			buckets[n].nextBucket = buckets[n+1];
		}
		buckets[buckets.Length-1].nextBucket = buckets[0];
		StartCoroutine (SetupBoard ());
	}

	private IEnumerator FirstSetup ()
	{
		yield return new WaitForSeconds (0.5f);
		StartCoroutine (SetupBoard ());
	}

	private IEnumerator SetupBoard ()
	{
		if (mojoModeActive)
			DeactivateMojoMode ();

		int t = 0;
		// Deals numTriples groups of three, advancing the type every third gem as (t+1) mod
		// (numTypes-1). Example with numTypes 5: groups get types 1, 2, 3, 0, 1, and so on, and
		// numTypes-1 is never dealt.
		for (int n = 0; n < numTriples*3; n++) {
			if (n % 3 == 0)
				t = (t+1) % (Gem.numTypes-1);

			Bucket b = buckets[Random.Range(0, buckets.Length)];
			int antilock = 0;
			// Redraws any bucket already holding two of this type so it isn't dealt a third; after
			// 100 redraws the last pick is kept.
			while (b.GemsOfType(t).Count == 2) {
				b = buckets[Random.Range(0, buckets.Length)];
				antilock ++;
				if (antilock > 100)
					break;
			}
			
			Gem g = Instantiate (gemPrefabs[t], b.GetPositionForGem(b.Gems.Count, b.Gems.Count+1), Quaternion.identity) as Gem;
			b.AddGem (g);
		}

		for (int n = 0; n < buckets.Length; n++)
			buckets[n].SnapGems ();

		// Clicks stay blocked and the timer paused until the start-of-level effect ends.
		GameState = ZemGameState.NoClick;
		timerPaused = true;
		yield return StartCoroutine (SpecialFX.StartLevelEffect ());
		timerPaused = false;
		
		// Let the player move!
		GameState = ZemGameState.SelectBucket;
	}
	
	void Update ()
	{
	  // The system menu or a skippable lockout freezes everything here, including the countdown.
	  if (SystemGUI.IsOpen || SkippableLockout.Active()) {
	    return;
	  }
		
		// Number of each type of gem
		int[] orbCounts = new int[gemPrefabs.Length];
		// The round is in progress while the centre holds gems or any type has three or more gems
		// in the ring; counting stops at the first type to reach three.
		bool levelInProgress = false;
		if (centralBucket.Gems.Count > 0)
			levelInProgress = true;
		
		// Find orb counts
		foreach (Bucket b in buckets) {
			foreach (Gem g in b.Gems) {
				orbCounts[g.type]++;
		
				// A type with three gems can still be matched
				if (orbCounts[g.type] >= 3) {
					levelInProgress = true;
					break;
				}
			}
			if (levelInProgress)
				break;
		}

		// Next round once no type has three gems left
		if (!levelInProgress && !timerPaused)
			StartCoroutine (NextLevel ());

		// mojoModeActive is set on ActivateMojoMode's first step, so a full meter starts it once.
		if (mojo >= 1f && !mojoModeActive) {
			mojo = 1f;
			mojoMeter.SetMojoTo (1f);
			if (!timerPaused)
				StartCoroutine (ActivateMojoMode ());
		}

		// In mojo mode a full meter empties over mojoActiveTime seconds (8 seconds means 0.125 per
		// second); otherwise it drains at mojoDecayRate per second.
		if (!timerPaused) {
			if (mojoModeActive)
				mojo -= 1f / mojoActiveTime * Time.deltaTime;
			else
				mojo -= mojoDecayRate * Time.deltaTime;
		}

		// An empty meter ends mojo mode.
		if (mojo <= 0f) {
			mojo = 0f;
			if (mojoModeActive)
				DeactivateMojoMode ();
		}
		
		if (!mojoModeActive)
			mojoMeter.mojo = mojo;
		else
			mojoMeter.SetMojoTo (mojo);

		// Countdown timer

		if (!timerPaused) {
			timeElapsed += Time.deltaTime;
		}
		
		float timeRemaining = timeLimit - timeElapsed;
		// TimeExpired pauses the timer immediately, so expiry triggers once.
		if (timeRemaining <= 0f && !timerPaused) {
			timeRemaining = 0f;
			StartCoroutine (TimeExpired ());
		}

		// The warning effect fires once per round at 20 seconds; NextLevel clears the flag.
		if (!timerPaused && timeRemaining <= 20f && !m_timeWarningGiven)
		{
		  m_timeWarningGiven = true;
		  SpecialFX.TimeWarningEffect();
		}
		
		string oldTimeDisplay = timeDisplay.display;
		timeDisplay.display = Utility.FormatTime (timeRemaining);
		// Sounds play only when the formatted time text changes; timeLowSounds needs four clips,
		// ordered from the 20-second band down to the 5-second band.
		if (!timerPaused && oldTimeDisplay != timeDisplay.display) {
			// Do low-time sounds
			if (timeRemaining <= 5f)
				AudioManager.PlaySFX (timeLowSounds[3]);
			else if (timeRemaining <= 10f)
				AudioManager.PlaySFX (timeLowSounds[2]);
			else if (timeRemaining <= 15f)
				AudioManager.PlaySFX (timeLowSounds[1]);
			else if (timeRemaining <= 20f)
				AudioManager.PlaySFX (timeLowSounds[0]);
		}

	  // Plays one trophy animation for each newly reached level; the array must cover every level
	  // TrophyLevel can return.
	  while (m_currentTrophyLevel < ZemFinale.TrophyLevel(ZemFinale.m_scoreThisRound))
	  {
	    m_trophyAnimations[m_currentTrophyLevel].Play();
	    m_currentTrophyLevel++;
	  }
	}
	
	/// <summary>
	/// Pauses the timer, advances the round, clears the warning, runs the level and time-added
	/// effects in turn, then deals a new board, which unpauses the timer.
	/// </summary>
	private IEnumerator NextLevel ()
	{
		timerPaused = true;
		round++;
	  m_timeWarningGiven = false;
		yield return StartCoroutine (SpecialFX.NextLevelEffect ());

	  yield return StartCoroutine (TimeAddedEffect());

		StartCoroutine (SetupBoard ());
	}

	/// <summary>
	/// The lockout also freezes Update while the effect plays; the finale scene loads afterwards.
	/// </summary>
	private IEnumerator TimeExpired()
	{
		timerPaused = true;
    SkippableLockout.Add();
		GameState = ZemGameState.NoClick;
		yield return StartCoroutine (SpecialFX.TimeLimitReachedEffect ());
    SkippableLockout.Subtract();
    SceneLoader.LoadSceneThroughWhite("CE_ZemFinale");
	}

  /// <summary>
  /// Over the clip's length, timeLimit eases from its old value up by timeGainedPerLevel, while the
  /// timer tint flips between full and half white every 0.4 seconds.
  /// </summary>
  private IEnumerator TimeAddedEffect()
  {
    AudioManager.PlaySFX(timeAddedSound);
    timeAddedAnimation.Play();

    float startTime = Time.time;
    float endTime = startTime + timeAddedAnimation.clip.length;

    float oldTimeLimit = timeLimit;
    float newTimeLimit = timeLimit + timeGainedPerLevel;

    while (Time.time < endTime)
    {
      // InverseLerp clamps, so the limit holds still for the first 0.1 seconds and reaches its new
      // value 0.2 seconds before the clip ends.
      timeLimit = Mathf.Lerp(oldTimeLimit, newTimeLimit, Mathf.InverseLerp(startTime + 0.1f, endTime - 0.2f, Time.time));
      float tintSwitchTime = 0.4f;
      int oddTimeStep = Mathf.FloorToInt((Time.time - startTime) / tintSwitchTime);
      if (oddTimeStep % 2 != 0)
      {
        timeDisplay.tintColor = Color.white;
      }
      else
      {
        timeDisplay.tintColor = Color.white * 0.5f;
      }
      timeDisplay.UpdateColor();

      yield return null;
    }
    // Sets the exact final limit and leaves the tint at half white.
    timeLimit = newTimeLimit;
    timeDisplay.tintColor = Color.white * 0.5f;
    timeDisplay.UpdateColor();

    yield return new WaitForSeconds(0.25f);
  }
	
	/// <summary>
	/// Only acts in SelectBucket state. A single gem moves to the next bucket in the ring. A stack
	/// moves to the centre, and the player then places its gems one by one starting at the
	/// following bucket. Empty buckets and the centre are ignored.
	/// </summary>
	public void SelectBucket (Bucket b)
	{
		if (GameState != ZemGameState.SelectBucket) {
			Debug.LogWarning ("Bucket selected at a bad time");
			return;
		}
		if (b != centralBucket) {
			if (b.Gems.Count == 1) {
				// MOVE SINGLE GEM TO NEXT BUCKET
				b.MoveAllGems (b.nextBucket);
			} else if (b.Gems.Count > 1) {
				// MOVE STACK TO CENTER
				b.MoveAllGems (centralBucket);
				GameState = ZemGameState.SelectGem;
				SetTargetBucket (b.nextBucket);
			}
		}
	}
	
	public void SelectGem (Gem g)
	{
		if (GameState != ZemGameState.SelectGem && GameState != ZemGameState.MojoMode) {
			Debug.LogWarning ("Gem selected at a bad time");
			return;
		}
		
		// A centre gem goes to the target bucket and the target advances around the ring until the
		// centre is empty, which returns play to bucket selection.
		if (GameState == ZemGameState.SelectGem) { // Skip if in mojo mode!
			if (!centralBucket.Gems.Contains(g)) return;
	        PlayRandomGemMoveSound();
			centralBucket.MoveGem (g, targetBucket);
			
			if (centralBucket.Gems.Count > 0) {
				SetTargetBucket (targetBucket.nextBucket);
			} else {
				SetTargetBucket (null);
				GameState = ZemGameState.SelectBucket;
			}
		}
		
		if (GameState == ZemGameState.MojoMode) {
			
			// Picking a different type starts a fresh selection; the null check skips markers
			// already destroyed with their gems.
			if (mojoSelections.Count == 0 || g.type != mojoSelections[0].type) {
				// Switched gem type; reset mojo selection
				mojoSelections.Clear();
				foreach (Transform t in mojoSelectors)
					if (t)
						Destroy(t.gameObject);
				mojoSelectors.Clear();
			}
			
			if (!mojoSelections.Contains (g)) {
				mojoSelections.Add (g);

				Transform mojoTransform = Instantiate(mojoSelectorPrefab, g.transform.position + Vector3.forward * 0.5f,
				                                      Quaternion.identity) as Transform;
				mojoTransform.parent = g.transform;
				mojoSelectors.Add(mojoTransform);
			}
			
			// Three gems of one type make a mojo match: pure, super when the type is
			// Gem.superType, and with no target bucket.
			if (mojoSelections.Count == 3) {
				// Mojo selected, move the gems!
				StartCoroutine (Match (null, mojoSelections[0], mojoSelections[1], mojoSelections[2], true, (mojoSelections[0].type == Gem.superType), true));
				mojoSelections.Clear ();
				
				foreach (Transform t in mojoSelectors)
					Destroy (t.gameObject);
				mojoSelectors.Clear();
			}
			
		}
	}
	
	public void SetTargetBucket (Bucket b)
	{
		targetBucket = b;
		indicator.currentBucket = targetBucket;
	}
	
	/// <summary>
	/// Saves the state, blocks clicks and pauses the timer during the effect, then switches to
	/// MojoMode.
	/// </summary>
	public IEnumerator ActivateMojoMode ()
	{
		if (mojoModeActive) {
			Debug.LogWarning ("Tried to enter mojo mode while already in mojo mode");
			yield break;
		}
		
		mojoModeActive = true;

		oldGameState = GameState;
		GameState = ZemGameState.NoClick;
		timerPaused = true;

		// Play special effect
		yield return StartCoroutine (SpecialFX.MojoModeEffect ());

		GameState = ZemGameState.MojoMode;
		timerPaused = false;
	}
	
	public void DeactivateMojoMode ()
	{
		background.SetMojoMode (false);
		GameState = oldGameState;
		mojoModeActive = false;
		mojoSelections.Clear();
		foreach (Transform t in mojoSelectors)
			Destroy (t.gameObject);
		mojoSelectors.Clear();

		// If the restored state was gem placement but the centre is now empty, play falls back to
		// bucket selection.
		if (GameState == ZemGameState.SelectGem && centralBucket.Gems.Count == 0) {
			SetTargetBucket (null);
			GameState = ZemGameState.SelectBucket;
		}
		
		foreach (Bucket b in buckets)
			b.JuggleGems ();
		centralBucket.JuggleGems ();
	}
	
	/// <summary>
	/// Adds the score, removes the three gems, and unless the match is super adds a super gem to
	/// the given bucket, else a random empty one, else any random bucket. After the finale effects
	/// it plays the match effect, adds mojo only outside mojo mode for non-mojo matches, and shows
	/// the prize.
	/// </summary>
	public IEnumerator Match (Bucket bucket, Gem a, Gem b, Gem c, bool isPureMatch, bool isSuperMatch, bool isMojoMatch)
	{
	    // A super match is scored as non-pure, so it gets the 10x multiplier but not the 2x.
	    int scoreGained = GetScoreForMatch(isPureMatch && !isSuperMatch, isSuperMatch);
        ZemFinale.m_scoreThisRound += scoreGained;
        // The prize spawns at the three gems' centroid, offset 60 units along negative z.
        Vector3 prizeSpawnPosition = (a.transform.position + b.transform.position + c.transform.position)/3f - Vector3.forward * 60f;

		// Remove matching gems
		a.bucket.Gems.Remove (a);
		b.bucket.Gems.Remove (b);
		c.bucket.Gems.Remove (c);
		
		// Add super gem
		if (!isSuperMatch) {
			if (bucket == null) {
				// Find empty buckets
				Bucket[] emptyBuckets = System.Array.FindAll (buckets, delegate(Bucket candidate) { return candidate.Gems.Count == 0; });
				if (emptyBuckets.Length == 0)
					bucket = buckets[Random.Range(0, buckets.Length)];
				else
					bucket = emptyBuckets[Random.Range(0, emptyBuckets.Length)];
			}
			
			Gem g = Instantiate (gemPrefabs[Gem.superType], bucket.GetPositionForGem(bucket.Gems.Count, bucket.Gems.Count+1), Quaternion.identity) as Gem;
			bucket.AddGem (g);
		}
		

		// Play gem finale effects
		StartCoroutine(a.Finale (b, c));
		StartCoroutine(b.Finale (a, c));
		// Waits only on c's finale; a's and b's run alongside it.
		yield return StartCoroutine(c.Finale (a, b));



		
		if (!isMojoMatch)
			a.bucket.JuggleGems ();
			
		if (isSuperMatch) {
			SpecialFX.SuperEffect (b.transform.position);
			if (!isMojoMatch && !mojoModeActive)
				mojo += superMojoBonus;
		} else if (isPureMatch) {
			SpecialFX.PureEffect (b.transform.position);
			if (!isMojoMatch && !mojoModeActive)
				mojo += pureMojoBonus;
		} else {
			SpecialFX.ImpureEffect ();
			if (!isMojoMatch && !mojoModeActive)
				mojo += impureMojoBonus;
		}

	  StartCoroutine(GetComponent<ScoreDisplay>().DisplayPrize(scoreGained, prizeSpawnPosition)); // Display point value
	}

    private void PlayRandomGemMoveSound()
    {
      AudioManager.PlaySFX(moveSounds);
    }

    /// <summary>
    /// 5 points per match base, 2x for pure, 10x for a super match.
    /// </summary> 
    private int GetScoreForMatch(bool isPureMatch, bool isSuperMatch)
    {
      // Example: a pure match in round 3 scores 5*2*1*3 = 30, and a super match in round 2 scores
      // 5*1*10*2 = 100.
      return 5*(isPureMatch ? 2 : 1)*(isSuperMatch ? 10 : 1)*round;
    }
}
