/*
 * Runs a shell game in which hand 0 always hides the eye. StartGame reveals the hands and covers
 * the eye with hand 0, then closes the others. SwapSession shuffles the hands' positions while
 * their array indices stay fixed, so a click on index 0 is always the right pick. Each correct
 * pick raises m_level and starts a new session that first shows the eye; reaching level 5
 * completes the puzzle, and a wrong pick runs Failure. The animating coroutines hold
 * SkippableLockout and release it when they finish.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Behaviour for the Monte Master puzzle. 
/// </summary>
public class MonteMaster : Puzzle
{
    public MonteHand[] m_hands;
	
    public Sprite m_throneEye;
    public Sprite m_background;
    public SpriteUV m_noHandsBackground;

    public AudioClip m_openSound;
    public AudioClip m_swapSound;

    public ActionQueue m_failureActionQueue;
	
	// State about the current game.
	private int m_level;
	
	/// <summary>
	/// Links each hand back to this puzzle so that its clicks reach Clicked.
	/// </summary>
	private void Start()
	{
		// Set this component on all of the hands to avoid 
		// additional configuration in the scene.
		for(int i = 0; i < m_hands.Length; i++)
		{
			m_hands[i].Owner = this;
		}
	}
	
	public void OnMetaStateChange()
	{
		if (GetComponent<MetaState>().State == MetaStateIndex.Start)
		{
			StartCoroutine(StartGame());
		}
	}
	
	public IEnumerator StartGame()
	{
        Active = true;
		
		float duration = 1f;
		
        SkippableLockout.Add();
        for (int i = 0; i < m_hands.Length; i++)
        {
            m_hands[i].m_sprite.FadeToSpriteUV(m_hands[i].m_spriteUV, duration);
        }
		m_background.FadeToSpriteUV(m_noHandsBackground, duration);
		
		yield return new WaitForSeconds(duration);
		
		float moveDuration = .5f;
		
		Vector3 start = m_throneEye.transform.position;
        Vector3 end = m_hands[0].m_eye.transform.position;
		
		// The throne eye glides to hand 0's eye over half a second while crossfading into that
		// eye's sprite.
		m_throneEye.FadeToSpriteUV(m_hands[0].m_eyeUV, moveDuration);
		float t = 0f;
		while (t < moveDuration)
		{
			m_throneEye.transform.position = Vector3.Lerp(start, end, t / moveDuration);
			yield return 1;
			t += Time.deltaTime;
		}
		
		// Hides the throne eye, snaps it back and shows hand 0's own eye, which hands the visible
		// eye over to hand 0.
		m_throneEye.SetSpriteUV(null);
		m_throneEye.transform.position = start;
		m_hands[0].m_eye.SetSpriteUV(m_hands[0].m_eyeUV);
		
		// Open the first hand now.
		m_hands[0].m_anim.Play();
		m_hands[0].m_eye.FadeToSpriteUV(null, m_hands[0].m_anim.Duration);
		yield return new WaitForSeconds(m_hands[0].m_anim.Duration);
		
		// The remaining hands close one after another, each waiting hand 0's animation length.
		for (int i = 1; i < m_hands.Length; i++)
		{
			m_hands[i].m_anim.Play();
			yield return new WaitForSeconds(m_hands[0].m_anim.Duration);
		}
        SkippableLockout.Subtract();

        m_level = 1;
        StartCoroutine(SwapSession(false));
	}
	
	public IEnumerator SwapSession(bool showFirst)
	{
        SkippableLockout.Add();

		if (showFirst)
		{
			yield return StartCoroutine(ShowCorrect());
		}
		
		// Swaps get faster and more numerous with each level: level 1 gives 0.8 s and 6 swaps, and
		// level 4 gives 0.2 s and 12 swaps.
		float swapDuration = 1f - 0.2f * m_level;
        for (int i = 0; i < (m_level + 2) * 2; i++)
        {
			// Draws two distinct indices, so at least two hands are needed.
			int swap1Index = Random.Range(0, m_hands.Length);
			int swap2Index = swap1Index;
			while (swap2Index == swap1Index)
			{
				swap2Index = Random.Range(0, m_hands.Length);
			}
			
			Vector3 swap1Start = m_hands[swap1Index].transform.position;
			Vector3 swap2Start = m_hands[swap2Index].transform.position;
			
			AudioManager.PlaySFX(m_swapSound);
					
			float t = 0f;
			while (t < swapDuration)
			{
				m_hands[swap1Index].transform.position = Vector3.Lerp(swap1Start, swap2Start, Mathf.SmoothStep(0f, 1f, t / swapDuration));
				m_hands[swap2Index].transform.position = Vector3.Lerp(swap2Start, swap1Start, Mathf.SmoothStep(0f, 1f, t / swapDuration));
				yield return 1;
				t += Time.deltaTime;
			}
			
			// Places both hands exactly on each other's start, because the last frame's t can stop
			// short of swapDuration.
			m_hands[swap1Index].transform.position = swap2Start;
			m_hands[swap2Index].transform.position = swap1Start;
		}

        SkippableLockout.Subtract();
	}
	
	public IEnumerator ShowCorrect()
	{
		AudioManager.PlaySFX(m_openSound);
		// PlayBackwards lifts hand 0 while its eye fades in, and after a half-second pause Play
		// covers it again.
		m_hands[0].m_anim.PlayBackwards();
		m_hands[0].m_eye.FadeToSpriteUV(m_hands[0].m_eyeUV, m_hands[0].m_anim.Duration);
		
		yield return new WaitForSeconds(m_hands[0].m_anim.Duration);
		
		yield return new WaitForSeconds(0.5f);
		
		m_hands[0].m_anim.Play();
		m_hands[0].m_eye.FadeToSpriteUV(null, m_hands[0].m_anim.Duration);
		
		yield return new WaitForSeconds(m_hands[0].m_anim.Duration);
	}
	
	public void Clicked(int i)
	{
		// Clicks are ignored once the orb is revealed or before the eye has been placed.
		if (StateManager.GetBool("Castle_Throne_OrbRevealed") || !StateManager.GetBool("Castle_Throne_PlacedEye"))
		{
			return;
		}
		
		if (i == 0)
		{
			m_level++;
			
			// The level starts at 1, so four correct picks end the game, and ShowCorrect and
			// OnCompleted then run side by side.
			if (m_level == 5)
			{
				StartCoroutine(ShowCorrect());
				StartCoroutine(OnCompleted());
			}
			else
			{
				StartCoroutine(SwapSession(true));
			}
		}
		else
		{
			StartCoroutine(Failure());
		}
	}
	
	public IEnumerator Failure()
	{
        // Lifts the empty hands first, then lifts hand 0 to show the eye, and only then runs the
        // failure queue if one is set.
        for (int i = 1; i < m_hands.Length; i++)
        {
			m_hands[i].m_anim.PlayBackwards();
		}
		
		yield return new WaitForSeconds(m_hands[0].m_anim.Duration);

		m_hands[0].m_anim.PlayBackwards();
		m_hands[0].m_eye.FadeToSpriteUV(m_hands[0].m_eyeUV, m_hands[0].m_anim.Duration);
		
		yield return new WaitForSeconds(m_hands[0].m_anim.Duration);
		
		if (m_failureActionQueue != null)
		{
			m_failureActionQueue.MakeCritical();
			m_failureActionQueue.StartActionQueue();
		}
	}
}
