/*
 * Drives an immediate-mode menu system on a single MonoBehaviour instance that other code reaches
 * through static members. The menus cover the title menu, profile selection, creation and
 * deletion, settings, exit confirmation, the in-game pause menu, bonus text and notices for bad
 * resolution, demo limits and corrupted profiles. Each dialog is a mode. Setting CurrentMode
 * records the requested mode at once and starts a fade coroutine, which swaps the displayed mode
 * halfway through. OnGUI draws whichever mode is displayed. Screen size is rechecked every two
 * seconds and on every GUI pass, and a failing size forces the bad-resolution notice until it is
 * corrected.
 */
using System.IO;
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

/// <summary>
/// Singleton class controlling the overall behaviour of a GUI system.
/// </summary>
public class SystemGUI : MonoBehaviour
{
    /// <summary>
    /// Each key is passed to LocalText.Get before display, except in the resolution, demo and
    /// corrupt-profile notices, which show the constant text directly.
    /// </summary>
    public const string m_welcomeKey = "Welcome,";
    public const string m_changeProfileKey = "Not you?";
    public const string m_playButtonKey = "Play";
    public const string m_bonusContentButtonKey = "Special Content";
    public const string m_optionsKey = "Options";
    public const string m_creditsKey = "Credits";
    public const string m_fullVersionKey = "Full Version";
    public const string m_sendFeedbackKey = "Send Feedback";
    public const string m_exitKey = "Quit";
    public const string m_exitConfirmKey = "Are you sure you want to quit?";
    public const string m_exitConfirmYesKey = "Yes, Quit";
    public const string m_exitConfirmNoKey = "No, Don't Quit";
    public const string m_zemTopScoresKey = "Top Scores";
    public const string m_playZemKey = "Play ZEM";

    public const string m_chooseProfileInstructionsKey = "Choose a Profile";
    public const string m_newProfileKey = "New Profile";
    public const string m_cancelKey = "Cancel";
    public const string m_deleteQueryKey = "Are you sure you want to delete this profile?";
    public const string m_deleteConfirmKey = "Yes, delete";
    public const string m_deleteCancelKey = "No, don't delete";
    public const string m_enterNameKey = "What is your Name?";
    public const string m_nameFailedKey = "Please choose a different name.";
    public const string m_okKey = "Ok";

    public const string m_musicVolumeKey = "Music Volume";
    public const string m_voiceVolumeKey = "Voice Volume";
    public const string m_effectsVolumeKey = "Effects Volume";
    public const string m_fullscreenKey = "Fullscreen";
    public const string m_badResolutionKey = "Your computer's current resolution is too low to play this game.";
    public const string m_badResolutionFixKey = "Go to Full Screen";

    public const string m_resumeKey = "Resume Game";
    public const string m_exitToTitleKey = "Exit to Title";

    public const string m_passedDemoMessageKey = "The current profile has progressed beyond the content available in this demo. The full version of the game must be used to continue with this profile.";

    public const string m_corruptProfileKey = "One or more profiles are corrupted. The corrupted profiles have been lost.";

    public GUISkin m_guiSkin;
    /// <summary>
    /// When false, the trophy row, the bonus button and the whole ZEM scoreboard panel are left out
    /// of the main menu.
    /// </summary>
    public bool m_collectorsEdition = true;

    /// <summary>
    /// Caps both how many profiles are listed and whether the New Profile button appears.
    /// </summary>
    public int m_maxProfiles = 5;

    /// <summary>
    /// Typed profile names are cut to this many characters on every GUI pass.
    /// </summary>
    public int m_maxCharLength = 18;

    public bool m_isDemo;

    /// <summary>
    /// The first entry is drawn as the bonus header and the rest as paragraphs, each looked up
    /// through LocalText.Get.
    /// </summary>
    public static string[] m_bonusStrings = { "Empress 2 Collector's Edition Exclusive Content",
                                       "-Search for Pandora's hidden diary cartridges, and reveal the dark secrets of her past!",
                                       "-Find royal treasures in exclusive hidden object scenes!",
                                       "-Unlock ZEM, an exciting gem-matching game, and win trophies for top scores!",
                                       "-Complete, illustrated in-game strategy guide!" };

    // contributes to where the main menu appears
    public Rect m_mainMenuRect;
    public Rect m_welcomeRect;
    public Rect m_zemRect;

    public Texture2D m_zemTitle;

    public string m_welcomeWindowStyle = "box";

    // widths to use for all the other UI features.
    public float m_profilesWidth;
    public float m_newProfileWidth;
    public float m_settingWidth;
    public float m_inGameWidth;
    public float m_bonusWidth;
    public float m_mainMenuButtonWidth = 300;

    // duration of each half (fade out, fade in) of a GUI transition
    public float guiTransitionDuration;

    public string m_startScene = "Ascent_NewGame";

    public string m_titleSceneName;

    public Collider inputBlocker;

    /// <summary>
    /// Name of a StateManager bool; in demo builds a true value stops play and shows the
    /// passed-demo notice.
    /// </summary>
    public string m_passedDemoTelltaleBool = "Rock_AnimalSequence_GotJewel";

    public string m_bonusHeaderStyle;
    public string m_bonusParagraphStyle;

    public Texture2D[] m_zemTrophyIcons;
    public Texture2D[] m_zemTrophySlots;

    public AudioClip[] m_volumeFeedbackSFX;
    public AudioClip[] m_volumeFeedbackVoice;

    /// <summary>
    /// Set by the first Awake only; static helpers use it for the skin, the name length limit and
    /// starting transition coroutines.
    /// </summary>
    static SystemGUI s_instance;
    /// <summary>
    /// Requested mode, changed immediately by CurrentMode; the input blocker and
    /// ShouldShowVersionInfo follow this one.
    /// </summary>
    static SystemGUIMode s_currentMode_l = SystemGUIMode.OFF;
    /// <summary>
    /// Displayed mode, switched midway through a transition; IsOpen and the OnGUI dispatch follow
    /// this one.
    /// </summary>
    static SystemGUIMode s_currentMode_a = SystemGUIMode.OFF;

    /// <summary>
    /// Mode saved on entering BADRESOLUTION so it can be restored once the screen is fixed, which
    /// may be OFF if the check fired mid-game.
    /// </summary>
    SystemGUIMode m_correctedResolutionReturn;

    // where to go when the user is finished fiddling with settings
    static SystemGUIMode s_settingsReturnsTo = SystemGUIMode.MAIN;
    static string s_typedName = string.Empty;
    /// <summary>
    /// True only while the first ever profile has just been made; hides Cancel so there is no
    /// profile list to fall back to.
    /// </summary>
    static bool s_justCreatedFirstProfile = false;
    static bool s_invalidNotification = false;
    /// <summary>
    /// Blocks a second creation while the make-new dialog is still fading out, since the Enter key
    /// path is not stopped by GUI.enabled.
    /// </summary>
    static bool s_disallowProfileCreation = false;

    static UserProfile s_profileToDelete;

    static bool s_guiTransitioning;
    static float s_guiFadeParam;

    static UserProfile s_profileToLoad;

    protected static bool m_waitingForNewsletter = false;

    ScoreboardEntry[] m_zemScores;
    int m_profileHighScore;

    /// <summary>
    /// Static so DirtyZemCache can force the main menu to reread high scores.
    /// </summary>
    static bool s_zemCached = false;
    bool m_checkedResolution = false;
    bool m_resolutionAvailable;

    bool m_playingTestSFX = false;

    /// <summary>
    /// You can delegate the starting of a scene based on whether the GUI is open or not.
    /// </summary>
    public static bool IsOpen
    {
        get { return (s_currentMode_a != SystemGUIMode.OFF); }
    }

    /// <summary>
    /// First scene is always the title. Use this to bring up the GUI. It will also intelligently
    /// handle the case where there are no profiles at all.
    /// </summary>
    public static void StartMainMenu()
    {
        s_settingsReturnsTo = SystemGUIMode.MAIN;
        Credits.OverrideReturnToScene = string.Empty;

        // With no profiles yet the player is sent straight to naming one instead of the main menu.
        if (ProfileManager.Profiles.Length == 0)
        {
            OpenMakeNewDialog();
        }
        else
        {
            CurrentMode = SystemGUIMode.MAIN;
        }
    }

    /// <summary>
    /// In-game, you should begin by calling this method.
    /// </summary>
    public static void StartInGameMenu()
    {
        s_settingsReturnsTo = SystemGUIMode.INGAME;
        CurrentMode = SystemGUIMode.INGAME;
    }

    /// <summary>
    /// Gets and sets the profile to be loaded.
    /// </summary>
    public static UserProfile ProfileToLoad
    {
        get
        {
            return s_profileToLoad;
        }
        set
        {
            // Clearing the cache makes the main menu recompute the high score for the newly chosen
            // profile.
            s_profileToLoad = value; s_zemCached = false;
            if (value != null)
            {
                // Every non-null assignment records the profile name in last.txt under the
                // profiles folder.
                System.IO.File.WriteAllText(ProfileManager.ProfilesPath + "last.txt", value.Name);
            }
        }
    }

    public static void DirtyZemCache()
    {
        s_zemCached = false;
    }

    public static bool NotifyProfilesCorrupted { get; set; }
    
    public static bool ShouldShowVersionInfo
    {
        get
        {
            return CurrentMode == SystemGUIMode.SETTINGS;
        }
    }
 
    static SystemGUIMode CurrentMode 
    { 
        get { return s_currentMode_l; }
        // Reassigning the current mode is ignored, so repeated per-frame requests do not restart
        // the fade.
        set 
        {
            if (value != s_currentMode_l)
            {
                s_currentMode_l = value;
                TransitionTo(value);
            }
        }
    }

    static void TransitionTo(SystemGUIMode newMode)
    {
        // Without a live instance there is no coroutine host, so the displayed mode switches with
        // no fade.
        if (s_instance != null) s_instance.StartCoroutine(s_instance.TransitionToCoroutine(newMode));
        else s_currentMode_a = newMode;
    }

    static bool Validate(string s)
    {
        // Rejects empty and whitespace-only names; "  " fails while "Al" passes.
        return !(System.Text.RegularExpressions.Regex.IsMatch(s, "^\\s*$")); // not all whitespace
    }

    static string LiveSanitize(string s)
    {
        // Truncates to m_maxCharLength, e.g. a 20-character entry keeps its first 18 with the
        // default limit.
        s = s.Substring(0, Mathf.Min(s.Length, s_instance.m_maxCharLength));
        // A lone space is dropped so a name cannot begin with a typed space; spaces after other
        // characters stay.
        if (s == " ") s = string.Empty;
        return s;
    }

    static void OpenMakeNewDialog()
    {
        s_disallowProfileCreation = false;
        s_invalidNotification = false;
        CurrentMode = SystemGUIMode.MAKENEW;
    }

    static Rect CenteredRectFromSize(Vector2 size)
    {
        // For a 400 by 768 size on a 1024 by 768 screen this gives x 312, y 0.
        return new Rect((Screen.width - size.x) / 2.0f, (Screen.height - size.y) / 2.0f, size.x, size.y);
    }

    static void StartFlexibleCenteredBox(float width)
    {
        // The area spans the full screen height and the flexible spaces on either side centre the
        // box vertically; EndFlexibleCenteredBox must close all three groups.
        GUILayout.BeginArea(CenteredRectFromSize(new Vector2(width, Screen.height)));
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical(s_instance.m_guiSkin.box);
    }

    static void EndFlexibleCenteredBox()
    {
        GUILayout.EndVertical();
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();
    }

    void NotifyInvalid()
    {
        Debug.Log("SystemGUI.NotifyInvalid()");
        s_invalidNotification = true;
    }

    /// <summary>
    /// Runs for two halves of guiTransitionDuration each, fading from 1 to 0, swapping the
    /// displayed mode, then fading from 0 to 1.
    /// </summary>
    IEnumerator TransitionToCoroutine(SystemGUIMode newMode)
    {
        s_guiTransitioning = true;
 
        // hide current dialog
        for (float i = 0; i < guiTransitionDuration; i += Time.deltaTime)
        {
            s_guiFadeParam = Mathf.Lerp(1, 0, i/guiTransitionDuration);
            yield return 1;
        }

        s_currentMode_a = newMode;

        // show new dialog
        for (float i = 0; i < guiTransitionDuration; i += Time.deltaTime)
        {
            s_guiFadeParam = Mathf.Lerp(0, 1, i/guiTransitionDuration);
            yield return 1;
        }

        // The loops stop short of the end value, so the fade is pinned to fully visible here.
        s_guiFadeParam = 1;

        s_guiTransitioning = false;
    }

    Color GetGUIColour()
    {
        // Doubling the fade keeps the dialog at full alpha for the first half of each fade; a fade
        // of 0.25 gives alpha 0.5.
        if (s_guiTransitioning) return new Color(1.0f, 1.0f, 1.0f, s_guiFadeParam * 2.0f);
        else return Color.white;
    }

    IEnumerator PeriodicallyCheckResolution()
    {
        while (true)
        {
            PerformResolutionCheck();
            
            // Runs for the object's lifetime, so the bad-resolution notice can appear even while
            // the menu is closed.
            yield return new WaitForSeconds(2);
        }
    }

    void PerformResolutionCheck()
    {
        // Passes only at exactly 1024 by 768, and when windowed also needs a desktop strictly
        // larger in both dimensions; a 1024 by 768 window on a 1280 by 1024 desktop passes, on a
        // 1024 by 768 desktop it fails.
        if (ResolutionOK(Screen.width, Screen.height) && (Screen.fullScreen || SufficientScreenSpaceForWindow()))
        {
            if (CurrentMode == SystemGUIMode.BADRESOLUTION)
            {
                Debug.Log("Corrected bad screen dimensions.");
                CurrentMode = m_correctedResolutionReturn;
            }
        }
        else
        {
            if (CurrentMode != SystemGUIMode.BADRESOLUTION)
            {
                Debug.Log("Detected bad screen dimensions: " + Screen.width + " by " + Screen.height);

                // Saved only on the first failing check, since later checks see BADRESOLUTION
                // already set and leave it alone.
                m_correctedResolutionReturn = CurrentMode;

                CurrentMode = SystemGUIMode.BADRESOLUTION;
            }
        }
    }

    // Unity LifeCycle
    // ---------------

    void Awake()
    {
        if (s_instance != null)
        {
            Debug.LogWarning("Multiple instances of SystemGUI singleton");
            // The first instance stays as the one the static members use.
            return;
        }

        s_instance = this;
    }

    void Start()
    {
        // Keeps any earlier selection when no profile is current; assigning through the property
        // also rewrites last.txt.
        ProfileToLoad = ProfileManager.CurrentProfile ?? ProfileToLoad;
        GameSettings.SaveSettings();

        StartCoroutine(PeriodicallyCheckResolution());
    }

    void OnGUI()
    {
        // Follows the requested mode, so the blocker turns on as soon as a menu is asked for and
        // off the moment OFF is requested, even while the dialog still fades.
        inputBlocker.gameObject.active = (s_currentMode_l != SystemGUIMode.OFF);

        if (!IsOpen) return;

        // set up colours etc
        GUI.skin = m_guiSkin;
        // Disables every control during a fade so no click lands on a half-visible dialog.
        GUI.enabled = !s_guiTransitioning;
        GUI.color = GetGUIColour();
        // Shifts the GUI by up to 10 units on the y axis as it fades, giving a slide with the
        // fade.
        GUI.matrix = Matrix4x4.TRS(Vector3.up * 10 * (1.0f - s_guiFadeParam), Quaternion.identity, Vector3.one);

        PerformResolutionCheck();
        
        // test for necessity of intro dialogs
        if (ProfileManager.Profiles.Length == 0  && CurrentMode != SystemGUIMode.CORRUPTPROFILE && CurrentMode != SystemGUIMode.MAKENEW)
        {
            OpenMakeNewDialog();
        }
        else if (ProfileToLoad == null && CurrentMode == SystemGUIMode.MAIN)
        {
            // Both mode fields are set directly, so the jump to profile selection has no fade.
            s_currentMode_l = s_currentMode_a = SystemGUIMode.PROFILES;
        }

        switch (s_currentMode_a)
        {
            case SystemGUIMode.MAIN: OnGUI_Main(); break;
            case SystemGUIMode.PROFILES: OnGUI_Profiles(); break;
            case SystemGUIMode.CONFIRMDELETE: OnGUI_ConfirmDelete(); break;
            case SystemGUIMode.MAKENEW: OnGUI_MakeNew(); break;
            case SystemGUIMode.SETTINGS: OnGUI_Settings(); break;
            case SystemGUIMode.EXITCONFIRM: OnGUI_ExitConfirm(); break;
            case SystemGUIMode.INGAME: OnGUI_InGame(); break;
            case SystemGUIMode.BONUS: OnGUI_Bonus(); break;
            case SystemGUIMode.BADRESOLUTION: OnGUI_BadResolution(); break;
            case SystemGUIMode.PASSEDDEMO: OnGUI_PassedDemo(); break;
            case SystemGUIMode.CORRUPTPROFILE: OnGUI_CorruptProfile(); break;
        }
    }

    void OnGUI_Main()
    {
        // Scores are read once per cache reset instead of on every GUI pass.
        if (!s_zemCached)
        {
            m_zemScores = ZemFinale.ReadHighScoresFile();
            // -1 marks "no profile", which later hides the Play ZEM button.
            m_profileHighScore = ProfileToLoad != null ? ZemFinale.UserHighScore(ProfileToLoad.Name) : -1;
            s_zemCached = true;
        }
        
        if (NotifyProfilesCorrupted)
        {
            CurrentMode = SystemGUIMode.CORRUPTPROFILE;
        }

        GUILayout.BeginArea(m_welcomeRect, m_guiSkin.GetStyle(m_welcomeWindowStyle));
        GUILayout.Label(LocalText.Get(m_welcomeKey));  
        if (ProfileToLoad != null)
        {
            GUILayout.Label(ProfileToLoad.Name);
            if (m_collectorsEdition)
            {
                GUILayout.BeginHorizontal();
                // Earned trophy icons are drawn first, then empty slots fill the row up to the
                // icon count; a TrophyLevel of 2 with 4 icons shows icons 0 and 1 and slots 2 and
                // 3.
                for (int i = 0; i < ZemFinale.TrophyLevel(m_profileHighScore); i++)
                {
                    GUILayout.Label(m_zemTrophyIcons[i]);
                }
                for (int i = ZemFinale.TrophyLevel(m_profileHighScore); i < m_zemTrophyIcons.Length; i++)
                {
                    GUILayout.Label(m_zemTrophySlots[i]);
                }
                GUILayout.EndHorizontal();
            }
        }
        else
        {
            GUILayout.Label("Player");
        }
        if (GUILayout.Button(LocalText.Get(m_changeProfileKey))) CurrentMode = SystemGUIMode.PROFILES;
        GUILayout.EndArea();
        
        GUILayout.BeginArea(m_mainMenuRect);
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayout.BeginVertical(GUILayout.Width(m_mainMenuButtonWidth));
        
        GUILayout.FlexibleSpace();
        
        if (GUILayout.Button(LocalText.Get(m_playButtonKey)))
        {
            // OFF is requested first, and a later branch may replace it with a notice; the last
            // mode set is the one that sticks.
            CurrentMode = SystemGUIMode.OFF;

            ProfileManager.SetCurrentProfile(ProfileToLoad);

            // A corrupted profile is cleaned up through EnsureProfilesValid and the player is told
            // instead of loading.
            if (ProfileManager.CurrentProfile.Corrupted)
            {
                ProfileManager.EnsureProfilesValid();
                CurrentMode = SystemGUIMode.CORRUPTPROFILE;
            }
            else if (m_isDemo && StateManager.GetBool(m_passedDemoTelltaleBool))
            {
                CurrentMode = SystemGUIMode.PASSEDDEMO;
            }
            else if (StateManager.GetString("profile_currentLocation") == string.Empty)
            {
                SceneLoader.LoadSceneThroughBlack(m_startScene);
            }
            else
            {
                SceneLoader.LoadSceneThroughBlack(StateManager.GetString("profile_currentLocation"));    
            }
        }

        if (m_collectorsEdition && GUILayout.Button(LocalText.Get(m_bonusContentButtonKey))) CurrentMode = SystemGUIMode.BONUS;
        if (GUILayout.Button(LocalText.Get(m_optionsKey))) CurrentMode = SystemGUIMode.SETTINGS;
        if (GUILayout.Button(LocalText.Get(m_creditsKey)))
        {   
            CurrentMode = SystemGUIMode.OFF;
            // Makes the credits return to the title; StartMainMenu clears this again.
            Credits.OverrideReturnToScene = m_titleSceneName;
            // The credits key text doubles as the credits scene name.
            SceneLoader.LoadSceneThroughBlack(m_creditsKey);
        }
        if (GUILayout.Button(LocalText.Get(m_exitKey))) CurrentMode = SystemGUIMode.EXITCONFIRM;
        GUILayout.EndVertical();
        GUILayout.EndHorizontal();
        GUILayout.EndArea();
        
        // ZEM Stuff
        if (m_collectorsEdition)
        {
            GUILayout.BeginArea(m_zemRect, m_guiSkin.GetStyle(m_welcomeWindowStyle));
            GUILayout.Label(m_zemTitle);
            GUILayout.Label(LocalText.Get(m_zemTopScoresKey));
            
            // Always three rows; ranks beyond the stored scores show "---".
            for (int i = 0; i < 3; i++)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label("#" + (i+1), m_guiSkin.GetStyle("TitleScoreboardEntry"), GUILayout.Width(20));
                GUILayout.Space(4);
                
                if (i < m_zemScores.Length)
                { 
                    GUILayout.Label(m_zemScores[i].name, m_guiSkin.GetStyle("TitleScoreboardEntry"));
                    GUILayout.Label(m_zemScores[i].score.ToString(), m_guiSkin.GetStyle("TitleScoreboardEntry"), GUILayout.Width(100));
                }
                else
                {
                    GUILayout.Label("---", m_guiSkin.GetStyle("TitleScoreboardEntry"));
                }
                GUILayout.EndHorizontal();
            }
            
            // Shown only when a profile is selected, since m_profileHighScore is -1 otherwise.
            if (m_profileHighScore >= 0 && GUILayout.Button(LocalText.Get(m_playZemKey)))
            {
                CurrentMode = SystemGUIMode.OFF;

                ProfileManager.SetCurrentProfile(ProfileToLoad);

                if (m_isDemo && StateManager.GetBool(m_passedDemoTelltaleBool))
                {
                    CurrentMode = SystemGUIMode.PASSEDDEMO;
                }
                else
                {
                    // Tells the ZEM scene it was entered from the title screen.
                    ZemManager.m_enteredFromTitle = true;
                    SceneLoader.LoadSceneThroughBlack("CE_ZemTheGame");
                }
            
            }
            
            GUILayout.EndArea();        
        }
    }

    void OnGUI_Profiles()
    {
        // Reaching the list means the first profile is no longer fresh, so Cancel can show again
        // on the make-new dialog.
        s_justCreatedFirstProfile = false;

        StartFlexibleCenteredBox(m_profilesWidth);

        // list out the current profiles
        GUILayout.Label(LocalText.Get(m_chooseProfileInstructionsKey));
        UserProfile[] profiles = ProfileManager.Profiles;
        for (int i = 0; i < Mathf.Min(profiles.Length, m_maxProfiles); ++i)
        {
            GUILayout.BeginHorizontal();

            if (GUILayout.Button(profiles[i].Name))
            {
                ProfileToLoad = profiles[i];
                CurrentMode = SystemGUIMode.MAIN;
            }
            if (GUILayout.Button(string.Empty, m_guiSkin.GetStyle("DeleteButton")))
            {
                s_profileToDelete = profiles[i];
                CurrentMode = SystemGUIMode.CONFIRMDELETE;
            }

            GUILayout.EndHorizontal();
        }
        // New Profile is offered only while under the profile cap.
        if (ProfileManager.Profiles.Length < m_maxProfiles)
        {
            GUILayout.Space(50);
            if (GUILayout.Button(LocalText.Get(m_newProfileKey))) OpenMakeNewDialog();
        }

        // Cancel is hidden with no selection, since MAIN would bounce straight back here when
        // ProfileToLoad is null.
        if (ProfileToLoad != null && GUILayout.Button(LocalText.Get(m_cancelKey))) CurrentMode = SystemGUIMode.MAIN;
        EndFlexibleCenteredBox();
    }

    void OnGUI_ConfirmDelete()
    {
        // Guards against reaching this dialog with nothing picked.
        if (s_profileToDelete == null)
        {
            CurrentMode = SystemGUIMode.PROFILES;
            return;
        }

        StartFlexibleCenteredBox(m_profilesWidth);
        GUILayout.Label(LocalText.Get(m_deleteQueryKey));
        GUI.color = Color.red;
        GUILayout.Label(s_profileToDelete.Name);
        // Restores the fade colour rather than white so the rest of the dialog still fades.
        GUI.color = GetGUIColour();
        if (GUILayout.Button(LocalText.Get(m_deleteConfirmKey)))
        {
            // Clearing the selection first makes the main menu force a new choice instead of
            // showing a deleted profile.
            if (s_profileToDelete == ProfileToLoad) ProfileToLoad = null;
            s_profileToDelete.Delete();
            CurrentMode = SystemGUIMode.PROFILES;
        }
        if (GUILayout.Button(LocalText.Get(m_deleteCancelKey))) CurrentMode = SystemGUIMode.PROFILES;
        EndFlexibleCenteredBox();
    }

    void OnGUI_MakeNew()
    {
        StartFlexibleCenteredBox(m_newProfileWidth);

        bool doFinish = false;

        // Enter is handled before the text field is drawn and consumed, so the field does not also
        // receive it; it then acts like OK.
        if (Event.current.type == EventType.KeyDown)
        {
            if (Event.current.keyCode == KeyCode.Return || Event.current.keyCode == KeyCode.KeypadEnter) // includes numpad enter
            {
                Event.current.Use();
                doFinish = true;
            } 
        }
        
        GUILayout.Label(LocalText.Get(m_enterNameKey));
        GUI.SetNextControlName("Input");
        s_typedName = LiveSanitize(GUILayout.TextField(s_typedName, GUILayout.Height(50)));
        // Focus is reasserted every pass so typing always goes to the name field.
        GUI.FocusControl("Input");
        if (s_invalidNotification) GUILayout.Label(LocalText.Get(m_nameFailedKey));
        doFinish |= GUILayout.Button(LocalText.Get(m_okKey));

        // After a success the flag holds further Enter presses off until OpenMakeNewDialog resets
        // it.
        if (doFinish && !s_disallowProfileCreation)
        {
            if (Validate(s_typedName))
            {
                UserProfile profile = ProfileManager.CreateProfile(s_typedName);
                // A null profile counts as a rejected name and shows the failure notice.
                if (profile == null)
                {
                    NotifyInvalid();
                }
                else
                {
                    // With one profile after creation this was the first, so Cancel is hidden
                    // while the dialog fades out.
                    if (ProfileManager.Profiles.Length == 1) s_justCreatedFirstProfile = true;
                    ProfileToLoad = profile;
                    s_invalidNotification = false;
                    s_disallowProfileCreation = true;
                    s_typedName = string.Empty;
                    CurrentMode = SystemGUIMode.MAIN;
                }
            }
            else
            {
                NotifyInvalid();
            }
        }

        // Cancel needs an existing profile to return to and is hidden right after the first is
        // made.
        if (ProfileManager.Profiles.Length > 0 && !s_justCreatedFirstProfile &&
            GUILayout.Button(LocalText.Get(m_cancelKey))) CurrentMode = SystemGUIMode.PROFILES;
        GUILayout.Space(10);
        EndFlexibleCenteredBox();
    }
    
    void OnGUI_Settings()
    {
        StartFlexibleCenteredBox(m_settingWidth);
            GUILayout.Label(LocalText.Get(m_optionsKey));
            GUILayout.Space(35);

            GUILayout.Label(LocalText.Get(m_musicVolumeKey));
            AudioManager.BGMVolume = GUILayout.HorizontalSlider(AudioManager.BGMVolume, 0.0f, 1.0f);
            GUILayout.Label(LocalText.Get(m_voiceVolumeKey));
            float newValue = GUILayout.HorizontalSlider(AudioManager.VoiceVolume, 0.0f, 1.0f);
            // A test clip plays only when the slider actually moved this pass.
            if (newValue != AudioManager.VoiceVolume)
            {
                StartCoroutine(PlayTestSound(m_volumeFeedbackVoice, true));
            }
            
            AudioManager.VoiceVolume = newValue;
            GUILayout.Label(LocalText.Get(m_effectsVolumeKey));
            float newAmbValue = GUILayout.HorizontalSlider(AudioManager.SFXVolume, 0.0f, 1.0f);
            if (newAmbValue != AudioManager.SFXVolume)
            {
                StartCoroutine(PlayTestSound(m_volumeFeedbackSFX, false));
            }
            
            // One slider sets both effect and ambient volume.
            AudioManager.SFXVolume = AudioManager.AmbVolume = newAmbValue;

            GUILayout.Space(35);
            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            GUILayout.Label(LocalText.Get(m_fullscreenKey));
            // Flips fullscreen only when the toggle's returned value differs from the current
            // state.
            if (Screen.fullScreen != GUILayout.Toggle(Screen.fullScreen, string.Empty)) Screen.fullScreen = !Screen.fullScreen;
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();
            GUILayout.Space(35);
            if (GUILayout.Button(LocalText.Get(m_okKey)))
            {
                // Settings are saved only on OK; slider changes apply live before that.
                GameSettings.SaveSettings();
                CurrentMode = s_settingsReturnsTo;
            }
        EndFlexibleCenteredBox();
    }

    bool ResolutionOK(int w, int h)
    {
        // Only an exact 1024 by 768 size counts as valid.
        return w == 1024 && h == 768;
    }

    bool SufficientScreenSpaceForWindow()
    {
        Resolution currentRes = Screen.currentResolution;

        // Windowed play needs a desktop strictly larger than the 1024 by 768 window in both
        // dimensions.
        return (currentRes.width > 1024 && currentRes.height > 768);
    }
    
    void OnGUI_BadResolution()
    {
        StartFlexibleCenteredBox(m_inGameWidth);
        
        GUILayout.Label(m_badResolutionKey);
        // If the display never offers 1024 by 768, the notice offers to quit instead of a fix.
        if (Resolution1024x768Available)
        {
            if (GUILayout.Button(m_badResolutionFixKey))
            {
                // Switches to fullscreen 1024 by 768; the next resolution check then restores the
                // saved mode.
                Screen.SetResolution(1024, 768, true);
            }
        }
        else
        {
            if (GUILayout.Button(m_exitKey)) UnityEngine.Application.Quit();
        }

        EndFlexibleCenteredBox();
    }

    bool Resolution1024x768Available
    {
        get
        {
            // Screen.resolutions is scanned once and the answer cached for later passes.
            if (!m_checkedResolution)
            {
                m_checkedResolution = true;

                Resolution[] resolutions = Screen.resolutions;
                for (int i = 0; i < resolutions.Length; i++)
                {
                    if (ResolutionOK(resolutions[i].width, resolutions[i].height))
                    {
                        m_resolutionAvailable = true;
                        return true;
                    }
                }
                
                m_resolutionAvailable = false;
            }

            return m_resolutionAvailable;
        }
    }

    IEnumerator PlayTestSound(AudioClip[] clips, bool isVoice)
    {
        // Only one test clip plays at a time; slider moves during playback are silent.
        if (m_playingTestSFX) yield break;

        if (clips.Length > 0)
        {
            // Random.Range with integers excludes the upper bound, so the index is always valid;
            // an empty array plays nothing.
            int clipToPlay = Random.Range(0, clips.Length);
            if (isVoice)
            {
                AudioManager.PlayVoice(clips[clipToPlay]);
            }
            else
            {
                AudioManager.PlaySFX(clips[clipToPlay]);
            }

            m_playingTestSFX = true;

            // The busy flag is held for the clip's full length.
            yield return new WaitForSeconds(clips[clipToPlay].length);

            m_playingTestSFX = false;
        }
    }
    
    void OnGUI_PassedDemo()
    {
        StartFlexibleCenteredBox(m_inGameWidth);
        
        GUILayout.Label(m_passedDemoMessageKey);	
        
        if (GUILayout.Button(m_okKey))
        {
            CurrentMode = SystemGUIMode.MAIN;
        }

        EndFlexibleCenteredBox();
    }
    
    void OnGUI_CorruptProfile()
    {
        // Cleared on every draw so OnGUI_Main does not reopen this notice after OK.
        NotifyProfilesCorrupted = false;

        StartFlexibleCenteredBox(m_inGameWidth);
        
        GUILayout.Label(m_corruptProfileKey);
        
        if (GUILayout.Button(m_okKey))
        {
            CurrentMode = SystemGUIMode.PROFILES;
        }

        EndFlexibleCenteredBox();
    }
    
    void OnGUI_ExitConfirm()
    {
        StartFlexibleCenteredBox(m_inGameWidth);
            GUILayout.Label(LocalText.Get(m_exitConfirmKey));
            if (GUILayout.Button(LocalText.Get(m_exitConfirmYesKey))) UnityEngine.Application.Quit();
            if (GUILayout.Button(LocalText.Get(m_exitConfirmNoKey))) CurrentMode = SystemGUIMode.MAIN;
        EndFlexibleCenteredBox();
    }

    void OnGUI_InGame()
    {
        StartFlexibleCenteredBox(m_inGameWidth);

        if (GUILayout.Button(LocalText.Get(m_resumeKey))) CurrentMode = SystemGUIMode.OFF;
        if (GUILayout.Button(LocalText.Get(m_optionsKey))) CurrentMode = SystemGUIMode.SETTINGS;
        if (GUILayout.Button(LocalText.Get(m_exitToTitleKey)))
        {
            CurrentMode = SystemGUIMode.OFF; 
            // The book, its state and hint status are reset before the title scene loads.
            Book.Open = false;
            Book.ResetAndHide();
            HintStatus.ResetStatus();
            SceneLoader.LoadSceneThroughBlack(m_titleSceneName);
        }
		EndFlexibleCenteredBox();
    }

    void OnGUI_Bonus()
    {
        StartFlexibleCenteredBox(m_bonusWidth);

        // A missing header is skipped, and the loop below starts at 1 so the header is never
        // repeated as a paragraph.
        if (m_bonusStrings.Length > 0)
        {
            GUILayout.Label(LocalText.Get(m_bonusStrings[0]), m_guiSkin.GetStyle(m_bonusHeaderStyle));
            GUILayout.Space(8);
        }

        for (int i = 1; i < m_bonusStrings.Length; i++)
        {
            GUILayout.Label(LocalText.Get(m_bonusStrings[i]), m_guiSkin.GetStyle(m_bonusParagraphStyle));
            GUILayout.Space(8);
        }

        if (GUILayout.Button(LocalText.Get(m_okKey))) CurrentMode = SystemGUIMode.MAIN;

        EndFlexibleCenteredBox();
    }
}
