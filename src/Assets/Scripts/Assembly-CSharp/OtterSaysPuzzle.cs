using System.Collections;
using UnityEngine;

/// <summary>
/// A puzzle in the form of a memory sequence game.
/// </summary>
public class OtterSaysPuzzle : Puzzle
{
    public ActionQueue m_completionAction;

    /// <summary>
    /// Otters that will swim out from the rock on a correct hit.
    /// </summary>
    public Sprite[] m_otters;

    /// <summary>
    /// Animated water splash sprites to obscure the otters.
    /// </summary>
    public Sprite[] m_splashes;

    /// <summary>
    /// The buttons which deliver input to the game.
    /// </summary>
    public OtterSaysButton[] m_buttons;

    public AudioClip m_otterDing;
    public AudioClip m_playerDing;

    public ActionQueue m_levelUpAction;
    public ActionQueue m_failureAction;

    // UVs for the otter and splash sprites.
    [HideInInspector]
    public SpriteUV[] m_otterUVs;
    [HideInInspector]
    public SpriteUV[] m_splashUVs;

    /// <summary>
    /// Index of the last sequence step shown at this level. Level 0 shows one step.
    /// </summary>
    private int m_level;
    /// <summary>
    /// Index of the next step the player must hit.
    /// </summary>
    private int m_progress;
    /// <summary>
    /// Values are 1-based button numbers, so a value n needs m_buttons, m_otters and m_splashes
    /// entries at n - 1. The sequence length sets the number of levels.
    /// </summary>
    private int[] m_sequence = { 3, 1, 4, 1, 5, 9 };

    protected void OnMetaStateChange(MetaState meta)
    {
        CheckActivation(meta);
    }

    /// <summary>
    /// Check to see if the puzzle pieces have slid into place and
    /// turn on the puzzle if so.
    /// </summary>
    protected void CheckActivation(MetaState meta)
    {
        if (meta.State == MetaStateIndex.Start)
        {
            Active = true;
            for (int i = 0; i < m_buttons.Length; i++)
            {
                m_buttons[i].TurnOn();
            }
            StartCoroutine(ShowSequence(m_level));
        }
    }

    /// <summary>
    /// m_otters and m_splashes must be at least as long as m_buttons, since the loop indexes all
    /// three by button.
    /// </summary>
    private void Start()
    {
        m_otterUVs = new SpriteUV[m_otters.Length];
        m_splashUVs = new SpriteUV[m_splashes.Length];
        
        // Configure the buttons.
        for (int i = 0; i < m_buttons.Length; i++)
        {
            m_buttons[i].Owner = this;

            // Hide the sprites at first.
            m_otterUVs[i] = m_otters[i].GetSpriteUV();
            m_splashUVs[i] = m_splashes[i].GetSpriteUV();
            
            m_otters[i].SetSpriteUV(null);
            m_splashes[i].SetSpriteUV(null);
        }
    }

    public void ButtonHit(int index)
    {
        StartCoroutine(_ButtonHit (index));
    }

    protected IEnumerator _ButtonHit(int index)
    {
        if (index == m_sequence[m_progress])
        {
            // Sequence values are 1-based, so the array index is one less.
            CorrectEffect(index - 1);

            // Level n needs n + 1 correct hits, at indices 0 to n.
            if (m_progress == m_level)
            {
                // At this point we've matched the entire sequence, and 
                // should be playing the "congratulations" sequence
                // and the next level.
                m_progress = 0;
                m_level++;

                // With six entries, clearing level 5 makes m_level 6 and ends the puzzle.
                if (m_level == m_sequence.Length)
                {
                    Debug.Log("all done");
                    StartCoroutine(OnCompleted());
                }
                else
                {
                    // Waits for the level-up effect before replaying the longer sequence.
                    yield return StartCoroutine(LevelUpEffect());
                    StartCoroutine(ShowSequence(m_level));
                }
            }
            else
            {
                m_progress++;
            }
        }
        else
        {
            // Any miss restarts from a single step.
            m_level = 0;
            m_progress = 0;
            
            yield return StartCoroutine(FailureEffect ());
            StartCoroutine (ShowSequence (0));
        }
    }

    /// <summary>
    /// Event sequence indicating a correct move had been made.
    /// </summary>
    protected IEnumerator LevelUpEffect()
    {
        yield return m_levelUpAction.StartActionQueue();
    }

    protected IEnumerator FailureEffect()
    {
        yield return m_failureAction.StartActionQueue();
    }

    protected override IEnumerator OnCompleted()
    {
        Active = false;
        m_completionAction.MakeCritical();
        m_completionAction.StartActionQueue();
        yield break;
    }

    /// <summary>
    /// Displays the sequence up to the current level to the player.
    /// </summary>
    public IEnumerator ShowSequence(int seq)
    {
        // Input stays locked while the sequence plays.
        SkippableLockout.Add();
        yield return new WaitForSeconds(1f);

        // Shows steps 0 through m_level inclusive, so level 2 gives three flashes.
        for (int i = 0; i <= m_level; i++)
        {
            yield return StartCoroutine(ButtonEffect(m_sequence[i]));
        }

        SkippableLockout.Subtract();
    }

    public void CorrectEffect(int index)
    {
        AudioManager.PlaySFX(m_playerDing, true);
        m_buttons[index].Pop();
    }

    /// <summary>
    /// Effects performed when a button is pressed.
    /// </summary>
    public IEnumerator ButtonEffect(int i)
    {
        // Buttons are numbered 1 to 9 in-effect.
        i -= 1;

        AudioManager.PlaySFX(m_otterDing, true);
        m_splashes[i].FadeToSpriteUV(m_splashUVs[i], 0.2f);
        yield return new WaitForSeconds(0.2f);

        m_splashes[i].FadeToSpriteUV(null, 0.2f);
        m_otters[i].FadeToSpriteUV(m_otterUVs[i], 0.2f);
        m_buttons[i].Pop();

        yield return new WaitForSeconds(1f);
        m_otters[i].FadeToSpriteUV(null, 0.2f);

        m_splashes[i].FadeToSpriteUV(m_splashUVs[i], 0.2f);
        yield return new WaitForSeconds(0.2f);

        m_splashes[i].FadeToSpriteUV(null, 0.2f);
    }
}
