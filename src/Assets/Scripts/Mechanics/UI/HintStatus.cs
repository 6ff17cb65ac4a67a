/*
 * Keeps a global hint meter that fills over m_secondsToFill seconds, and decides what a press of
 * the hint button does. A registered IHintUser that is a live MonoBehaviour supplies the mode and
 * may consume the hint. Otherwise a press falls through to a challenge-graph hint, which opens the
 * book map at the current location's challenge. Using a hint drains the meter at thirty times the
 * fill rate until it reaches zero, and then it fills again.
 */
using UnityEngine;

public class HintStatus : MonoBehaviour, IProfileDependent
{
    private static HintStatus s_instance;
    
    public float m_secondsToFill = 30;
    
    public static IHintUser RegisteredHintUser
    {
        get;
        set;
    }
    
    private static ChallengeNode s_lastChallengeNode;
    
    private static float s_fillAmount;
    
    private static bool s_emptying;
    
    public static float Fullness
    {
        get { return s_fillAmount; }
        set
        {
            // Setting Fullness clamps to 0..1 and cancels any drain in progress.
            s_fillAmount = Mathf.Clamp01(value);
            s_emptying = false;
        }
    }
    
    private void Awake()
    {
        if (s_instance != null)
        {
            Debug.LogWarning("Multiple instances of HintStatus");
        }
        else
        {
            s_instance = this;
        }
        
        // Every instance registers with ProfileManager, including a duplicate that did not become
        // s_instance.
        ProfileManager.RegisterDependent(this);
    }
    
    public void ProfileReset()
    {
        ResetStatus();
    }
    
    private void Update()
    {
        if (!s_emptying)
        {
            // With the default 30 seconds, each second adds 1/30, so empty to full takes 30
            // seconds, while the drain below removes 1 per second.
            s_fillAmount += Time.deltaTime / m_secondsToFill;
        }
        else
        {
            s_fillAmount -= Time.deltaTime * 30 / m_secondsToFill;
        }

        // Checked before the clamp, so an overshoot below zero ends the drain.
        if (s_fillAmount <= 0)
        {
            s_emptying = false;
        }

        s_fillAmount = Mathf.Clamp01(s_fillAmount);
    }
    
    public static HintMode DetectCurrentMode()
    {
        // The cast combined with Unity's object truth test treats a destroyed user, or a user that
        // is not a MonoBehaviour, as absent.
        if (RegisteredHintUser as MonoBehaviour)
        {
            return RegisteredHintUser.GetHintMode();
        }
        else
        {
            return HintMode.HINT;
        }
    }
    
    public static void ResetStatus()
    {
        // Clearing the last node makes the next challenge-graph hint count as fresh.
        s_lastChallengeNode = null;
    }
    
    public static void PressedHintButton()
    {
        // A press does something only when the meter is full or the active puzzle's own hint fill
        // factor is exactly 1.
        bool puzzleHintReady = (Puzzle.m_activePuzzle && Puzzle.m_activePuzzle.GetHintFillFactor() == 1);
        
        if (Fullness == 1 || puzzleHintReady)
        {
            if (RegisteredHintUser as MonoBehaviour)
            {
                switch (RegisteredHintUser.OnHintRequest())
                {
                // Consuming closes the book and drains the meter. Results other than CONSUME and
                // FALLTHROUGH do nothing.
                case HintUsageMode.CONSUME:
                    Book.Open = false;
                    Empty();
                    break;
                    
                case HintUsageMode.FALLTHROUGH:
                    GiveChallengeGraphHint();
                    break;
                }
            }
            else
            {
                GiveChallengeGraphHint();
            }
        }
    }
    
    public static void GiveChallengeGraphHint()
    {
        Debug.Log("Issuing DAG hint");

        ChallengeNode cn = ChallengeGraph.GetChallenge(StateManager.GetString("profile_currentLocation"));

        if (cn == null)
        {
            Debug.LogError("Asked for challenge node but got null.");
            return;
        }

        // Only a challenge different from the last one drains the meter. Repeating the same hint
        // reopens the map at no cost.
        if (cn != s_lastChallengeNode)
        {
            Debug.Log("Received fresh DAG hint: " + cn.Name);

            s_lastChallengeNode = cn;

            Book.CurrentChallenge = cn;

            Empty();
        }
        else
        {
            Debug.Log("DAG hint was the same as the last one you got: " + s_lastChallengeNode.Name);
        }

        Book.Open = true;
        Book.CurrentTab = BookTab.MAP;
    }
    
    private static void Empty()
    {
        s_emptying = true;
    }
}
