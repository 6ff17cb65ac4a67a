using UnityEngine;
using System.Collections;

/// <summary>
/// Base of the puzzles. A puzzle takes input while it is Active. The active puzzle drives the
/// hint button: it can't be skipped until it has been worked on for m_secondsUntilSkip, then the
/// hint button skips it. It also offers its help message to the help button.
/// </summary>
public class Puzzle : MonoBehaviour, IHintUser, ISkippable
{
	/// <summary>
	/// The puzzle the player is working on, if any.
	/// </summary>
	public static Puzzle m_activePuzzle;
	
	/// <summary>
	/// Seconds of work on the puzzle before it may be skipped.
	/// </summary>
	public float m_secondsUntilSkip = 120.0f;
	
	/// <summary>
	/// State variable set true when the puzzle is completed (may be empty).
	/// </summary>
	public string m_completedStateVar = string.Empty;
	
	/// <summary>
	/// Instructions shown by the help button (may be none).
	/// </summary>
	public PopupMessage m_helpMessage;
	
	protected bool m_active;
	protected float m_timeWorkedOn;
	
	/// <summary>
	/// Whether the puzzle is taking input. An active puzzle is the one hints and help are for.
	/// </summary>
	public bool Active
	{
		get { return m_active; }
		set
		{
			// Setting the same value again returns early and does not re-register.
			if (m_active == value)
			{
				return;
			}
			m_active = value;
			if (m_active)
			{
				Register();
			}
			else
			{
				Deregister();
			}
		}
	}
	
	public bool HelpAvailable
	{
		get { return m_active && m_helpMessage != null; }
	}
	
	public void OnHelpRequest()
	{
		if (HelpAvailable)
		{
			PopupMessageDisplay.ShowMessage(m_helpMessage);
		}
	}
	
	/// <summary>
	/// How far the skip timer has filled, 0..1.
	/// </summary>
	public float GetHintFillFactor()
	{
		// A zero or negative time makes the puzzle skippable at once and avoids dividing by zero.
		if (m_secondsUntilSkip <= 0)
		{
			return 1;
		}
		return Mathf.Clamp01(m_timeWorkedOn / m_secondsUntilSkip);
	}
	
	/// <summary>
	/// Cheat: the puzzle may be skipped now.
	/// </summary>
	public void Cheat()
	{
		// Max keeps time already worked from going down.
		m_timeWorkedOn = Mathf.Max(m_timeWorkedOn, m_secondsUntilSkip);
	}
	
	/// <summary>
	/// Solves the puzzle at once. Puzzles that must show their pieces solved override this.
	/// </summary>
	public virtual void Skip()
	{
		StartCoroutine(OnCompleted());
	}
	
	public HintMode GetHintMode()
	{
		return (GetHintFillFactor() < 1) ? HintMode.CANTSKIP : HintMode.SKIP;
	}
	
	public HintUsageMode OnHintRequest()
	{
		if (m_active && GetHintFillFactor() >= 1)
		{
			Skip();
		}
		// Always FREE, so HintStatus neither empties its meter nor falls through to a map hint.
		return HintUsageMode.FREE;
	}
	
	/// <summary>
	/// Called when the puzzle is solved: stops input, records it and plays the fanfare.
	/// </summary>
	protected virtual IEnumerator OnCompleted()
	{
		Active = false;
		// With no variable named, nothing is recorded or saved.
		if (!string.IsNullOrEmpty(m_completedStateVar))
		{
			StateManager.Set(m_completedStateVar, true);
			if (ProfileManager.CurrentProfile != null)
			{
				ProfileManager.CurrentProfile.Save();
			}
		}
		
		// The lockout pauses the skip timer in Update while the fanfare plays.
		SkippableLockout.Add();
		yield return CompletionFanfare.Go();
		SkippableLockout.Subtract();
	}
	
	protected virtual void Update()
	{
		// the skip timer runs while the player can work on the puzzle
		if (m_active && m_activePuzzle == this && !SkippableLockout.Active())
		{
			m_timeWorkedOn += Time.deltaTime;
		}
	}
	
	protected virtual void OnEnable()
	{
		if (m_active)
		{
			Register();
		}
	}
	
	protected virtual void OnDisable()
	{
		// Deregister clears only the globals still pointing at this puzzle, so disabling another
		// puzzle leaves the active one registered.
		Deregister();
	}
	
	/// <summary>
	/// Leaving the zoomup leaves the puzzle: hints and help go back to the scene.
	/// </summary>
	protected void OnZoomupFinishedClosing()
	{
		Deregister();
	}
	
	protected void OnZoomupFinishedOpening()
	{
		if (m_active)
		{
			Register();
		}
	}
	
	protected void Register()
	{
		// a puzzle in a closed zoomup can't be worked on until it opens
		if (gameObject.layer == Layer.ZoomupClosed || gameObject.layer == Layer.ZoomupClosedIgnore)
		{
			return;
		}
		// The last puzzle to register replaces any earlier one.
		m_activePuzzle = this;
		HintStatus.RegisteredHintUser = this;
		PuzzleHelp.RegisteredPuzzle = this;
	}
	
	protected void Deregister()
	{
		if (m_activePuzzle == this)
		{
			m_activePuzzle = null;
		}
		// Through the interface cast, this is a reference comparison.
		if (HintStatus.RegisteredHintUser == (IHintUser)this)
		{
			HintStatus.RegisteredHintUser = null;
		}
		if (PuzzleHelp.RegisteredPuzzle == this)
		{
			PuzzleHelp.RegisteredPuzzle = null;
		}
	}
}
