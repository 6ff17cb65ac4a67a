// Full version paywall (J43), rating prompt (J44) and the demo pieces (J45).
using System.IO;
using UnityEngine;
using Xunit;

public class PaywallTests
{
	// SystemGUI's start scene: "Play" on a new profile goes there
	const string FirstScene = "Ascent_NewGame";

	// errors logged before the test's own part (SystemGUI's statics carry the last test's menu into the start)
	static int s_errorsAtStart;

	// Starts at the title on a fresh save folder and makes a profile: the main menu shows.
	static void StartWithProfile()
	{
		Game.StartTitle(null);
		// Counted after the title settles, so errors left over from an earlier test are not held
		// against this one.
		s_errorsAtStart = UnityHost.Errors.Count;
		// A fresh save folder has no profile, so the title asks for a name first.
		UnityHost.TypeText("Tester");
		Assert.True(UnityHost.ClickButton("Ok"));
		UnityHost.StepSeconds(0.5f);
		Assert.True(UnityHost.HasButton("Play"));
	}

	// ... then plays into the first scene, which holds the systems and what build adds.
	static void PlayInto(System.Action build)
	{
		StartWithProfile();
		// These are only registered here. They are built when loaded after "Play" is clicked.
		RegisterScene(FirstScene, build);
		RegisterScene(FullVersionUpgrade.PayWallSceneName, delegate
		{
			FullVersionUpgrade payWall = new GameObject("FullVersionUpgrade").AddComponent<FullVersionUpgrade>();
			payWall.m_guiSkin = ScriptableObject.CreateInstance<GUISkin>();
			payWall.m_waitIcon = new Texture2D(64, 64);
		});
		Assert.True(UnityHost.ClickButton("Play"));
		UnityHost.StepSeconds(2);
		Assert.Equal(FirstScene, Application.loadedLevelName);
	}

	static void RegisterScene(string name, System.Action build)
	{
		UnityHost.RegisterScene(name, delegate
		{
			// Each scene gets the game's systems first, then what the test adds.
			GameScenes.BuildSystems();
			build();
		});
	}

	// A clickable object of 200x200 at the world point (x, 0): screen (512 + x, 384).
	static GameObject Clickable(string name, float x)
	{
		GameObject go = new GameObject(name, typeof(BoxCollider), typeof(MeshRenderer));
		go.transform.position = new Vector3(x, 0, 0);
		go.transform.localScale = new Vector3(200, 200, 1);
		return go;
	}

	static void PaywalledMove(string nodeName)
	{
		Clickable("To " + nodeName, 0).AddComponent<MoveToNodeThroughPaywall>().m_nodeName = nodeName;
	}

	static string DataLine(string relativePath)
	{
		// Only the first line counts, and it is trimmed, so a trailing newline or spaces do not
		// change the expected value.
		return File.ReadAllLines(Path.Combine(Game.DataPath, relativePath))[0].Trim();
	}

	static Animation Animated(GameObject go, string clipName)
	{
		Animation animation = go.AddComponent<Animation>();
		animation.clip = new AnimationClip();
		animation.clip.name = clipName;
		return animation;
	}

	static SubtitledAudio Line(string text, float seconds)
	{
		SubtitledAudio audio = ScriptableObject.CreateInstance<SubtitledAudio>();
		audio.audioClip = UnityHost.MakeAudioClip("vo", seconds);
		SubtitleLine line = new SubtitleLine();
		line.text = text;
		line.endTime = seconds;
		audio.lines = new SubtitleLine[] { line };
		return audio;
	}

	static Sprite NewSprite(string name)
	{
		Sprite sprite = new GameObject(name).AddComponent<Sprite>();
		sprite.m_spriteUV = ScriptableObject.CreateInstance<SpriteUV>();
		sprite.m_spriteUV.size = new Vector2(64, 64);
		return sprite;
	}

	// J43: locked, a paywalled move goes to the pay wall; the store answers unpaid and nothing unlocks.
	[Fact]
	public void J43_PaywalledMoveWhileLockedEndsUnpaid()
	{
		// an approval made before the start does not outlive it
		StoreKitBinding.ApproveNextPurchaseForTest();
		FullVersionUpgrade.Unlocked = false;
		PlayInto(delegate { PaywalledMove("Rock_Hub"); });

		// Screen (512, 384) is the middle of the clickable made at world x 0.
		UnityHost.Click(512, 384);
		UnityHost.StepSeconds(2);
		Assert.Equal("Pay Wall", Application.loadedLevelName);
		// the store was asked for the product of the data file and offered it
		string productId = DataLine("TextAssets/fullVersionProductId.txt");
		Assert.Contains("Log: product id 0: " + productId, UnityHost.Log);
		Assert.True(UnityHost.HasButton("[UnlockButton]"));

		Assert.True(UnityHost.ClickButton("[UnlockButton]"));
		UnityHost.Step(2);
		Assert.True(Game.Shows("Purchase failed. Please try again."));
		Assert.False(FullVersionUpgrade.Unlocked);

		Assert.True(UnityHost.ClickButton("Already Paid?"));
		UnityHost.Step(2);
		Assert.True(Game.Shows("No purchase record found. Please try again."));
		Assert.False(FullVersionUpgrade.Unlocked);

		Assert.True(UnityHost.ClickButton("Not yet"));
		UnityHost.StepSeconds(2);
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.True(UnityHost.HasButton("Play"));
		Assert.False(FullVersionUpgrade.Unlocked);
		Assert.Equal(s_errorsAtStart, UnityHost.Errors.Count);
	}

	// J43: a purchase the test approved unlocks and moves on to the remembered scene; unlocked, the wall is passed.
	[Fact]
	public void J43_ApprovedPurchaseUnlocksAndMovesOnToTheRememberedScene()
	{
		FullVersionUpgrade.Unlocked = false;
		try
		{
			PlayInto(delegate { PaywalledMove("Rock_Hub"); });
			RegisterScene("Rock_Hub", delegate { PaywalledMove("Rock_PathHigh"); });
			RegisterScene("Rock_PathHigh", delegate { });

			UnityHost.Click(512, 384);
			UnityHost.StepSeconds(2);
			Assert.Equal("Pay Wall", Application.loadedLevelName);

			// Approved only now, because an approval made before the start would be gone by this
			// point.
			StoreKitBinding.ApproveNextPurchaseForTest();
			Assert.True(UnityHost.ClickButton("[UnlockButton]"));
			UnityHost.StepSeconds(2);
			Assert.True(FullVersionUpgrade.Unlocked);
			Assert.Equal("Rock_Hub", Application.loadedLevelName);

			// Now that the game is unlocked, the paywalled move in Rock_Hub goes straight on
			// without the pay wall.
			UnityHost.Click(512, 384);
			UnityHost.StepSeconds(2);
			Assert.Equal("Rock_PathHigh", Application.loadedLevelName);
			Assert.Equal(s_errorsAtStart, UnityHost.Errors.Count);
		}
		finally
		{
			// the next start is locked again, as a new launch is
			FullVersionUpgrade.Unlocked = false;
		}
	}

	// J44: the rating action reaches BFGLib; the teaser closes with "Not Now" or rates with "Rate".
	[Fact]
	public void J44_RatingActionAndTeaser()
	{
		PlayInto(delegate
		{
			GameObject queue = new GameObject("Rating Queue");
			queue.AddComponent<ActionQueue>().m_actions = new Action[] { queue.AddComponent<RatingPromptAction>() };
			GameObject teaser = new GameObject("RatingTeaser", typeof(MeshRenderer));
			// Hidden until RatingTeaser.ShowTeaser enables it. Closing or rating hides it again.
			teaser.renderer.enabled = false;
			// A 500x300 box centred on (512, 384): 262 + 500/2 = 512 and 234 + 300/2 = 384.
			teaser.AddComponent<RatingTeaser>().m_boxRect = new Rect(262, 234, 500, 300);
		});
		ActionQueue rating = (ActionQueue)Object.FindObjectOfType(typeof(ActionQueue));
		Renderer teaserRenderer = GameObject.Find("RatingTeaser").renderer;

		// played and skipped, the action brings the rating opportunity
		int shown = BFGLib.RatingPromptsShown;
		rating.StartActionQueue();
		UnityHost.Step();
		rating.Skip();
		Assert.Equal(shown + 2, BFGLib.RatingPromptsShown);

		Assert.True(RatingTeaser.ShowTeaser());
		UnityHost.Step();
		Assert.True(Game.Shows("giving it a five-star rating"));
		Assert.True(teaserRenderer.enabled);
		Assert.False(UnityHost.HasButton("Play"));

		Assert.True(UnityHost.ClickButton("Not Now"));
		UnityHost.StepSeconds(1);
		Assert.False(Game.Shows("giving it a five-star rating"));
		Assert.False(teaserRenderer.enabled);
		Assert.True(UnityHost.HasButton("Play"));
		Assert.Empty(UnityHost.OpenedUrls);
		Assert.False(BFGLib.AlreadyRated);

		RatingTeaser.ShowTeaser();
		Assert.True(UnityHost.ClickButton("Rate"));
		// data/BFGLib/strings.txt: the review URL with the store id in place of APP_ID
		Assert.Equal(new[] { "http://localhost/apps/review?type=Purple+Software&id=100000001" }, UnityHost.OpenedUrls);
		Assert.True(BFGLib.AlreadyRated);
		Assert.False(teaserRenderer.enabled);

		// rated: no more rating prompts
		rating.StartActionQueue();
		Assert.Equal(shown + 2, BFGLib.RatingPromptsShown);
		Assert.Equal(s_errorsAtStart, UnityHost.Errors.Count);
	}

	// J45: quitting from the menu opens the URL of quitURL.txt.
	[Fact]
	public void J45_QuittingOpensTheQuitUrl()
	{
		StartWithProfile();
		// Built once the menu shows, so the object is in place when the quit is confirmed.
		Game.Build(delegate { new GameObject("OpenWebpageOnQuit", typeof(OpenWebpageOnQuit)); });

		Assert.True(UnityHost.ClickButton("Quit"));
		Assert.True(UnityHost.ClickButton("Yes, Quit"));
		Assert.True(UnityHost.QuitRequested);
		Assert.Equal(new[] { DataLine("TextAssets/quitURL.txt") }, UnityHost.OpenedUrls);
	}

	// A quit URL that is no web address is not opened.
	[Fact]
	public void QuitUrlThatIsNoWebAddressIsNotOpened()
	{
		// The data is copied into a new temp folder, so rewriting quitURL.txt leaves the real data
		// unchanged.
		string data = Path.Combine(Game.NewSaveFolder(), "data");
		foreach (string file in Directory.GetFiles(Game.DataPath, "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(data, Path.GetRelativePath(Game.DataPath, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		File.WriteAllText(Path.Combine(data, "TextAssets", "quitURL.txt"), "mailto:feedback@localhost\n");
		Game.Start(data, Game.NewSaveFolder());
		UnityHost.StepSeconds(1);
		Game.Build(delegate { new GameObject("OpenWebpageOnQuit", typeof(OpenWebpageOnQuit)); });

		// Quits directly instead of through the menu, since no profile was made on this start.
		Application.Quit();
		UnityHost.Step();
		Assert.Empty(UnityHost.OpenedUrls);
		Assert.Contains("Warning: URL found, but is not a web address.", UnityHost.Log);
	}

	// J45: the animal sequence: phase 1 after its voice-over, phase 2's reward, phase 3 gives the medallion.
	[Fact]
	public void J45_AnimalSequencePhasesRunInOrder()
	{
		PlayInto(delegate
		{
			Subtitles subtitles = new GameObject("Subtitles").AddComponent<Subtitles>();
			subtitles.m_characters = new SubtitleCharacter[0];
			subtitles.m_subtitleBacking = new GameObject("Subtitle Backing", typeof(MeshRenderer));
			subtitles.m_portraitSprite = NewSprite("Portrait");
			subtitles.m_subtitleTransitionTime = 0.25f;

			GameObject dolphin = Clickable("Dolphin", -200);
			AnimalSeqPhase1 phase1 = dolphin.AddComponent<AnimalSeqPhase1>();
			// A 3-second line. Clicks on the dolphin are ignored until it ends.
			phase1.m_openingVO = Line("The dolphin is guarding a medallion. Perhaps it wants to play.", 3);
			phase1.m_animation = Animated(dolphin, "Play");
			phase1.m_thaumFullSprite = NewSprite("Thaum Full");
			phase1.m_thaumEmptySprite = NewSprite("Thaum Empty");
			phase1.m_thaumDrainTime = 2;

			GameObject medallion = Clickable("Medallion", 200);
			AnimalSeqPhase2 phase2 = new GameObject("Phase 2").AddComponent<AnimalSeqPhase2>();
			phase2.m_whiteOutSubtitle = Line("Empress of the Deep 2", 2);
			phase2.m_3DRewardObject = Animated(medallion, "Rise");

			AnimalSeqPhase3 phase3 = medallion.AddComponent<AnimalSeqPhase3>();
			phase3.m_happyAnimal = dolphin;
			phase3.m_youGotTheText = new GameObject("You Got").AddComponent<GUIText>();
			phase3.m_moneyshotItemAnimation = Animated(new GameObject("Moneyshot"), "Show");
			phase3.m_rewardSound = UnityHost.MakeAudioClip("reward", 1);
		});
		RegisterScene("Ascent_Island", delegate { });
		GameObject dolphinObject = GameObject.Find("Dolphin");

		// phase 1: not clickable while its voice-over plays
		Assert.True(Game.Shows("The dolphin is guarding a medallion."));
		// Screen x 312 = 512 - 200, which is the dolphin's point.
		UnityHost.Click(312, 384);
		Assert.Empty(UnityHost.PlayedAnimations);
		UnityHost.StepSeconds(2);
		UnityHost.Click(312, 384);
		Assert.Equal(new[] { "Dolphin:Play" }, UnityHost.PlayedAnimations);
		// By now the 2-second thaum drain is over: the full sprite's top border is near 1 and the
		// dolphin has lost its collider.
		UnityHost.StepSeconds(3.5f);
		Assert.True(GameObject.Find("Thaum Full").GetComponent<Sprite>().m_topBorder > 0.95f);
		Assert.Null(dolphinObject.collider);

		// phase 2, fired by phase 1's animation: its subtitle, then the reward's animation
		GameObject.Find("Phase 2").SendMessage("Fire");
		// At 1 s the 2-second white-out subtitle is still running, so only the dolphin's animation
		// has played. By 2.5 s the medallion has risen.
		UnityHost.StepSeconds(1);
		Assert.Single(UnityHost.PlayedAnimations);
		UnityHost.StepSeconds(1.5f);
		Assert.Equal("Medallion:Rise", UnityHost.PlayedAnimations[1]);

		// phase 3: clicking the reward gives the medallion and moves on
		UnityHost.Click(712, 384);
		UnityHost.StepSeconds(2);
		Assert.Equal("You got the Medallion of Spring!", ((GUIText)Object.FindObjectOfType(typeof(GUIText))).text);
		Assert.False(dolphinObject.renderer.enabled);
		Assert.Contains("Moneyshot:Show", UnityHost.PlayedAnimations);
		Assert.Contains("reward", UnityHost.PlayedAudio);
		// The flag is not set at the click: it is still false 2 s later and set by 4 s.
		Assert.False(StateManager.GetBool("Ascent_Dolphin_GotMedallion"));
		UnityHost.StepSeconds(2);
		Assert.True(StateManager.GetBool("Ascent_Dolphin_GotMedallion"));
		UnityHost.StepSeconds(1);
		// By 5 s after the click the scene has moved on to Ascent_Island, registered above.
		Assert.Equal("Ascent_Island", Application.loadedLevelName);
		Assert.Equal(s_errorsAtStart, UnityHost.Errors.Count);
	}
}
