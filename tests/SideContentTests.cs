// Side content: the ZEM gem game and its finale, the walkthrough, cheats, the logo parade, the version
// display, ambient effects and the developer testers, each built as its scene would hold it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SideContentTests
{
	// Scene parts
	// -----------

	static AudioClip Clip(string name) { return UnityHost.MakeAudioClip(name, 0.5f); }

	static AnimationClip AnimClip(string name, float length)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		return clip;
	}

	static Animation Anim(string name, float length)
	{
		Animation a = new GameObject(name).AddComponent<Animation>();
		a.clip = AnimClip(name, length);
		return a;
	}

	// A location: the systems, its node and the cheats, and what build adds.
	static void Location(string name, System.Action build)
	{
		UnityHost.RegisterScene(name, delegate
		{
			GameScenes.BuildSystems();
			new GameObject("Node", typeof(Node));
			new GameObject("Cheats", typeof(Cheats));
			build();
		});
	}

	static T Asset<T>(GameObject go, T part) { UnityHost.MakePrefab(go); return part; }

	static GameObject Prefab(string name, params Type[] parts) { return UnityHost.MakePrefab(new GameObject(name, parts)); }

	static Number3D Number(string name, bool prefab)
	{
		GameObject plackard = new GameObject("Plackard", typeof(MeshRenderer));
		UnityHost.MakePrefab(plackard);
		Number3D n = new GameObject(name).AddComponent<Number3D>();
		n.plackardMesh = plackard.transform;
		n.initialDisplay = "0";
		return prefab ? Asset(n.gameObject, n) : n;
	}

	static Gem GemPrefab(int type)
	{
		GameObject go = new GameObject("Gem" + type, typeof(Mover), typeof(BoxCollider));
		go.GetComponent<BoxCollider>().size = new Vector3(36, 36, 1);
		Gem gem = go.AddComponent<Gem>();
		gem.type = type;
		gem.clearSound = Clip("gem clear");
		new GameObject("Sparkles", typeof(ParticleEmitter), typeof(ParticleRenderer)).transform.parent = go.transform;
		return Asset(go, gem);
	}

	static Bucket MakeBucket(string name, float x, float y)
	{
		GameObject go = new GameObject(name, typeof(BoxCollider));
		go.transform.position = new Vector3(x, y, 0);
		go.GetComponent<BoxCollider>().size = new Vector3(160, 160, 1);
		Bucket b = go.AddComponent<Bucket>();
		b.moveSound = Clip("gem move");
		return b;
	}

	static SpriteUV Uv(string name)
	{
		SpriteUV uv = ScriptableObject.CreateInstance<SpriteUV>();
		uv.name = name;
		uv.size = new Vector2(1024, 768);
		uv.uv = new Rect(0, 0, 1, 1);
		return uv;
	}

	// The ZEM game scene: buckets round a central one, the gem prefabs, timer, score, mojo meter, banner, effects.
	static void BuildZemGame(int bucketCount, float timeLimit, float pureMojoBonus)
	{
		GameScenes.BuildSystems();

		GameObject bg = new GameObject("Background", typeof(Sprite));
		BackgroundSwitcher background = bg.AddComponent<BackgroundSwitcher>();
		background.m_normalUV = Uv("normal");
		background.m_mojoUV = Uv("mojo");
		bg.GetComponent<Sprite>().m_spriteUV = background.m_normalUV;
		bg.transform.position = new Vector3(0, 0, 50);

		SpecialFX fx = new GameObject("SpecialFX").AddComponent<SpecialFX>();
		fx.pureEffect = Prefab("PureEffect");
		fx.superEffect = Prefab("SuperEffect");
		fx.mojoModeEffect = Prefab("MojoModeEffect", typeof(MojoModeEffect)).GetComponent<MojoModeEffect>();
		fx.background = background;
		fx.pureMatchSfx = Clip("pure match");
		fx.superMatchSfx = Clip("super match");
		fx.levelUpSfx = Clip("level up");
		fx.readySfx = Clip("ready");
		fx.goSfx = Clip("go");
		fx.timeWarningSfx = Clip("time warning");
		fx.timeOverSfx = Clip("time over");
		BannerDisplay banner = new GameObject("Banner", typeof(MeshRenderer)).AddComponent<BannerDisplay>();
		banner.m_animationRoot = Anim("BannerAnimation", 1);
		banner.m_additiveVersion = new GameObject("BannerAdd", typeof(MeshRenderer));
		banner.readyAnim = banner.m_animationRoot.clip;
		banner.goAnim = banner.levelUpAnim = banner.timesUpAnim = banner.readyAnim;
		fx.banner = banner;

		ZemManager zem = new GameObject("ZemManager").AddComponent<ZemManager>();
		zem.centralBucket = MakeBucket("Central", 0, -150);
		zem.buckets = new Bucket[bucketCount];
		for (int i = 0; i < bucketCount; i++) zem.buckets[i] = MakeBucket("Bucket" + i, -300 + 300 * i, 150);
		zem.gemPrefabs = new Gem[5];
		for (int t = 0; t < 5; t++) zem.gemPrefabs[t] = GemPrefab(t);
		zem.numTriples = 1;
		Indicator indicator = new GameObject("Indicator").AddComponent<Indicator>();
		indicator.rotateFactor = 5;
		indicator.arrowGraphic = new GameObject("Arrow");
		indicator.bucketGlow = new GameObject("BucketGlow");
		indicator.bigBucketGlow = new GameObject("BigBucketGlow");
		indicator.pipGlow = new GameObject("PipGlow");
		zem.indicator = indicator;
		zem.mojoMeter = new GameObject("MojoMeter", typeof(MeshRenderer)).AddComponent<MojoMeterDisplay>();
		zem.mojoSelectorPrefab = Prefab("MojoSelector").transform;
		zem.mojoDecayRate = 0.01f;
		zem.mojoActiveTime = 20;
		zem.impureMojoBonus = 0;
		zem.pureMojoBonus = pureMojoBonus;
		zem.superMojoBonus = 0;
		zem.timeLimit = timeLimit;
		zem.timeGainedPerLevel = 5;
		zem.timeDisplay = Number("Time", false);
		zem.timeLowSounds = new[] { Clip("low 20"), Clip("low 15"), Clip("low 10"), Clip("low 5") };
		zem.timeAddedSound = Clip("time added");
		zem.moveSounds = new[] { Clip("gem move") };
		zem.background = background;
		zem.m_trophyAnimations = new[] { Anim("TrophyBronze", 1), Anim("TrophySilver", 1), Anim("TrophyGold", 1) };
		zem.timeAddedAnimation = Anim("TimeAdded", 1);
		ScoreDisplay score = zem.GetComponent<ScoreDisplay>();
		score.totalDisplay = Number("Total", false);
		score.countingDisplay = Number("Counting", false);
		score.prizePrefab = Number("Prize", true);
		score.penaltyPrefab = Number("Penalty", true);
		score.countSpeed = 2;
		score.smallDisplayFadeSpeed = 1;

		ZemTutorial tutorial = new GameObject("Tutorial").AddComponent<ZemTutorial>();
		tutorial.bucketPlacard = new GameObject("BucketPlacard");
		tutorial.gemPlacard = new GameObject("GemPlacard");
		tutorial.dealPlacard = new GameObject("DealPlacard");
		tutorial.bucketPlacard.active = tutorial.gemPlacard.active = tutorial.dealPlacard.active = false;

		GameObject back = new GameObject("ZemBack", typeof(BoxCollider), typeof(ZemBackButton));
		back.transform.position = new Vector3(450, -330, 0);
		back.transform.localScale = new Vector3(100, 60, 1);
		GameObject menu = new GameObject("ZemMenu", typeof(BoxCollider), typeof(ZemMenuButton));
		menu.transform.position = new Vector3(-450, -330, 0);
		menu.transform.localScale = new Vector3(100, 60, 1);
	}

	static void BuildZemFinale()
	{
		GameScenes.BuildSystems();
		ZemFinale finale = new GameObject("ZemFinale").AddComponent<ZemFinale>();
		finale.m_guiSkin = ScriptableObject.CreateInstance<GUISkin>();
		finale.m_trophyAnimations = new[] { Anim("FinaleBronze", 1), Anim("FinaleSilver", 1), Anim("FinaleGold", 1) };
	}

	// Starts at the title on this save folder (a new one if null).
	static string StartTitle(string save)
	{
		save = Game.StartTitle(save);
		// SystemGUI's mode is static: a title started after another test's draws that test's last menu for a
		// moment, without a profile (an error the game can't reach from a fresh start)
		UnityHost.Errors.Clear();
		return save;
	}

	// Starts at the title with a new profile of this name; the ZEM scenes are registered.
	static string StartWithProfile(string name, string zemScores)
	{
		string save = Game.NewSaveFolder();
		if (zemScores != null) File.WriteAllText(Path.Combine(save, "zemScores.txt"), zemScores);
		StartTitle(save);
		UnityHost.TypeText(name);
		Assert.True(UnityHost.ClickButton("Ok"));
		UnityHost.StepSeconds(1);
		UnityHost.RegisterScene("CE_ZemTheGame", () => BuildZemGame(3, 30, 1));
		UnityHost.RegisterScene("CE_ZemFinale", BuildZemFinale);
		return save;
	}

	static void StepUntil(Func<bool> done, float maxSeconds)
	{
		for (int i = 0; i < maxSeconds * 60 && !done(); i++) UnityHost.Step();
		Assert.True(done());
	}

	// One player move: deal a gem from the centre, else move a lone gem (onto a pair if it can), else a stack.
	static void Move(ZemManager zem)
	{
		if (zem.GameState == ZemGameState.SelectGem)
		{
			UnityHost.ClickWorld(zem.centralBucket.Gems[0].transform.position);
		}
		else
		{
			Bucket pick = null;
			foreach (Bucket b in zem.buckets) if (b.Gems.Count == 1 && (pick == null || b.nextBucket.Gems.Count == 2)) pick = b;
			if (pick == null) pick = zem.buckets.First(b => b.Gems.Count > 1);
			UnityHost.ClickWorld(pick.transform.position);
		}
		UnityHost.StepSeconds(0.5f);
	}

	[Fact]
	public void Zem_FromTitle_MatchesScoreMojoModeThenTimerEndsInFinaleAndBackToTitle()
	{
		string save = StartWithProfile("Anna", "Zed\t12000\nBea\t4500\nAnna\t250\nCy\t5\n");
		Assert.True(Game.Shows("Top Scores") && Game.Shows("Zed") && Game.Shows("12000"));
		Assert.True(UnityHost.ClickButton("Play ZEM"));
		StepUntil(() => Application.loadedLevelName == "CE_ZemTheGame", 5);
		ZemManager zem = ZemManager.instance;
		StepUntil(() => zem.GameState == ZemGameState.SelectBucket, 5);

		// three gems of a kind, moved by clicks until they meet in one bucket: a pure match in round 1
		for (int i = 0; i < 10 && ZemFinale.m_scoreThisRound == 0; i++) Move(zem);
		Assert.Equal(10, ZemFinale.m_scoreThisRound);
		UnityHost.StepSeconds(1.5f);
		Assert.Contains("pure match", UnityHost.PlayedAudio);

		// the pure bonus fills the mojo meter: mojo mode comes once the next round is dealt
		StepUntil(() => zem.GameState == ZemGameState.MojoMode, 20);
		UnityHost.StepSeconds(0.5f);
		MojoModeEffect effect = (MojoModeEffect)UnityEngine.Object.FindObjectOfType(typeof(MojoModeEffect));
		effect.SendMessage("SwitchBG");
		Assert.Equal("mojo", zem.background.GetComponent<Sprite>().GetSpriteUV().name);
		List<Gem> kind = zem.buckets.SelectMany(b => b.GemsOfType(1)).ToList();
		Assert.Equal(3, kind.Count);
		foreach (Gem g in kind)
		{
			UnityHost.ClickWorld(g.transform.position);
			UnityHost.Step(5);
		}
		UnityHost.StepSeconds(2);
		Assert.Equal(10 + 20, ZemFinale.m_scoreThisRound);

		// the next round's deal ends mojo mode
		StepUntil(() => zem.GameState == ZemGameState.SelectBucket, 20);
		Assert.Equal("30", zem.GetComponent<ScoreDisplay>().totalDisplay.display);
		Assert.Equal("normal", zem.background.GetComponent<Sprite>().GetSpriteUV().name);

		// the timer runs out: time's up, then the finale
		StepUntil(() => Application.loadedLevelName == "CE_ZemFinale", 150);
		Assert.Contains("time warning", UnityHost.PlayedAudio);
		Assert.Contains("time over", UnityHost.PlayedAudio);
		UnityHost.StepSeconds(2);
		Assert.True(Game.Shows("Final Score") && Game.Shows("30"));
		Assert.Equal(new[] { "Zed\t12000", "Bea\t4500", "Anna\t250", "Anna\t30", "Cy\t5" }, File.ReadAllLines(Path.Combine(save, "zemScores.txt")));

		Assert.True(UnityHost.ClickButton("Back"));
		StepUntil(() => Application.loadedLevelName == "Title", 5);
		UnityHost.StepSeconds(1);
		Assert.True(Game.Shows("Top Scores") && Game.Shows("Bea") && Game.Shows("4500"));
		Assert.True(Game.Shows("Trophy Bronze") && Game.Shows("Slot Silver") && !Game.Shows("Trophy Silver"));
		Assert.Empty(UnityHost.Errors);
	}

	// The island holding the ZEM machine and the three trophies won.
	static void BuildZemIsland()
	{
		GameScenes.BuildSystems();
		GameObject launch = new GameObject("ZemMachine", typeof(BoxCollider), typeof(LaunchZem));
		launch.transform.localScale = new Vector3(200, 200, 1);
		launch.GetComponent<LaunchZem>().m_levelToLoad = "CE_ZemTheGame";
		for (int level = 1; level <= 3; level++)
		{
			GameObject trophy = new GameObject("Trophy" + level, typeof(MeshRenderer), typeof(TrophyAppearance));
			trophy.GetComponent<TrophyAppearance>().m_trophyLevel = level;
			new GameObject("Glitter", typeof(ParticleEmitter)).transform.parent = trophy.transform;
		}
	}

	static bool[] TrophiesShown()
	{
		return new[] { 1, 2, 3 }.Select(l => GameObject.Find("Trophy" + l).renderer.enabled && GameObject.Find("Trophy" + l).GetComponentInChildren<ParticleEmitter>().emit).ToArray();
	}

	[Fact]
	public void Zem_FromIsland_OneBucketPlaysItsRoundsWithPureImpureSuperScoresAndTrophy()
	{
		string save = StartWithProfile("Anna", null);
		Assert.False(Game.Shows("Play ZEM"));
		UnityHost.RegisterScene("CE_ZemTheGame", () => BuildZemGame(1, 300, 0));
		UnityHost.RegisterScene("CE_ZemIsland", BuildZemIsland);
		UnityHost.RegisterScene("Ascent_NewGame", GameScenes.BuildSystems);
		Assert.True(UnityHost.ClickButton("Play"));
		UnityHost.StepSeconds(3);
		UnityHost.LoadScene("CE_ZemIsland");
		UnityHost.StepSeconds(1);
		Assert.Equal(new[] { false, false, false }, TrophiesShown());

		UnityHost.ClickWorld(GameObject.Find("ZemMachine").transform.position);
		StepUntil(() => Application.loadedLevelName == "CE_ZemTheGame", 5);
		ZemManager zem = ZemManager.instance;

		// the menu button opens the in-game menu, which holds the clock
		UnityHost.StepSeconds(3);
		UnityHost.ClickWorld(GameObject.Find("ZemMenu").transform.position);
		UnityHost.StepSeconds(1);
		Assert.True(Game.Shows("Resume Game"));
		string time = zem.timeDisplay.display;
		UnityHost.StepSeconds(3);
		Assert.Equal(time, zem.timeDisplay.display);
		Assert.True(UnityHost.ClickButton("Resume Game"));

		// all gems fall into the one bucket: each round's three of a kind match by themselves, and three
		// super gems (one from each plain match) make a super match
		List<int> scores = new List<int>();
		for (int i = 0; i < 120 * 60 && ZemFinale.m_scoreThisRound < 225; i++)
		{
			UnityHost.Step();
			if (scores.Count == 0 || scores[scores.Count - 1] != ZemFinale.m_scoreThisRound) scores.Add(ZemFinale.m_scoreThisRound);
		}
		// round 1 pure 10; round 2 impure 5x2; round 3 impure 5x3 then super 50x3; round 4 pure 10x4
		Assert.Equal(new[] { 10, 20, 35, 185, 225 }, scores);
		UnityHost.Step();
		Assert.Contains("TrophyBronze:TrophyBronze", UnityHost.PlayedAnimations);
		Assert.DoesNotContain("TrophySilver:TrophySilver", UnityHost.PlayedAnimations);

		// the back button ends the game: the finale, then back to the island with the bronze trophy
		UnityHost.StepSeconds(2);
		UnityHost.ClickWorld(GameObject.Find("ZemBack").transform.position);
		StepUntil(() => Application.loadedLevelName == "CE_ZemFinale", 5);
		UnityHost.StepSeconds(3);
		Assert.Equal(new[] { "Anna\t225" }, File.ReadAllLines(Path.Combine(save, "zemScores.txt")));
		Assert.Contains("ZemFinale:FinaleBronze", UnityHost.PlayedAnimations.Select(a => "ZemFinale:" + a.Split(':')[1]));
		Assert.True(UnityHost.ClickButton("Back"));
		StepUntil(() => Application.loadedLevelName == "CE_ZemIsland", 5);
		UnityHost.StepSeconds(1);
		Assert.Equal(new[] { true, false, false }, TrophiesShown());
		Assert.Empty(UnityHost.Errors);
	}

	[Fact]
	public void ZemFinale_KeepsTopTenPlusProfilesBelow_TrophiesAtThresholds_UnreadableTableStartsAnew()
	{
		string table = "";
		for (int i = 1; i <= 9; i++) table += "P" + i + "\t" + (10000 - 1000 * i) + "\n";
		table += "Anna\t300\nBob\t100\nZoe\t50\n";
		string save = StartWithProfile("Bob", table);
		Assert.True(UnityHost.ClickButton("Not you?"));
		Assert.True(UnityHost.ClickButton("New Profile"));
		UnityHost.TypeText("Anna");
		Assert.True(UnityHost.ClickButton("Ok"));
		UnityHost.RegisterScene("Ascent_NewGame", GameScenes.BuildSystems);
		Assert.True(UnityHost.ClickButton("Play"));
		UnityHost.StepSeconds(3);
		Assert.Equal("Anna", ProfileManager.CurrentProfile.Name);

		// a round of 4000 goes in at the first score it equals or beats
		ZemFinale.m_scoreThisRound = 4000;
		UnityHost.LoadScene("CE_ZemFinale");
		UnityHost.StepSeconds(3);
		string[] expected = { "P1\t9000", "P2\t8000", "P3\t7000", "P4\t6000", "P5\t5000", "Anna\t4000", "P6\t4000", "P7\t3000", "P8\t2000", "P9\t1000", "Bob\t100" };
		Assert.Equal(expected, File.ReadAllLines(Path.Combine(save, "zemScores.txt")));
		Assert.True(Game.Shows("4000") && Game.Shows("P9") && !Game.Shows("Bob") && !Game.Shows("Zoe"));
		Assert.Contains("FinaleSilver:FinaleSilver", UnityHost.PlayedAnimations);
		Assert.DoesNotContain("FinaleGold:FinaleGold", UnityHost.PlayedAnimations);

		// a table that can't be read is dropped: this round's score starts a new one
		File.WriteAllText(Path.Combine(save, "zemScores.txt"), "Anna 12000\n");
		UnityHost.PlayedAnimations.Clear();
		ZemFinale.m_scoreThisRound = 150;
		UnityHost.LoadScene("CE_ZemFinale");
		UnityHost.StepSeconds(2);
		Assert.Equal(new[] { "Anna\t150" }, File.ReadAllLines(Path.Combine(save, "zemScores.txt")));
		Assert.Contains("Warning: Could not read existing high scores table", UnityHost.Log);
		Assert.DoesNotContain("FinaleBronze:FinaleBronze", UnityHost.PlayedAnimations);
		Assert.Empty(UnityHost.Errors);
	}

	static Texture2D Image(string name)
	{
		Texture2D t = new Texture2D(32, 32);
		t.name = name;
		return t;
	}

	static GUIStyle Style(string name)
	{
		GUIStyle style = new GUIStyle();
		style.name = name;
		return style;
	}

	// Clicks the middle of a GUI rect (GUI space: y down from the top).
	static void ClickGui(Vector2 position, Vector2 size)
	{
		UnityHost.Click(position.x + size.x / 2, Screen.height - position.y - size.y / 2);
		UnityHost.Step();
	}

	static WalkthroughMenu s_menu;

	// The walkthrough button in a location's HUD; the walkthrough's menu and pages are resources.
	static void BuildWalkthrough()
	{
		GameObject blocker = new GameObject("WalkthroughBlocker", typeof(BoxCollider));
		blocker.transform.position = new Vector3(0, 0, -3);
		blocker.transform.localScale = new Vector3(Screen.width, Screen.height, 1);
		GameObject button = new GameObject("WalkthroughButton", typeof(BoxCollider), typeof(Button3D), typeof(Walkthrough));
		button.transform.position = new Vector3(-450, -330, 0);
		button.transform.localScale = new Vector3(80, 80, 1);
		Walkthrough walkthrough = button.GetComponent<Walkthrough>();
		walkthrough.m_blocker = blocker;
		walkthrough.m_background = new GameObject("WalkthroughBackground", typeof(Sprite)).GetComponent<Sprite>();
		walkthrough.m_firstPage = 1;
		walkthrough.m_lastPage = 3;

		WalkthroughMenu m = s_menu = ScriptableObject.CreateInstance<WalkthroughMenu>();
		m.menuBackground = Uv("menu");
		m.pageBackground = Uv("page");
		m.glowImage = Image("Glow");
		m.areaButtonSize = new Vector2(150, 150);
		m.areaButtonHighlightSize = new Vector2(170, 170);
		m.areaButtonPositions = new[] { new Vector2(100, 100), new Vector2(300, 100), new Vector2(500, 100) };
		m.areaButtonPages = new[] { 1, 2, 3 };
		m.areaTitles = new[] { "Walkthrough_Spring", "Walkthrough_Summer", "Walkthrough_Fall" };
		m.navigationButtonSize = new Vector2(100, 100);
		m.navigationLeftPosition = new Vector2(100, 600);
		m.navigationCentrePosition = new Vector2(450, 600);
		m.navigationRightPosition = new Vector2(800, 600);
		m.screenshotSmallSize = new Vector2(200, 150);
		m.screenshotFullSize = new Vector2(800, 600);
		m.screenshotLabelSize = new Vector2(20, 20);
		m.screenshotPositions = new[] { new Vector2(100, 250), new Vector2(400, 250) };
		m.screenshotLabelPositions = new[] { new Vector2(100, 230), new Vector2(400, 230) };
		m.buttonStyle = Style("WalkthroughButton");
		m.textStyle = Style("WalkthroughText");
		m.screenshotSmallStyle = Style("ScreenshotSmall");
		m.screenshotFullStyle = Style("ScreenshotFull");
		UnityHost.RegisterResource("Walkthrough/Menu", m);
		for (int p = 1; p <= 3; p++)
		{
			WalkthroughPage page = ScriptableObject.CreateInstance<WalkthroughPage>();
			page.text = UnityHost.MakeTextAsset("Page " + p, "Walkthrough_Page" + p);
			page.screenshots = new[] { Image("Shot " + p + "A"), Image("Shot " + p + "B") };
			UnityHost.RegisterResource("Walkthrough/Page " + p, page);
		}
	}

	static string GuiKinds() { return string.Join(" ", UnityHost.Gui.Select(c => c.Kind == "Image" ? c.Text : c.Kind)); }

	[Fact]
	public void Walkthrough_OpensAtTheAreaReached_PagesTurn_ScreenshotEnlarges_Closes()
	{
		StartWithProfile("Anna", null);
		Location("Ascent_NewGame", BuildWalkthrough);
		Assert.True(UnityHost.ClickButton("Play"));
		UnityHost.StepSeconds(3);
		StateManager.Set("Hub_Main_SpringDoorOpen", true);
		StateManager.Set("Hub_Main_SummerDoorOpen", true);
		Sprite background = GameObject.Find("WalkthroughBackground").GetComponent<Sprite>();
		Assert.Null(background.GetSpriteUV());

		// opened: the menu, its third area (fall: spring and summer doors are open) glowing
		UnityHost.ClickWorld(GameObject.Find("WalkthroughButton").transform.position);
		UnityHost.Step();
				Assert.True(GameObject.Find("WalkthroughBlocker") != null);
		Assert.Equal("menu", background.GetSpriteUV().name);
		Assert.Equal("Button Button Button Glow Button", GuiKinds());

		// the summer area opens its page; pages turn forward and back
		ClickGui(s_menu.areaButtonPositions[1], s_menu.areaButtonSize);
		Assert.Equal("page", background.GetSpriteUV().name);
		Assert.True(Game.Shows("The Summer Door") && Game.Shows("Free the summer seahorse") && Game.Shows("2 / 3"));
		ClickGui(s_menu.navigationRightPosition, s_menu.navigationButtonSize);
		Assert.True(Game.Shows("The Fall Door") && Game.Shows("frog crown") && Game.Shows("3 / 3"));
		ClickGui(s_menu.navigationLeftPosition, s_menu.navigationButtonSize);
		Assert.True(Game.Shows("2 / 3"));

		// a screenshot enlarges; a click anywhere shrinks it, and only that
		ClickGui(s_menu.screenshotPositions[1], s_menu.screenshotSmallSize);
		Assert.Equal(2, UnityHost.Gui.Count(c => c.Text == "Shot 2B"));
		ClickGui(s_menu.navigationRightPosition, s_menu.navigationButtonSize);
		Assert.Equal(1, UnityHost.Gui.Count(c => c.Text == "Shot 2B"));
		Assert.True(Game.Shows("2 / 3"));

		// past the last page is the menu again; the centre button there closes the walkthrough
		ClickGui(s_menu.navigationRightPosition, s_menu.navigationButtonSize);
		ClickGui(s_menu.navigationRightPosition, s_menu.navigationButtonSize);
		Assert.Equal("menu", background.GetSpriteUV().name);
		ClickGui(s_menu.navigationCentrePosition, s_menu.navigationButtonSize);
		UnityHost.StepSeconds(0.5f);
		Assert.Null(background.GetSpriteUV());
		Assert.True(GameObject.Find("WalkthroughBlocker") == null);
		Assert.Equal("", GuiKinds());
		Assert.Empty(UnityHost.Errors);
	}

	// A hidden-object scene of two objects, both required.
	static void BuildHiddenObjects()
	{
		HiddenObjectScene ho = new GameObject("HiddenObjectScene", typeof(Animation)).AddComponent<HiddenObjectScene>();
		ho.m_hidingAnimation = ho.animation;
		ho.m_hidingAnimation.clip = AnimClip("Hide", 1);
		ho.m_hoFindingSounds = new[] { Clip("found") };
		ho.m_hintPrefab = Prefab("Sparkle");
		string[] names = { "Shell", "Pearl" };
		ho.m_labels = new HiddenObjectLabel[2];
		ho.m_objectStrikeouts = new Sprite[2];
		ho.m_requiredObjects = new HiddenObject[2];
		ho.m_optionalObjects = new HiddenObject[0];
		for (int i = 0; i < 2; i++)
		{
			ho.m_labels[i] = new GameObject("Label" + i, typeof(MeshRenderer)).AddComponent<HiddenObjectLabel>();
			ho.m_objectStrikeouts[i] = new GameObject("Strikeout" + i).AddComponent<Sprite>();
			ho.m_objectStrikeouts[i].m_spriteUV = Uv("strike");
			HiddenObject obj = new GameObject(names[i], typeof(BoxCollider)).AddComponent<HiddenObject>();
			obj.m_name = "HO_" + names[i];
			obj.animation.clip = AnimClip("Zip", 0.5f);
			obj.transform.position = new Vector3(-200 + 400 * i, 0, 0);
			obj.transform.localScale = new Vector3(40, 40, 1);
			ho.m_requiredObjects[i] = obj;
		}
	}

	[Fact]
	public void Cheats_TypedCheatOpensPanel_StateEditorDumpTeleporterAndKeyOneFindsAllObjects()
	{
		string save = StartWithProfile("Anna", null);
		Location("Ascent_NewGame", delegate { });
		Location("Rock_HO", BuildHiddenObjects);
		Assert.True(UnityHost.ClickButton("Play"));
		UnityHost.StepSeconds(3);

		// C-H-E-A-T, keys one at a time; a wrong key on the way starts over
		Cheats.m_cheatsEnabled = false;
		foreach (KeyCode key in new[] { KeyCode.C, KeyCode.H, KeyCode.X, KeyCode.E, KeyCode.A, KeyCode.T, KeyCode.BackQuote })
		{
			UnityHost.PressKey(key);
			UnityHost.Step();
		}
		Assert.False(Cheats.m_cheatsEnabled);
		UnityHost.Step();
		Assert.False(Game.Shows("State Editor"));
		foreach (KeyCode key in new[] { KeyCode.C, KeyCode.H, KeyCode.E, KeyCode.A, KeyCode.T, KeyCode.BackQuote })
		{
			UnityHost.PressKey(key);
			UnityHost.Step();
		}
		Assert.True(Cheats.m_cheatsEnabled);
		UnityHost.Step();
		Assert.True(Game.Shows("State Editor") && Game.Shows("Teleporter"));

		// the state editor, filtered to one variable, sets it with its toggle
		Assert.True(UnityHost.ClickButton("State Editor"));
		UnityHost.TypeText("testBool");
		UnityHost.Step(2);
		Assert.True(Game.Shows("testBool") && !Game.Shows("testInt"));
		UnityHost.SetToggle(1, true);
		UnityHost.Step();
		Assert.True(StateManager.GetBool("testBool"));

		// the state is dumped to a file
		Assert.True(UnityHost.ClickButton("State Loader"));
		UnityHost.TypeText("checkpoint");
		Assert.True(UnityHost.ClickButton("Save"));
		string[] dump = File.ReadAllLines(Path.Combine(save, "checkpoint.dmp"));
		Assert.Contains("testBool\tTrue", dump);
		Assert.Contains("profile_currentLocation\tAscent_NewGame", dump);

		// the teleporter loads a level; key 1 there finds every hidden object
		Assert.True(UnityHost.ClickButton("Teleporter"));
		UnityHost.TypeText("Rock_HO");
		Assert.True(UnityHost.ClickButton("Load Node"));
		UnityHost.StepSeconds(1);
		Assert.Equal("Rock_HO", Application.loadedLevelName);
		StateManager.Set("testBool", false);
		UnityHost.PressKey(KeyCode.Alpha1);
		UnityHost.StepSeconds(4);
		Assert.True(StateManager.GetBool("Rock_HO_FoundObject_0") && StateManager.GetBool("Rock_HO_FoundObject_1"));
		Assert.Contains("HiddenObjectScene:Hide", UnityHost.PlayedAnimations);

		// the dump loads back, and takes the player where it was made
		Assert.True(UnityHost.ClickButton("State Loader"));
		Assert.True(UnityHost.ClickButton("checkpoint.dmp"));
		UnityHost.Step(2);
		Assert.Equal("Ascent_NewGame", Application.loadedLevelName);
		Assert.True(StateManager.GetBool("testBool"));
		Assert.False(StateManager.GetBool("Rock_HO_FoundObject_0"));
		Assert.True(UnityHost.ClickButton("Close Panel"));
		Assert.Empty(UnityHost.Errors);
	}

	// The logo scene: camera, input and the parade on a full-screen quad; its fields are the scene's.
	static void BuildLogoParade()
	{
		GameObject cam = new GameObject("Main Camera", typeof(Camera));
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 0, -10);
		new GameObject("HybridInput", typeof(HybridInput));
		GameObject logo = new GameObject("Logo", typeof(MeshRenderer), typeof(Animation), typeof(BoxCollider));
		logo.transform.localScale = new Vector3(Screen.width, Screen.height, 1);
		logo.animation.clip = AnimClip("LogoFade", 2);
		DynamicLogoParade parade = logo.AddComponent<DynamicLogoParade>();
		SetField(parade, "m_animation", logo.animation);
		SetField(parade, "m_renderer", logo.renderer);
		SetField(parade, "m_nextScene", GameScenes.Title);
	}

	static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
	}

	static int LogoWidth() { return GameObject.Find("Logo").renderer.material.mainTexture.width; }

	[Fact]
	public void LogoParade_ShowsTheDataFolderLogosInTurn_ClickGoesOn_NoLogosGoesStraightOn()
	{
		string data = Path.Combine(Game.NewSaveFolder(), "data");
		foreach (string file in Directory.GetFiles(Game.DataPath, "*", SearchOption.AllDirectories))
		{
			string copy = data + file.Substring(Game.DataPath.Length);
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		Game.Start(data, Game.NewSaveFolder());
		UnityHost.RegisterScene("Logos", BuildLogoParade);

		// no logos: straight on to the title (each title is let settle: its menu's fade-in is static)
		UnityHost.StepSeconds(1);
		UnityHost.LoadScene("Logos");
		UnityHost.Step(3);
		Assert.Equal("Title", Application.loadedLevelName);
		UnityHost.StepSeconds(1);

		// two logos (4 and 8 pixels wide): each shown for its animation, in turn, then the title
		string logos = Path.Combine(data, "TextAssets", "Logos");
		Directory.CreateDirectory(logos);
		File.WriteAllBytes(Path.Combine(logos, "Logo0.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAIAAADwyuo0AAAAEElEQVR4nGP4z8AARwzIHABvqgf5gNwAKAAAAABJRU5ErkJggg=="));
		File.WriteAllBytes(Path.Combine(logos, "Logo1.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAABCAIAAABsYngUAAAADklEQVR4nGP4z8CAFQEAa60H+Z5QfWkAAAAASUVORK5CYII="));
		UnityHost.LoadScene("Logos");
		UnityHost.Step(5);
		Assert.Equal(4, LogoWidth());
		UnityHost.StepSeconds(2);
		Assert.Equal(8, LogoWidth());
		Assert.Equal(2, UnityHost.PlayedAnimations.Count(a => a == "Logo:LogoFade"));
		UnityHost.StepSeconds(2);
		Assert.Equal("Title", Application.loadedLevelName);
		UnityHost.StepSeconds(1);

		// a click during a logo goes on to the title at once
		UnityHost.LoadScene("Logos");
		UnityHost.Step(5);
		Assert.Equal(4, LogoWidth());
		UnityHost.Click(512, 384);
		Assert.Equal("Title", Application.loadedLevelName);
		UnityHost.StepSeconds(1);
		Assert.Empty(UnityHost.Errors);
	}

	[Fact]
	public void VersionDisplay_ShowsTheVersionWhileOptionsAreOpen()
	{
		StartWithProfile("Anna", null);
		Game.Build(delegate { new GameObject("VersionDisplay", typeof(VersionDisplay)); });
		UnityHost.Step();
		string version = Version.ProductName + " - r" + Version.Revision + " (" + Version.Branch + ")";
		Assert.False(Game.Shows(version));
		Assert.True(UnityHost.ClickButton("Options"));
		UnityHost.StepSeconds(1);
		Assert.Contains(UnityHost.Gui, c => c.Kind == "Box" && c.Text == version);
		Assert.True(UnityHost.ClickButton("Ok"));
		UnityHost.StepSeconds(1);
		Assert.False(Game.Shows(version));
		Assert.Empty(UnityHost.Errors);
	}

	static bool SameRotation(Quaternion a, Quaternion b) { return Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) > 0.9999f; }

	static GameObject Thing(string name, float x, float y, params Type[] parts)
	{
		GameObject go = new GameObject(name, parts);
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}

	[Fact]
	public void AmbientEffects_BobSpinSpringFadeScrollFlutterAndEmitOverFrames()
	{
		StartTitle(null);
		SpriteUV[] wings = { Uv("wings0"), Uv("wings1"), Uv("wings2") };
		Game.Build(delegate
		{
			Thing("Bob", 0, 0, typeof(Bob));
			Thing("Spin", 0, 0, typeof(FlatSpin)).GetComponent<FlatSpin>().factor = 90;
			Thing("Spring", 0, 0, typeof(SpringOut)).transform.localScale = new Vector3(2, 3, 1);
			GameObject fade = Thing("Fade", 0, 0, typeof(MeshRenderer), typeof(FadeOutAndDie));
			fade.renderer.material.color = new Color(1, 0.5f, 0.25f, 1);
			fade.GetComponent<FadeOutAndDie>().duration = 2;
			Thing("Scroll", 0, 0, typeof(MeshRenderer), typeof(UVScroller)).GetComponent<UVScroller>().m_bgScrollRate = new Vector2(0.25f, 0.5f);
			Butterfly butterfly = Thing("Butterfly", 0, 0, typeof(Sprite), typeof(Butterfly)).GetComponent<Butterfly>();
			butterfly.m_animation = ScriptableObject.CreateInstance<SpriteSequence>();
			butterfly.m_animation.sprites = wings;
			butterfly.m_initialDelayRandomTime = 1;
			GameObject sparkles = Thing("Sparkles", 300, -200, typeof(MeshFilter), typeof(CustomMeshParticleEmitter));
			Mesh square = new Mesh();
			square.vertices = new[] { new Vector3(-50, -50, 0), new Vector3(-50, 50, 0), new Vector3(50, 50, 0), new Vector3(50, -50, 0) };
			square.triangles = new[] { 0, 1, 2, 0, 2, 3 };
			sparkles.GetComponent<MeshFilter>().sharedMesh = square;
			sparkles.GetComponent<CustomMeshParticleEmitter>().m_meshLink = sparkles.GetComponent<MeshFilter>();
			sparkles.particleEmitter.minEmission = sparkles.particleEmitter.maxEmission = 60;
		});
		UnityHost.Step();
		Assert.True(GameObject.Find("Spring").transform.localScale.x < 0.5f);
		UnityHost.Step(59);
		float t = Time.time;

		// Bob tilts on cosines of the time; FlatSpin turns factor degrees a second
		Assert.True(SameRotation(Quaternion.Euler(Mathf.Cos(t) * 20, Mathf.Cos(t * 2) * 10, Mathf.Cos(t) * 4), GameObject.Find("Bob").transform.localRotation));
		Assert.True(SameRotation(Quaternion.Euler(0, 0, 90), GameObject.Find("Spin").transform.localRotation));
		// SpringOut has grown back to its scale; FadeOutAndDie is half faded, its colour kept
		Assert.Equal(new Vector3(2, 3, 1), GameObject.Find("Spring").transform.localScale);
		Color faded = GameObject.Find("Fade").renderer.material.color;
		Assert.Equal(0.5f, faded.a, 1);
		Assert.Equal(0.25f, faded.b, 3);
		// UVScroller has moved the texture by its rate
		Vector2 offset = GameObject.Find("Scroll").renderer.material.mainTextureOffset;
		Assert.Equal(0.25f, offset.x, 2);
		Assert.Equal(0.5f, offset.y, 2);
		// the mesh emitter has put a second's particles on its mesh
		Particle[] particles = GameObject.Find("Sparkles").particleEmitter.particles;
		Assert.InRange(particles.Length, 58, 60);
		Assert.All(particles, p => Assert.True(p.position.x >= 250 && p.position.x <= 350 && p.position.y >= -250 && p.position.y <= -150));

		// the butterfly has come in from the boundary and flutters: frames at 24 a second, scale in range, moving
		GameObject fly = GameObject.Find("Butterfly");
		Vector3 was = fly.transform.position;
		UnityHost.StepSeconds(0.5f);
		Assert.NotEqual(was, fly.transform.position);
		Assert.Same(wings[Mathf.FloorToInt(Time.time * 24) % 3], fly.GetComponent<Sprite>().GetSpriteUV());
		Assert.InRange(fly.transform.localScale.x, 0.16f, 0.5f);

		// faded out, the object is gone
		UnityHost.StepSeconds(1);
		Assert.True(GameObject.Find("Fade") == null);
		Assert.Empty(UnityHost.Errors);
	}

	static SubtitledAudio Subtitle(string key, float seconds)
	{
		SubtitledAudio sub = ScriptableObject.CreateInstance<SubtitledAudio>();
		SubtitleLine line = new SubtitleLine();
		line.text = key;
		line.endTime = seconds;
		sub.lines = new[] { line };
		return sub;
	}

	static Subtitles SubtitlesDisplay()
	{
		Subtitles subtitles = new GameObject("Subtitles").AddComponent<Subtitles>();
		subtitles.m_subtitleTransitionTime = 0.1f;
		subtitles.m_characters = new SubtitleCharacter[0];
		subtitles.m_subtitleBacking = new GameObject("SubtitleBacking", typeof(MeshRenderer));
		subtitles.m_portraitSprite = new GameObject("Portrait").AddComponent<Sprite>();
		return subtitles;
	}

	[Fact]
	public void AmbientEffects_SpriteAnimationLightningByStateTauntsAndEndGameReset()
	{
		StartWithProfile("Anna", null);
		Location("Ascent_NewGame", delegate
		{
			SpriteAnimation anim = new GameObject("Jellyfish", typeof(PlaySpriteAnimation)).AddComponent<SpriteAnimation>();
			anim.m_sequence = ScriptableObject.CreateInstance<SpriteSequence>();
			anim.m_sequence.sprites = new[] { Uv("jelly0"), Uv("jelly1"), Uv("jelly2") };
			anim.m_secondsPerFrame = 0.2f;
			anim.GetComponent<PlaySpriteAnimation>().m_animation = anim;

			HubLightningAnimation lightning = new GameObject("Lightning", typeof(Animation)).AddComponent<HubLightningAnimation>();
			lightning.m_minTimeBetween = lightning.m_maxTimeBetween = 1;
			lightning.m_animations = new[] { AnimClip("Winter", 0.5f), AnimClip("Spring", 0.5f), AnimClip("Summer", 0.5f), AnimClip("Fall", 0.5f) };
			lightning.m_sounds = new[] { Clip("thunder") };

			SubtitlesDisplay();
			PandoraTauntManager taunts = new GameObject("PandoraTaunts").AddComponent<PandoraTauntManager>();
			taunts.m_stateVar = "Portals_PandoraTauntCount";
			taunts.m_taunts = new[] { Subtitle("Pandora_Taunt0", 1), Subtitle("Pandora_Taunt1", 1) };
			ActionQueue queue = new GameObject("WrongPortal").AddComponent<ActionQueue>();
			queue.m_actions = new global::Action[0];
			queue.AddAction(typeof(PandoraTauntAction));
			new GameObject("LocalSprites", typeof(LocalSprites));
		});
		Assert.True(UnityHost.ClickButton("Play"));
		UnityHost.StepSeconds(2);

		// PlaySpriteAnimation, told to, plays the frames in turn and stays on the last
		Sprite jelly = GameObject.Find("Jellyfish").GetComponent<Sprite>();
		GameObject.Find("Jellyfish").SendMessage("PlayAnimation");
		Assert.Equal("jelly0", jelly.GetSpriteUV().name);
		UnityHost.StepSeconds(0.3f);
		Assert.Equal("jelly1", jelly.GetSpriteUV().name);
		UnityHost.StepSeconds(1);
		Assert.Equal("jelly2", jelly.GetSpriteUV().name);

		// the hub's lightning: with the fall door unchained only the fall bolt; with winter's, none
		StateManager.Set("Hub_Main_FallUnchained", true);
		UnityHost.PlayedAnimations.Clear();
		UnityHost.StepSeconds(3);
		Assert.NotEmpty(UnityHost.PlayedAnimations);
		Assert.All(UnityHost.PlayedAnimations, a => Assert.Equal("Lightning:Fall", a));
		Assert.Contains("thunder", UnityHost.PlayedAudio);
		StateManager.Set("Hub_Main_WinterUnchained", true);
		UnityHost.StepSeconds(1.6f);
		UnityHost.PlayedAnimations.Clear();
		UnityHost.StepSeconds(3);
		Assert.Empty(UnityHost.PlayedAnimations);

		// each wrong portal plays Pandora's next taunt
		ActionQueue wrongPortal = GameObject.Find("WrongPortal").GetComponent<ActionQueue>();
		wrongPortal.StartActionQueue();
		UnityHost.StepSeconds(0.5f);
		Assert.True(Game.Shows("Wrong door, little sister."));
		UnityHost.StepSeconds(1);
		wrongPortal.StartActionQueue();
		UnityHost.StepSeconds(0.5f);
		Assert.True(Game.Shows("Lost again, Anna?"));
		Assert.Equal(2, StateManager.GetInt("Portals_PandoraTauntCount"));
		UnityHost.StepSeconds(1);
		Assert.False(Subtitles.IsPlaying());

		// the end-game scene resets the book: hidden, no challenge; LocalSprites is kept over loads
		Book.CurrentChallenge = ChallengeGraph.Root;
		Location("Finale_End", delegate
		{
			Book book = new GameObject("Book").AddComponent<Book>();
			book.m_journalPageData = new JournalPage[0];
			book.m_mapBubble = new GameObject("MapBubble").AddComponent<Sprite>();
			new GameObject("EndGameResetter", typeof(EndGameResetter));
		});
		UnityHost.LoadScene("Finale_End");
		Assert.True(GameObject.Find("Book") != null);
		UnityHost.Step(2);
		Assert.Null(Book.CurrentChallenge);
		Assert.True(GameObject.Find("Book") == null);
		Assert.True(GameObject.Find("LocalSprites") != null);
		Assert.Empty(UnityHost.Errors);
	}

	// A developer harness scene: camera, input, state, lockout, fader, fanfare and local text in development
	// mode, without the system GUI; build adds the testers.
	static void Harness(string name, System.Action build)
	{
		UnityHost.RegisterScene(name, delegate
		{
			GameObject cam = new GameObject("Main Camera", typeof(Camera));
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0, 0, -10);
			LocalText local = new GameObject("LocalText").AddComponent<LocalText>();
			local.m_keysFile = GameScenes.DataText(GameScenes.LocalKeysFile);
			local.m_mode = LocalizationMode.Development;
			new GameObject("StateManager", typeof(StateManager));
			new GameObject("HybridInput", typeof(HybridInput));
			new GameObject("SkippableLockout", typeof(SkippableLockout)).layer = 2;
			new GameObject("FullscreenFader", typeof(FullscreenFader)).transform.position = new Vector3(0, 0, -5);
			new GameObject("CompletionFanfare", typeof(CompletionFanfare)).GetComponent<CompletionFanfare>().m_soundEffect = Clip("fanfare");
			build();
		});
		UnityHost.LoadScene(name);
		UnityHost.Step(2);
	}

	[Fact]
	public void Testers_ProfilesStateQueueDagInventoryAndFanfareButtons()
	{
		StartTitle(null);

		// profiles: create two, choose one, set and save its state, delete the other
		Harness("ProfileHarness", delegate { new GameObject("ProfileTester", typeof(ProfileTester)); });
		foreach (string name in new[] { "Zed", "Amy" })
		{
			UnityHost.TypeText(name);
			Assert.True(UnityHost.ClickButton("Create Profile"));
		}
		Assert.Equal(new[] { "Amy", "Zed" }, ProfileManager.Profiles.Select(pr => pr.Name));
		Assert.True(UnityHost.ClickButton("Zed"));
		UnityHost.Step();
		Assert.Equal("Zed", ProfileManager.CurrentProfile.Name);
		Assert.True(UnityHost.ClickButton("SET"));
		Assert.Equal("Zed", StateManager.GetString("testString"));
		Assert.True(UnityHost.ClickButton("SAVE"));
		Assert.Contains("testString\tZed", File.ReadAllLines(Path.Combine(ProfileManager.ProfilesPath, "Zed", "vars.txt")));
		Assert.True(UnityHost.ClickButton("DELETE"));
		Assert.Equal(new[] { "Zed" }, ProfileManager.Profiles.Select(pr => pr.Name));

		// a queue, a challenge graph, inventory flags, the fanfare
		Harness("GameHarness", delegate
		{
			ActionQueue queue = new GameObject("Launched").AddComponent<ActionQueue>();
			queue.m_actions = new global::Action[0];
			((PlaySoundAction)queue.AddAction(typeof(PlaySoundAction))).m_soundClip = Clip("queue chime");
			new GameObject("AQTester").AddComponent<AQTester>().m_launched = queue;
			new GameObject("DagTester").AddComponent<DagTester>().dag = UnityHost.MakeTextAsset("dag", "begin\tHarness_Screwdriver\nc\tgotScrewdriver\nend\nbegin\tHarness_Door\nr\tHarness_Screwdriver\nc\tdoorOpen\nend\n");
			new GameObject("InvTester", typeof(InvTester));
			new GameObject("CompTest", typeof(CompTest));
		});
		Assert.True(UnityHost.ClickButton("Hit it."));
		Assert.Contains("queue chime", UnityHost.PlayedAudio);
		Assert.Equal("Harness_Screwdriver", ChallengeGraph.Root.Name);
		Assert.False(ChallengeGraph.Root.Complete);
		foreach (string flag in new[] { "gotScrewdriver", "gotAnotherScrewdriver", "doorOpen" }) Assert.True(UnityHost.ClickButton(flag));
		Assert.True(StateManager.GetBool("gotScrewdriver") && StateManager.GetBool("gotAnotherScrewdriver") && StateManager.GetBool("doorOpen"));
		Assert.True(ChallengeGraph.Root.Complete && ChallengeGraph.Root.Children[0].Complete);
		Assert.True(UnityHost.ClickButton("You did it!"));
		Assert.Contains("fanfare", UnityHost.PlayedAudio);

		// the state harness loads its own definitions; its buttons flip a bool and an int
		Harness("StateHarness", delegate
		{
			TextAsset vars = UnityHost.MakeTextAsset("vars", "testBool\tBOOL\ntestInt\tINT\n");
			new GameObject("SMTester").AddComponent<SMTester>().m_stateVars = vars;
			new GameObject("AppearanceTester").AddComponent<AppearanceTester>().stateVars = vars;
		});
		Assert.False(StateManager.Contains("doorOpen"));
		Assert.True(UnityHost.ClickButton("SET BOOL TRUE"));
		Assert.True(UnityHost.ClickButton("SET INT 1"));
		Assert.True(StateManager.GetBool("testBool"));
		Assert.Equal(1, StateManager.GetInt("testInt"));
		Assert.True(UnityHost.ClickButton("SET BOOL FALSE"));
		Assert.False(StateManager.GetBool("testBool"));
		Assert.Empty(UnityHost.Errors);
	}

	[Fact]
	public void Testers_LocalTextSubtitlesThaumometerCrossfadeAndFadar()
	{
		StartTitle(null);
		Harness("TextHarness", delegate
		{
			GameObject popupPrefab = Prefab(" PopupMessageDisplay", typeof(MeshCollider));
			PopupMessageDisplay popup = popupPrefab.AddComponent<PopupMessageDisplay>();
			popup.text = popupPrefab.AddComponent<OnGUITextImage>();
			popup.text.m_style = new GUIStyle();
			popup.m_backdropSprite = popup.m_continueSprite = new GameObject("PopupBackdrop").AddComponent<Sprite>();
			popup.m_emitters = new ParticleEmitter[0];
			UnityEngine.Object.Instantiate(popupPrefab);
			SubtitlesDisplay();

			LocalTextTester tester = new GameObject("LocalTextTester").AddComponent<LocalTextTester>();
			tester.m_popups = new[] { "Walkthrough_Page1", "Walkthrough_Page2" }.Select(key => { PopupMessage pm = ScriptableObject.CreateInstance<PopupMessage>(); pm.key = key; return pm; }).ToArray();
			tester.m_subtitles = new[] { Subtitle("Pandora_Taunt0", 2) };
			HOSceneKeys keys = new HOSceneKeys();
			keys.keys = new[] { "HO_Shell", "HO_Pearl", "HO_Shell" };
			tester.m_hoKeys = new[] { keys };
			tester.m_hoLabel = new GameObject("HOLabel", typeof(MeshRenderer)).AddComponent<HiddenObjectLabel>();
			new GameObject("SubsTester").AddComponent<SubsTester>().sub = Subtitle("Pandora_Taunt1", 2);

			Thaumometer thaum = new GameObject("Thaumometer").AddComponent<Thaumometer>();
			thaum.m_fullSprite = new GameObject("Juice").AddComponent<Sprite>();
			thaum.m_emptySprite = new GameObject("Glass").AddComponent<Sprite>();
			thaum.m_emptySprite.m_spriteUV = Uv("glass");
			thaum.m_particleEmitter = thaum.m_filledUpParticles = new GameObject("Bubbles").AddComponent<ParticleEmitter>();
			thaum.m_tutorialShownVar = "Thaum_TutorialShown";
			thaum.m_fullTutorialVars = new string[0];
			thaum.m_thaumSlideTime = 0.5f;
			thaum.m_timeBetweenHits = 0.2f;
			thaum.m_cometEffect = Prefab("Comet", typeof(ParticleEmitter), typeof(Comet)).GetComponent<Comet>();
			thaum.m_cometEffect.m_soundEffect = Clip("whoosh");
			StageData stage = new StageData();
			stage.thaumBools = new[] { "Ascent_Fairy_1", "Ascent_Fairy_2", "Stage1_MacGuffin_1", "Stage1_MacGuffin_2", "Stage1_ShowMacGuffins" };
			stage.macguffinBools = new string[0];
			stage.stageEndingBool = stage.showMacguffinCounterBool = string.Empty;
			new GameObject("StageData").AddComponent<StageDataManager>().m_stageData = new[] { stage };
			new GameObject("ThaumTest", typeof(ThaumTest));

			Sprite crossfade = new GameObject("Crossfade", typeof(CrossfadeTest)).AddComponent<Sprite>();
			crossfade.m_spriteUV = Uv("before");
			crossfade.GetComponent<CrossfadeTest>().targetSprite = Uv("after");
			new GameObject("Fadar", typeof(GUITexture), typeof(Fadar));
		});

		// popups: a button each, in its own words; Next shows the next
		Assert.True(UnityHost.ClickButton("Give the dolphin its medallion to open the spring door."));
		UnityHost.Step();
		Assert.True(Game.Shows("Label: Give the dolphin its medallion"));
		Assert.True(UnityHost.ClickButton("Next"));
		UnityHost.Step();
		Assert.True(Game.Shows("Label: Free the summer seahorse"));
		// subtitles: the line shows as a subtitle; SubsTester's talk button plays its own
		Assert.True(UnityHost.ClickButton("Subtitles"));
		Assert.True(UnityHost.ClickButton("Wrong door, little sister."));
		UnityHost.StepSeconds(0.5f);
		Assert.True(Game.Shows("Label: Wrong door, little sister."));
		Assert.True(UnityHost.ClickButton("talk"));
		UnityHost.StepSeconds(0.5f);
		Assert.True(Game.Shows("Label: Lost again, Anna?"));
		// objects: one button a name; the label counts it
		Assert.True(UnityHost.ClickButton("Objects"));
		Assert.True(UnityHost.ClickButton("Shell"));
		Assert.Equal("Shell x 2", GameObject.Find("HOLabel").GetComponent<TextMesh>().text);
		Assert.True(UnityHost.ClickButton("Hide"));
		UnityHost.Step();
		Assert.False(UnityHost.HasButton("Objects"));
		Assert.True(UnityHost.ClickButton("Show"));
		Assert.True(UnityHost.ClickButton("Fullscreen"));
		Assert.True(Screen.fullScreen);

		// the thaumometer takes five comets and fills
		Assert.True(UnityHost.ClickButton("Hit it!"));
		UnityHost.StepSeconds(4);
		Assert.True(StateManager.GetBool("Thaum_TutorialShown"));
		Assert.Equal(5, UnityHost.PlayedAudio.Count(a => a == "whoosh"));
		Assert.Equal(1f, Thaumometer.CurrentLevel, 3);

		// a click crossfades the sprite to its target over 3 s; the next click removes the sprite
		Sprite sprite = GameObject.Find("Crossfade").GetComponent<Sprite>();
		UnityHost.Click(700, 300);
		UnityHost.StepSeconds(1.5f);
		Assert.Equal("after", sprite.GetSpriteUV().name);
		Assert.Equal(0.5f, sprite.renderer.material.color.a, 1);
		UnityHost.Click(700, 300);
		Assert.Null(GameObject.Find("Crossfade").GetComponent<Sprite>());

		// a touch makes Fadar render the camera into a texture and fade it out over a second
		Touch touch = new Touch();
		touch.phase = TouchPhase.Began;
		UnityHost.SetTouches(touch);
		UnityHost.Step();
		UnityHost.SetTouches();
		UnityHost.StepSeconds(0.5f);
		GUITexture fadar = GameObject.Find("Fadar").guiTexture;
		Assert.Same(Camera.main.targetTexture, fadar.texture);
		Assert.InRange(fadar.color.a, 0.2f, 0.3f);
		UnityHost.StepSeconds(1);
		Assert.True(fadar.texture == null);

		Assert.False(Subtitles.IsPlaying());
		Assert.True(UnityHost.ClickButton("Exit"));
		Assert.True(UnityHost.QuitRequested);
		Assert.Empty(UnityHost.Errors);
	}
}
