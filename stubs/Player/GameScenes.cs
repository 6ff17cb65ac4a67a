// The start's part of the Unity player: the scenes whose content is all code, built as the scene files
// would hold them (Unity's scene files are not here). Every scene holds the game's systems (camera,
// localisation, state, input, lockout, fader, fanfare, system GUI); the title scene adds the profile
// set-up and the title launcher, the Credits scene the game's Credits.
using System.IO;
using UnityEngine;

public static class GameScenes
{
	public const string Title = "Title";
	public const string CreditsScene = "Credits";

	// the game's data files, under Application.dataPath
	public const string StateVariablesFile = "TextAssets/StateVariables.txt";
	public const string ChallengeGraphFile = "TextAssets/ChallengeGraph.txt";
	public const string LocalKeysFile = "TextAssets/LocalKeys.txt";

	/// <summary>Resets the engine and registers the scenes the menus reach; the title is level 0.</summary>
	public static void Start(string dataPath, string saveFolder)
	{
		UnityHost.Reset(dataPath, saveFolder);
		UnityHost.RegisterScene(Title, BuildTitle);
		UnityHost.RegisterScene(CreditsScene, BuildCredits);
		UnityHost.LoadScene(Title);
	}

	public static TextAsset DataText(string relativePath)
	{
		string path = Path.Combine(Application.dataPath, relativePath);
		return UnityHost.MakeTextAsset(Path.GetFileNameWithoutExtension(path), File.ReadAllText(path));
	}

	public static void BuildSystems()
	{
		GameObject cam = new GameObject("Main Camera", typeof(Camera));
		cam.tag = "MainCamera";
		// behind everything the scenes place, zoom-ups (-2000) and their icons included
		cam.transform.position = new Vector3(0, 0, -3000);

		GameObject local = new GameObject("LocalText");
		local.AddComponent<LocalText>().m_keysFile = DataText(LocalKeysFile);
		local.GetComponent<LocalText>().m_mode = LocalizationMode.On;

		new GameObject("StateManager", typeof(StateManager));
		new GameObject("HybridInput", typeof(HybridInput));

		GameObject lockout = new GameObject("SkippableLockout", typeof(SkippableLockout), typeof(BoxCollider));
		lockout.layer = 2;
		lockout.transform.position = new Vector3(0, 0, -2500);
		lockout.transform.localScale = new Vector3(Screen.width, Screen.height, 1);

		GameObject fader = new GameObject("FullscreenFader", typeof(FullscreenFader));
		fader.transform.position = new Vector3(0, 0, -2900);
		fader.renderer.material.color = new Color(0, 0, 0, 0);

		new GameObject("CompletionFanfare", typeof(CompletionFanfare)).GetComponent<CompletionFanfare>().m_soundEffect = UnityHost.MakeAudioClip("fanfare", 2);

		GameObject blocker = new GameObject("InputBlocker", typeof(BoxCollider));
		blocker.transform.position = new Vector3(0, 0, -2600);
		blocker.transform.localScale = new Vector3(Screen.width, Screen.height, 1);

		SystemGUI gui = new GameObject("SystemGUI").AddComponent<SystemGUI>();
		gui.m_guiSkin = ScriptableObject.CreateInstance<GUISkin>();
		gui.inputBlocker = blocker.GetComponent<BoxCollider>();
		gui.m_titleSceneName = Title;
		gui.guiTransitionDuration = 0.25f;
		gui.m_profilesWidth = gui.m_newProfileWidth = gui.m_settingWidth = gui.m_inGameWidth = gui.m_bonusWidth = 400;
		gui.m_bonusHeaderStyle = "BonusHeader";
		gui.m_bonusParagraphStyle = "BonusParagraph";
		gui.m_zemTitle = Image("ZemTitle");
		gui.m_zemTrophyIcons = new Texture2D[] { Image("Trophy Bronze"), Image("Trophy Silver"), Image("Trophy Gold") };
		gui.m_zemTrophySlots = new Texture2D[] { Image("Slot Bronze"), Image("Slot Silver"), Image("Slot Gold") };
		gui.m_volumeFeedbackSFX = new AudioClip[] { UnityHost.MakeAudioClip("effects test", 1) };
		gui.m_volumeFeedbackVoice = new AudioClip[] { UnityHost.MakeAudioClip("voice test", 1) };
	}

	// blank placeholder art
	static Texture2D Image(string name)
	{
		Texture2D t = new Texture2D(32, 32);
		t.name = name;
		return t;
	}

	public static void BuildTitle()
	{
		GameObject init = new GameObject("StateProfileInit");
		StateProfileInit spi = init.AddComponent<StateProfileInit>();
		spi.m_stateVars = DataText(StateVariablesFile);
		spi.m_challengeGraph = DataText(ChallengeGraphFile);
		spi.m_indexOfFirstScene = 0;

		BuildSystems();
		new GameObject("TitleScreenLauncher", typeof(TitleScreenLauncher));
		new GameObject("VersionDisplay", typeof(VersionDisplay));
	}

	public static void BuildCredits()
	{
		BuildSystems();
		GameObject credits = new GameObject("Credits", typeof(BoxCollider));
		credits.transform.localScale = new Vector3(Screen.width, Screen.height, 1);
		Credits c = credits.AddComponent<Credits>();
		c.m_exitToLevel = Title;
		c.m_skin = ScriptableObject.CreateInstance<GUISkin>();
		c.m_headingStyle = "CreditsHeading";
		c.m_nameStyle = "CreditsName";
		c.m_baseDelay = 2;
		c.m_perNameDelay = 0.5f;
		c.m_betweenEntryDelay = 0.5f;
		c.m_fadeTime = 1;
		c.m_fadeOffset = 20;
	}
}
