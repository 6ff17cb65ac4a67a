/*
 * Runs a fixed sequence of laser-grid levels as one puzzle and saves progress in
 * "Rock_DoorLock_CurrentLevel". While this is the active puzzle, Update starts LevelTransition
 * whenever no level is loaded or the loaded one reports Completed. The transition sucks the old
 * level into its greenman's mouth, raises the saved level, and then blows the next level's pieces
 * out of the next greenman's mouth before firing its laser. After the last level it runs
 * OnCompleted, which sets the completion flag and plays the fanfare before starting the completion
 * action queue.
 */
using UnityEngine;
using System.Collections;

public class LaserGrid : Puzzle
{
	/// <summary>
	/// Set in OnEnable and cleared in OnDisable, so PlayRotateSound works only while a grid is
	/// enabled.
	/// </summary>
	protected static LaserGrid m_instance;

	public LaserGridLevel[] m_levels;

	/// <summary>
	/// Indexed by level index, so it needs at least as many entries as m_levels.
	/// </summary>
	public Greenman[] m_greenmen;

	public ActionQueue m_completionActionQueue;

	public AudioClip m_rotateSound;

	public AudioClip m_suckInSound;

	public AudioClip m_blowOutSound;

	public AudioClip m_levelCompleteSound;

	protected LaserGridLevel m_currentLevelComponent;

	protected int m_currentLevelIndex;

	/// <summary>
	/// Guards against Update starting a second transition while one is still yielding.
	/// </summary>
	protected bool m_changingLevel;

	public static void PlayRotateSound()
	{
		AudioManager.PlaySFX(m_instance.m_rotateSound);
	}

	protected void OnMetaStateChange(MetaState meta)
	{
		if (meta.States[meta.State].name == "On")
		{
			base.Active = true;
			// Resumes at the saved level. Because m_currentLevelComponent is still null, the next
			// transition skips the cleanup step and spawns m_levels at that index.
			m_currentLevelIndex = StateManager.GetInt("Rock_DoorLock_CurrentLevel");
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		m_instance = this;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		m_instance = null;
	}

	protected override void Update()
	{
		base.Update();
		if (this == m_activePuzzle)
		{
			if (m_currentLevelComponent == null || m_currentLevelComponent.Completed)
			{
				// The completion flag stops the puzzle from restarting transitions after it has
				// finished.
				if (!m_changingLevel && !StateManager.GetBool("Rock_DoorLock_Completed"))
				{
					StartCoroutine(LevelTransition());
				}
			}
		}
	}

	protected override IEnumerator OnCompleted()
	{
		Active = false;
		SkippableLockout.Add();
		StateManager.Set("Rock_DoorLock_Completed", true);
		yield return CompletionFanfare.Go();
		SkippableLockout.Subtract();
		if (m_completionActionQueue != null)
		{
			m_completionActionQueue.MakeCritical();
			m_completionActionQueue.StartActionQueue();
		}
	}

	/// <summary>
	/// Both branches end by clearing m_changingLevel and releasing the lockout, so Update can react
	/// to the next completed level.
	/// </summary>
	protected IEnumerator LevelTransition()
	{
		SkippableLockout.Add();
		m_changingLevel = true;
		if (m_currentLevelComponent != null)
		{
			AudioManager.PlaySFX(m_levelCompleteSound);
			yield return new WaitForSeconds(Mathf.Max(m_levelCompleteSound.length, 0.6f));
			m_currentLevelComponent.ClearLaser();
			yield return m_greenmen[m_currentLevelIndex].OpenMouth();
			AudioManager.PlaySFX(m_suckInSound);
			yield return m_currentLevelComponent.AnimatedCleanup(m_greenmen[m_currentLevelIndex].MouthPosition());
			UnityEngine.Object.Destroy(m_currentLevelComponent.gameObject);
			// The saved level is raised before CloseMouth, so this greenman's IsHappy check sees
			// it as passed and fades to the happy mouth.
			StateManager.Set("Rock_DoorLock_CurrentLevel", StateManager.GetInt("Rock_DoorLock_CurrentLevel") + 1);
			yield return m_greenmen[m_currentLevelIndex].CloseMouth();
			m_currentLevelIndex++;
		}
		if (m_currentLevelIndex < m_levels.Length)
		{
			yield return m_greenmen[m_currentLevelIndex].OpenMouth();
			// Clones the level asset at its own placement. The clone's pieces start at their final
			// positions, and AnimatedSetup then flies them there from the mouth.
			m_currentLevelComponent = UnityEngine.Object.Instantiate(m_levels[m_currentLevelIndex], m_levels[m_currentLevelIndex].transform.position, m_levels[m_currentLevelIndex].transform.rotation) as LaserGridLevel;
			AudioManager.PlaySFX(m_blowOutSound);
			yield return m_currentLevelComponent.AnimatedSetup(m_greenmen[m_currentLevelIndex].MouthPosition());
			yield return new WaitForSeconds(0.2f);
			yield return m_greenmen[m_currentLevelIndex].CloseMouth();
			// The laser is fired only after the setup animation finishes, so a level whose targets
			// are already lit completes on this call.
			m_currentLevelComponent.FireLaser();
		}
		else
		{
			StartCoroutine(OnCompleted());
		}
		m_changingLevel = false;
		SkippableLockout.Subtract();
	}
}
