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
	static void Button(string text) { Assert.True(UnityHost.ClickButton(text), text); }

	static void Wait(float seconds) { UnityHost.StepSeconds(seconds); }

	static GameObject Find(string name) { return GameObject.Find(name); }

	// every text is shown in the last GUI pass
	static void Shown(params string[] texts) { foreach (string t in texts) Assert.True(Game.Shows(t), t); }

	static void StepUntil(Func<bool> done, float maxSeconds)
	{
		// maxSeconds becomes a step count at 60 a second, so 5 allows at most 300 steps. The final
		// assert checks done again, so a timeout fails the test here and not later.
		for (int i = 0; i < maxSeconds * 60 && !done(); i++) UnityHost.Step();
		Assert.True(done());
	}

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
		Animation a = Add<Animation>(name);
		a.clip = AnimClip(name, length);
		return a;
	}

	static T Add<T>(string name) where T : Component { return new GameObject(name).AddComponent<T>(); }

	static GameObject Go(string name, float x, float y, params Type[] parts)
	{
		GameObject go = new GameObject(name, parts);
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}

	static GameObject Prefab(string name, params Type[] parts) { return UnityHost.MakePrefab(new GameObject(name, parts)); }

	static SpriteUV Uv(string name)
	{
		SpriteUV uv = ScriptableObject.CreateInstance<SpriteUV>();
		uv.name = name;
		uv.size = new Vector2(100, 100);
		return uv;
	}

	static Texture2D Image(string name)
	{
		Texture2D t = new Texture2D(32, 32);
		t.name = name;
		return t;
	}

	// A location: the systems, its node and the cheats, and what build adds.
	static void Location(string name, System.Action build)
	{
		// The systems come first, then the node and cheats, then the location's own objects from
		// build.
		UnityHost.RegisterScene(name, delegate
		{
			GameScenes.BuildSystems();
			new GameObject("Node", typeof(Node));
			new GameObject("Cheats", typeof(Cheats));
			build();
		});
	}

	// The title with a new profile (on a table of ZEM scores if given); Play leads to Ascent_NewGame, built by start.
	static string StartWithProfile(string name, string zemScores, System.Action start)
	{
		string save = Game.NewSaveFolder();
		// A scores file is written only when a table is given. Null leaves the profile with no ZEM
		// score.
		if (zemScores != null) File.WriteAllText(Path.Combine(save, "zemScores.txt"), zemScores);
		Game.StartTitle(save);
		UnityHost.TypeText(name);
		Button("Ok");
		Wait(1);
		Location("Ascent_NewGame", start);
		// These are the default ZEM scenes: three buckets, 30 seconds, a pure mojo bonus of 1. A
		// test may register its own over them.
		UnityHost.RegisterScene("CE_ZemTheGame", () => BuildZemGame(3, 30, 1));
		UnityHost.RegisterScene("CE_ZemFinale", BuildZemFinale);
		return save;
	}

	static void Play()
	{
		Button("Play");
		StepUntil(() => Application.loadedLevelName == "Ascent_NewGame", 3);
	}

	static SubtitledAudio Subtitle(string key, float seconds)
	{
		SubtitledAudio sub = ScriptableObject.CreateInstance<SubtitledAudio>();
		sub.lines = new[] { new SubtitleLine() };
		sub.lines[0].text = key;
		sub.lines[0].endTime = seconds;
		return sub;
	}

	static void SubtitlesDisplay()
	{
		Subtitles subtitles = Add<Subtitles>("Subtitles");
		subtitles.m_subtitleTransitionTime = 0.1f;
		subtitles.m_characters = new SubtitleCharacter[0];
		subtitles.m_subtitleBacking = new GameObject("SubtitleBacking", typeof(MeshRenderer));
		subtitles.m_portraitSprite = Add<Sprite>("Portrait");
	}

	// ZEM
	// ---

	static Number3D Number(string name)
	{
		Number3D n = Add<Number3D>(name);
		n.plackardMesh = Prefab("Plackard", typeof(MeshRenderer)).transform;
		n.initialDisplay = "0";
		return n;
	}

	static Bucket MakeBucket(string name, float x, float y)
	{
		GameObject go = Go(name, x, y, typeof(BoxCollider));
		go.GetComponent<BoxCollider>().size = new Vector3(160, 160, 1);
		return go.AddComponent<Bucket>();
	}

	// The game: buckets round a central one, a gem prefab a type (4: the super gem), the clock, score, mojo
	// meter, banner and effects, tutorial, and the back and menu buttons.
	static void BuildZemGame(int bucketCount, float timeLimit, float pureMojoBonus)
	{
		GameScenes.BuildSystems();
		BackgroundSwitcher background = Go("Background", 0, 0, typeof(Sprite)).AddComponent<BackgroundSwitcher>();
		background.m_normalUV = background.GetComponent<Sprite>().m_spriteUV = Uv("normal");
		background.m_mojoUV = Uv("mojo");

		SpecialFX fx = Add<SpecialFX>("SpecialFX");
		fx.pureEffect = fx.superEffect = Prefab("MatchEffect");
		fx.mojoModeEffect = Prefab("MojoModeEffect", typeof(MojoModeEffect)).GetComponent<MojoModeEffect>();
		fx.background = background;
		fx.pureMatchSfx = Clip("pure match");
		fx.timeWarningSfx = Clip("time warning");
		fx.timeOverSfx = Clip("time over");
		fx.banner = Go("Banner", 0, 0, typeof(MeshRenderer)).AddComponent<BannerDisplay>();
		fx.banner.m_animationRoot = Anim("BannerAnimation", 1);
		// All banner animations share the one 1-second clip.
		fx.banner.readyAnim = fx.banner.goAnim = fx.banner.levelUpAnim = fx.banner.timesUpAnim = fx.banner.m_animationRoot.clip;
		fx.banner.m_additiveVersion = Go("BannerAdd", 0, 0, typeof(MeshRenderer));

		ZemManager zem = Add<ZemManager>("ZemManager");
		zem.centralBucket = MakeBucket("Central", 0, -150);
		zem.buckets = new Bucket[bucketCount];
		// Three buckets sit at x -300, 0 and 300 on y 150, above the central bucket at (0, -150).
		for (int i = 0; i < bucketCount; i++) zem.buckets[i] = MakeBucket("Bucket" + i, -300 + 300 * i, 150);
		zem.gemPrefabs = new Gem[5];
		for (int t = 0; t < 5; t++)
		{
			GameObject gem = Prefab("Gem" + t, typeof(Mover), typeof(BoxCollider));
			gem.GetComponent<BoxCollider>().size = new Vector3(36, 36, 1);
			(zem.gemPrefabs[t] = gem.AddComponent<Gem>()).type = t;
			new GameObject("Sparkles", typeof(ParticleEmitter), typeof(ParticleRenderer)).transform.parent = gem.transform;
			UnityHost.MakePrefab(gem);
		}
		zem.numTriples = 1;
		zem.indicator = Add<Indicator>("Indicator");
		// All four indicator graphics share one object.
		zem.indicator.arrowGraphic = zem.indicator.bucketGlow = zem.indicator.bigBucketGlow = zem.indicator.pipGlow = new GameObject("Glow");
		zem.mojoMeter = Go("MojoMeter", 0, 0, typeof(MeshRenderer)).AddComponent<MojoMeterDisplay>();
		zem.mojoSelectorPrefab = Prefab("MojoSelector").transform;
		zem.mojoDecayRate = 0.01f;
		zem.mojoActiveTime = 20;
		zem.pureMojoBonus = pureMojoBonus;
		zem.timeLimit = timeLimit;
		zem.timeGainedPerLevel = 5;
		zem.timeDisplay = Number("Time");
		zem.timeLowSounds = new AudioClip[4];
		zem.moveSounds = new AudioClip[1];
		zem.background = background;
		zem.m_trophyAnimations = new[] { Anim("TrophyBronze", 1), Anim("TrophySilver", 1), Anim("TrophyGold", 1) };
		zem.timeAddedAnimation = Anim("TimeAdded", 1);
		ScoreDisplay score = zem.GetComponent<ScoreDisplay>();
		score.totalDisplay = Number("Total");
		score.countingDisplay = Number("Counting");
		score.prizePrefab = score.penaltyPrefab = Number("Prize");
		UnityHost.MakePrefab(score.prizePrefab.gameObject);
		score.countSpeed = 2;

		ZemTutorial tutorial = Add<ZemTutorial>("Tutorial");
		tutorial.bucketPlacard = new GameObject("BucketPlacard");
		tutorial.gemPlacard = tutorial.dealPlacard = new GameObject("GemPlacard");
		// Both placards start hidden. A placard seen later was shown by the tutorial.
		tutorial.bucketPlacard.active = tutorial.gemPlacard.active = false;
		Go("ZemBack", 450, -330, typeof(BoxCollider), typeof(ZemBackButton)).transform.localScale = new Vector3(100, 60, 1);
		Go("ZemMenu", -450, -330, typeof(BoxCollider), typeof(ZemMenuButton)).transform.localScale = new Vector3(100, 60, 1);
	}

	static void BuildZemFinale()
	{
		GameScenes.BuildSystems();
		ZemFinale finale = Add<ZemFinale>("ZemFinale");
		finale.m_guiSkin = ScriptableObject.CreateInstance<GUISkin>();
		finale.m_trophyAnimations = new[] { Anim("FinaleBronze", 1), Anim("FinaleSilver", 1), Anim("FinaleGold", 1) };
	}

	// One move: deal a gem from the centre, else move a lone gem (onto a pair if it can), else a stack.
	static void Move(ZemManager zem)
	{
		Bucket pick = null;
		// A bucket with one gem is picked, and a later lone bucket whose next bucket holds a pair
		// takes over. If no bucket has exactly one gem, the first bucket with more than one is
		// clicked. First throws if there is none.
		foreach (Bucket b in zem.buckets) if (b.Gems.Count == 1 && (pick == null || b.nextBucket.Gems.Count == 2)) pick = b;
		if (zem.GameState == ZemGameState.SelectGem) UnityHost.ClickWorld(zem.centralBucket.Gems[0].transform.position);
		else UnityHost.ClickWorld((pick ?? zem.buckets.First(b => b.Gems.Count > 1)).transform.position);
		Wait(0.5f);
	}

	static string ZemScores(string save) { return string.Join(" ", File.ReadAllLines(Path.Combine(save, "zemScores.txt"))).Replace('\t', ':'); }

	[Fact]
	public void Zem_FromTitle_MatchMojoModeClockFinaleTableAndBack_VersionInOptions()
	{
		// ten others above Anna's 250, one below
		string table = "";
		// This gives P1 10000 down to P10 1000; i = 3 gives P3 at 8000. Anna's 250 sits below all
		// ten and Zoe's 5 below her.
		for (int i = 1; i <= 10; i++) table += "P" + i + "\t" + (11000 - 1000 * i) + "\n";
		string save = StartWithProfile("Anna", table + "Anna\t250\nZoe\t5\n", delegate { });
		Shown("Top Scores", "P3", "8000");
		Assert.False(Game.Shows("P4"));

		// the title's VersionDisplay shows the version while the options are open
		string version = Version.ProductName + " - r" + Version.Revision + " (" + Version.Branch + ")";
		Button("Options");
		Wait(1);
		Assert.Contains(UnityHost.Gui, c => c.Kind == "Box" && c.Text == version);
		Button("Ok");
		Wait(1);
		Assert.False(Game.Shows(version));

		Button("Play ZEM");
		StepUntil(() => Application.loadedLevelName == "CE_ZemTheGame", 5);
		ZemManager zem = ZemManager.instance;
		StepUntil(() => zem.GameState == ZemGameState.SelectBucket, 5);
		Wait(2);
		// GameObject.Find returns only active objects. The tutorial must have activated the
		// placard, which starts inactive.
		Assert.True(Find("BucketPlacard") != null);

		// gems of a kind, moved by clicks until three meet in a bucket: a pure match in round 1
		for (int i = 0; i < 10 && ZemFinale.m_scoreThisRound == 0; i++) Move(zem);
		Assert.Equal(10, ZemFinale.m_scoreThisRound);
		Wait(1.5f);
		Assert.Contains("pure match", UnityHost.PlayedAudio);

		// the pure bonus fills the mojo meter: mojo mode once the next round is dealt (its animation switches
		// the background); any three gems of a kind then match, at round 2's score
		StepUntil(() => zem.GameState == ZemGameState.MojoMode, 20);
		Wait(0.5f);
		((MojoModeEffect)UnityEngine.Object.FindObjectOfType(typeof(MojoModeEffect))).SendMessage("SwitchBG");
		Assert.Equal("mojo", zem.background.GetComponent<Sprite>().GetSpriteUV().name);
		// Exactly three gems of type 1 must be in the buckets for the mojo match below.
		List<Gem> kind = zem.buckets.SelectMany(b => b.GemsOfType(1)).ToList();
		Assert.Equal(3, kind.Count);
		foreach (Gem g in kind)
		{
			UnityHost.ClickWorld(g.transform.position);
			// Five steps between clicks let each selection register before the next.
			UnityHost.Step(5);
		}
		Wait(2);
		// A mojo match in round 2 scores 20 on top of round 1's 10.
		Assert.Equal(10 + 20, ZemFinale.m_scoreThisRound);

		// the next round's deal ends mojo mode
		StepUntil(() => zem.GameState == ZemGameState.SelectBucket, 20);
		Assert.Equal("30", zem.GetComponent<ScoreDisplay>().totalDisplay.display);
		Assert.Equal("normal", zem.background.GetComponent<Sprite>().GetSpriteUV().name);

		// the clock runs out: the finale shows the score; the table keeps the top ten and, below them, each
		// profile's best (Anna's 250, not this 30), no one else's
		StepUntil(() => Application.loadedLevelName == "CE_ZemFinale", 150);
		Assert.Contains("time warning", UnityHost.PlayedAudio);
		Assert.Contains("time over", UnityHost.PlayedAudio);
		Wait(2);
		Shown("Final Score", "30", "P10");
		Assert.False(Game.Shows("Anna"));
		// ZemScores turns tabs into colons and lines into spaces. The ten rows stay, Anna keeps
		// 250 over this round's 30, and Zoe has no profile, so she is dropped.
		Assert.Equal(table.Replace('\t', ':').Replace('\n', ' ') + "Anna:250", ZemScores(save));

		// back at the title: the top three and Anna's bronze trophy (250)
		Button("Back");
		StepUntil(() => Application.loadedLevelName == "Title", 5);
		Wait(1);
		// Only the top three are listed, so P2's 9000 shows. Anna's best of 250 earns bronze, and
		// the silver slot stays empty.
		Shown("Top Scores", "P2", "9000", "Trophy Bronze", "Slot Silver");
		Assert.False(Game.Shows("Trophy Silver"));
		Assert.Empty(UnityHost.Errors);
	}

	// The island of the ZEM machine and its three trophies.
	static void BuildZemIsland()
	{
		GameObject machine = Go("ZemMachine", 0, 0, typeof(BoxCollider), typeof(LaunchZem));
		machine.transform.localScale = new Vector3(200, 200, 1);
		machine.GetComponent<LaunchZem>().m_levelToLoad = "CE_ZemTheGame";
		for (int level = 1; level <= 3; level++)
		{
			GameObject trophy = Go("Trophy" + level, 0, 300, typeof(MeshRenderer), typeof(TrophyAppearance));
			trophy.GetComponent<TrophyAppearance>().m_trophyLevel = level;
			new GameObject("Glitter", typeof(ParticleEmitter)).transform.parent = trophy.transform;
		}
	}

	static bool[] TrophiesShown()
	{
		// A trophy counts as shown only when its renderer is on and its glitter is emitting.
		return new[] { 1, 2, 3 }.Select(l => Find("Trophy" + l).renderer.enabled && Find("Trophy" + l).GetComponentInChildren<ParticleEmitter>().emit).ToArray();
	}

	[Fact]
	public void Zem_FromIsland_OneBucketPlaysPureImpureAndSuperMatchesByRound_BackToIsland()
	{
		// no score yet: no ZEM at the title; the player goes to the island
		string save = StartWithProfile("Anna", null, delegate { });
		Assert.False(Game.Shows("Play ZEM"));
		// This registration replaces the default one in StartWithProfile. It gives one bucket, 300
		// seconds and no pure mojo bonus, so mojo mode never starts.
		UnityHost.RegisterScene("CE_ZemTheGame", () => BuildZemGame(1, 300, 0));
		Location("CE_ZemIsland", BuildZemIsland);
		Play();
		UnityHost.LoadScene("CE_ZemIsland");
		Wait(1);
		// With no ZEM score, no trophy shows.
		Assert.Equal(new[] { false, false, false }, TrophiesShown());
		// The ZEM machine's 200-unit collider is centred at the origin.
		UnityHost.ClickWorld(Vector3.zero);
		StepUntil(() => Application.loadedLevelName == "CE_ZemTheGame", 5);
		ZemManager zem = ZemManager.instance;

		// the menu button opens the in-game menu, which holds the clock
		Wait(3);
		UnityHost.ClickWorld(Find("ZemMenu").transform.position);
		Wait(1);
		string time = zem.timeDisplay.display;
		Wait(3);
		// The clock must not move while the in-game menu is open.
		Assert.Equal(time, zem.timeDisplay.display);
		Button("Resume Game");

		// all gems fall into the one bucket: each round's three of a kind match by themselves, and the super
		// gems of three plain matches make a super match
		List<int> scores = new List<int>();
		// The loop is capped at 120 seconds of steps and stops once the score reaches 225. Each
		// change of score is recorded once.
		for (int i = 0; i < 120 * 60 && ZemFinale.m_scoreThisRound < 225; i++)
		{
			UnityHost.Step();
			if (scores.Count == 0 || scores[scores.Count - 1] != ZemFinale.m_scoreThisRound) scores.Add(ZemFinale.m_scoreThisRound);
		}
		// round 1 pure 10; round 2 impure 5x2; round 3 impure 5x3, then super 50x3; round 4 pure 10x4
		Assert.Equal(new[] { 10, 20, 35, 185, 225 }, scores);
		UnityHost.Step();
		// Played animations are recorded as object:clip.
		Assert.Contains("TrophyBronze:TrophyBronze", UnityHost.PlayedAnimations);
		Assert.DoesNotContain("TrophySilver:TrophySilver", UnityHost.PlayedAnimations);

		// the back button ends the game: the finale gives the bronze trophy, and back goes to the island
		Wait(2);
		UnityHost.ClickWorld(Find("ZemBack").transform.position);
		StepUntil(() => Application.loadedLevelName == "CE_ZemFinale", 5);
		Wait(3);
		// No table was written for this profile, so the file holds only Anna's score.
		Assert.Equal("Anna:225", ZemScores(save));
		Assert.Contains("FinaleBronze:FinaleBronze", UnityHost.PlayedAnimations);
		Button("Back");
		StepUntil(() => Application.loadedLevelName == "CE_ZemIsland", 5);
		Wait(1);
		// A score of 225 earns bronze only: one trophy shown.
		Assert.Equal(new[] { true, false, false }, TrophiesShown());
		Assert.Empty(UnityHost.Errors);
	}

	// Walkthrough, cheats, logos
	// --------------------------

	static WalkthroughMenu s_menu;

	// The walkthrough button in a location's HUD, three areas of a page each; the menu and pages are resources.
	static void BuildWalkthrough()
	{
		GameObject blocker = Go("WalkthroughBlocker", 0, 0, typeof(BoxCollider));
		blocker.transform.localScale = new Vector3(Screen.width, Screen.height, 1);
		// z 1 puts the blocker behind the HUD's button, so the button still gets the click.
		blocker.transform.position = new Vector3(0, 0, 1); // behind the HUD's button
		Walkthrough w = Go("WalkthroughButton", -450, -330, typeof(BoxCollider), typeof(Button3D)).AddComponent<Walkthrough>();
		w.transform.localScale = new Vector3(80, 80, 1);
		w.m_blocker = blocker;
		w.m_background = Add<Sprite>("WalkthroughBackground");
		w.m_firstPage = 1;
		w.m_lastPage = 3;
		WalkthroughMenu m = s_menu = ScriptableObject.CreateInstance<WalkthroughMenu>();
		m.menuBackground = Uv("menu");
		m.pageBackground = Uv("page");
		m.glowImage = Image("Glow");
		m.areaButtonSize = new Vector2(150, 150);
		m.areaButtonPositions = new[] { new Vector2(100, 100), new Vector2(300, 100), new Vector2(500, 100) };
		m.areaButtonPages = new[] { 1, 2, 3 };
		m.areaTitles = new[] { "Walkthrough_Spring", "Walkthrough_Summer", "Walkthrough_Fall" };
		m.navigationButtonSize = new Vector2(100, 100);
		m.navigationLeftPosition = new Vector2(100, 600);
		m.navigationCentrePosition = new Vector2(450, 600);
		m.navigationRightPosition = new Vector2(800, 600);
		m.screenshotSmallSize = new Vector2(200, 150);
		m.screenshotFullSize = new Vector2(800, 600);
		m.screenshotPositions = m.screenshotLabelPositions = new[] { new Vector2(100, 250), new Vector2(400, 250) };
		UnityHost.RegisterResource("Walkthrough/Menu", m);
		for (int p = 1; p <= 3; p++)
		{
			WalkthroughPage page = ScriptableObject.CreateInstance<WalkthroughPage>();
			page.text = UnityHost.MakeTextAsset("Page " + p, "Walkthrough_Page" + p);
			page.screenshots = new[] { Image("Shot " + p + "A"), Image("Shot " + p + "B") };
			UnityHost.RegisterResource("Walkthrough/Page " + p, page);
		}
	}

	// Clicks the middle of a GUI rect (GUI space: y down from the top).
	static void ClickGui(Vector2 position, Vector2 size)
	{
		// This turns GUI space (y down) into screen space (y up) at the rect's centre. An area
		// button at (300, 100) of size 150 is clicked at x 375, y Screen.height - 175.
		UnityHost.Click(position.x + size.x / 2, Screen.height - position.y - size.y / 2);
		UnityHost.Step();
	}

	[Fact]
	public void Walkthrough_OpensAtTheAreaReached_PagesTurn_ScreenshotEnlarges_Closes()
	{
		StartWithProfile("Anna", null, BuildWalkthrough);
		Play();
		StateManager.Set("Hub_Main_SpringDoorOpen", true);
		StateManager.Set("Hub_Main_SummerDoorOpen", true);
		Sprite background = Find("WalkthroughBackground").GetComponent<Sprite>();
		// There is no UV until the walkthrough opens.
		Assert.Null(background.GetSpriteUV());

		// opened: the menu, its third area glowing (fall: the spring and summer doors are open)
		UnityHost.ClickWorld(Find("WalkthroughButton").transform.position);
		UnityHost.Step();
		Assert.True(Find("WalkthroughBlocker") != null);
		Assert.Equal("menu", background.GetSpriteUV().name);
		// The glow image is drawn after the third area button, the fall one.
		Assert.Equal("Button Button Button Glow Button", string.Join(" ", UnityHost.Gui.Select(c => c.Kind == "Image" ? c.Text : c.Kind)));

		// the summer area opens its page; pages turn forward and back
		ClickGui(s_menu.areaButtonPositions[1], s_menu.areaButtonSize);
		Assert.Equal("page", background.GetSpriteUV().name);
		Shown("The Summer Door", "Free the summer seahorse", "2 / 3");
		ClickGui(s_menu.navigationRightPosition, s_menu.navigationButtonSize);
		Shown("The Fall Door", "frog crown", "3 / 3");
		ClickGui(s_menu.navigationLeftPosition, s_menu.navigationButtonSize);

		// a screenshot enlarges; a click anywhere shrinks it and does nothing else
		ClickGui(s_menu.screenshotPositions[1], s_menu.screenshotSmallSize);
		// An enlarged screenshot is drawn both small and full size, so its image appears twice.
		Assert.Equal(2, UnityHost.Gui.Count(c => c.Text == "Shot 2B"));
		// The click only shrinks the shot. The page stays at 2, so the next two right clicks go to
		// page 3 and then the menu.
		ClickGui(s_menu.navigationRightPosition, s_menu.navigationButtonSize);
		Assert.Equal(1, UnityHost.Gui.Count(c => c.Text == "Shot 2B"));

		// past the last page is the menu again; its centre button closes the walkthrough
		ClickGui(s_menu.navigationRightPosition, s_menu.navigationButtonSize);
		ClickGui(s_menu.navigationRightPosition, s_menu.navigationButtonSize);
		Assert.Equal("menu", background.GetSpriteUV().name);
		ClickGui(s_menu.navigationCentrePosition, s_menu.navigationButtonSize);
		Wait(0.5f);
		Assert.Null(background.GetSpriteUV());
		// Find returns null once the blocker is destroyed or inactive.
		Assert.True(Find("WalkthroughBlocker") == null);
		Assert.Empty(UnityHost.Gui);

		// closed by its button while a page shows, it opens again at the menu
		Vector3 button = Find("WalkthroughButton").transform.position;
		UnityHost.ClickWorld(button);
		UnityHost.Step();
		ClickGui(s_menu.areaButtonPositions[0], s_menu.areaButtonSize);
		// This closes the walkthrough while the spring page shows. The next click reopens it, at
		// the menu.
		UnityHost.ClickWorld(button);
		Wait(0.5f);
		UnityHost.ClickWorld(button);
		UnityHost.Step();
		Assert.Equal("menu", background.GetSpriteUV().name);
		Assert.Empty(UnityHost.Errors);
	}

	// A hidden-object scene of two objects, both required.
	static void BuildHiddenObjects()
	{
		HiddenObjectScene ho = new GameObject("HiddenObjectScene", typeof(Animation)).AddComponent<HiddenObjectScene>();
		(ho.m_hidingAnimation = ho.animation).clip = AnimClip("Hide", 1);
		ho.m_labels = new HiddenObjectLabel[2];
		ho.m_objectStrikeouts = new Sprite[2];
		ho.m_requiredObjects = new HiddenObject[2];
		ho.m_optionalObjects = new HiddenObject[0];
		for (int i = 0; i < 2; i++)
		{
			ho.m_labels[i] = new GameObject("Label" + i, typeof(MeshRenderer)).AddComponent<HiddenObjectLabel>();
			(ho.m_objectStrikeouts[i] = Add<Sprite>("Strikeout" + i)).m_spriteUV = Uv("strike");
			HiddenObject obj = ho.m_requiredObjects[i] = Go("Object" + i, -200 + 400 * i, 0, typeof(BoxCollider)).AddComponent<HiddenObject>();
			obj.m_name = i == 0 ? "HO_Shell" : "HO_Pearl";
			obj.animation.clip = AnimClip("Zip", 0.5f);
			obj.transform.localScale = new Vector3(40, 40, 1);
		}
	}

	static void Keys(params KeyCode[] keys)
	{
		foreach (KeyCode key in keys)
		{
			UnityHost.PressKey(key);
			UnityHost.Step();
		}
	}

	[Fact]
	public void Cheats_TypedCheatOpensPanel_StateEditorDumpTeleporterAndKeyOneFindsAllObjects()
	{
		string save = StartWithProfile("Anna", null, delegate { });
		Location("Rock_HO", BuildHiddenObjects);
		Play();

		// C-H-E-A-T, a key at a time (a wrong key on the way starts over); then ` opens the panel
		Keys(KeyCode.C, KeyCode.H, KeyCode.X, KeyCode.E, KeyCode.A, KeyCode.T, KeyCode.BackQuote);
		Assert.False(Cheats.m_cheatsEnabled);
		Keys(KeyCode.C, KeyCode.H, KeyCode.E, KeyCode.A, KeyCode.T, KeyCode.BackQuote);
		Assert.True(Cheats.m_cheatsEnabled);

		// the state editor, filtered to one variable, sets it with its toggle (the panel's own toggle is first)
		Button("State Editor");
		UnityHost.TypeText("testBool");
		UnityHost.Step(2);
		Shown("testBool");
		Assert.False(Game.Shows("testInt"));
		// Index 1, because index 0 is the panel's own toggle.
		UnityHost.SetToggle(1, true);
		UnityHost.Step();
		Assert.True(StateManager.GetBool("testBool"));

		// the state is dumped to a file
		Button("State Loader");
		UnityHost.TypeText("checkpoint");
		Button("Save");
		string[] dump = File.ReadAllLines(Path.Combine(save, "checkpoint.dmp"));
		Assert.Contains("testBool\tTrue", dump);
		Assert.Contains("profile_currentLocation\tAscent_NewGame", dump);

		// the teleporter loads a level; key 1 there finds every hidden object
		Button("Teleporter");
		UnityHost.TypeText("Rock_HO");
		Button("Load Node");
		Wait(1);
		Assert.Equal("Rock_HO", Application.loadedLevelName);
		// Cleared here, so reading true after the dump loads shows the dump restored it.
		StateManager.Set("testBool", false);
		Keys(KeyCode.Alpha1);
		Wait(4);
		Assert.True(StateManager.GetBool("Rock_HO_FoundObject_0") && StateManager.GetBool("Rock_HO_FoundObject_1"));
		Assert.Contains("HiddenObjectScene:Hide", UnityHost.PlayedAnimations);

		// the dump loads back, and takes the player where it was made
		Button("State Loader");
		Button("checkpoint.dmp");
		UnityHost.Step(2);
		Assert.Equal("Ascent_NewGame", Application.loadedLevelName);
		Assert.True(StateManager.GetBool("testBool"));
		// The dump was made before the objects were found, so loading it clears their flags.
		Assert.False(StateManager.GetBool("Rock_HO_FoundObject_0"));
		Button("Close Panel");
		Assert.Empty(UnityHost.Errors);
	}

	// The logo scene: camera, input and the parade on a full-screen quad (its private fields as the scene sets them).
	static void BuildLogoParade()
	{
		Go("Main Camera", 0, 0, typeof(Camera)).transform.position = new Vector3(0, 0, -10);
		new GameObject("HybridInput", typeof(HybridInput));
		GameObject logo = Go("Logo", 0, 0, typeof(MeshRenderer), typeof(Animation), typeof(BoxCollider));
		// The quad fills the screen, so a click anywhere lands on the logo.
		logo.transform.localScale = new Vector3(Screen.width, Screen.height, 1);
		logo.animation.clip = AnimClip("LogoFade", 2);
		DynamicLogoParade parade = logo.AddComponent<DynamicLogoParade>();
		// These fields are private, so they are set by reflection. GetField returns null for a
		// renamed field, and SetValue then throws.
		foreach (KeyValuePair<string, object> f in new Dictionary<string, object> { { "m_animation", logo.animation }, { "m_renderer", logo.renderer }, { "m_nextScene", "Title" } })
		{
			typeof(DynamicLogoParade).GetField(f.Key, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(parade, f.Value);
		}
	}

	static int LogoWidth() { return Find("Logo").renderer.material.mainTexture.width; }

	[Fact]
	public void LogoParade_ShowsTheDataFolderLogosInTurn_ClickGoesOn_NoLogosGoesStraightOn()
	{
		// the game's statics as at load, then a data folder of its own; the title after the logos is left empty
		Game.Start(Game.DataPath, Game.NewSaveFolder());
		string data = Game.NewSaveFolder();
		UnityHost.Reset(data, Game.NewSaveFolder());
		UnityHost.RegisterScene("Logos", BuildLogoParade);

		// no logos: straight on
		UnityHost.LoadScene("Logos");
		UnityHost.Step(3);
		Assert.Equal("Title", Application.loadedLevelName);

		// two logos (4 and 8 pixels wide): each shown for its animation, in turn, then the title
		string logos = Path.Combine(data, "TextAssets", "Logos");
		Directory.CreateDirectory(logos);
		File.WriteAllBytes(Path.Combine(logos, "Logo0.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAACCAIAAADwyuo0AAAAEElEQVR4nGP4z8AARwzIHABvqgf5gNwAKAAAAABJRU5ErkJggg=="));
		File.WriteAllBytes(Path.Combine(logos, "Logo1.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAABCAIAAABsYngUAAAADklEQVR4nGP4z8CAFQEAa60H+Z5QfWkAAAAASUVORK5CYII="));
		UnityHost.LoadScene("Logos");
		UnityHost.Step(5);
		Assert.Equal(4, LogoWidth());
		Wait(2);
		Assert.Equal(8, LogoWidth());
		// Each logo plays the fade clip once: two logos, two plays.
		Assert.Equal(2, UnityHost.PlayedAnimations.Count(a => a == "Logo:LogoFade"));
		Wait(2);
		Assert.Equal("Title", Application.loadedLevelName);

		// a click during a logo goes on at once
		UnityHost.LoadScene("Logos");
		UnityHost.Step(5);
		Assert.Equal(4, LogoWidth());
		// The point is inside the full-screen logo quad. The title is asserted with no step after
		// the click.
		UnityHost.Click(512, 384);
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.Empty(UnityHost.Errors);
	}

	// Ambient effects and testers
	// ---------------------------

	static bool SameRotation(Quaternion a, Quaternion b) { return Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) > 0.9999f; }

	static Material MaterialOf(string name) { return Find(name).renderer.material; }

	[Fact]
	public void AmbientEffects_EachMovesFadesOrAnimatesItsObject()
	{
		SpriteUV[] wings = { Uv("wings0"), Uv("wings1"), Uv("wings2") };
		StartWithProfile("Anna", null, delegate
		{
			new GameObject("Bob", typeof(Bob));
			new GameObject("Spin", typeof(FlatSpin)).GetComponent<FlatSpin>().factor = 90;
			new GameObject("Spring", typeof(SpringOut)).transform.localScale = new Vector3(2, 3, 1);
			new GameObject("Fade", typeof(MeshRenderer), typeof(FadeOutAndDie)).GetComponent<FadeOutAndDie>().duration = 2;
			MaterialOf("Fade").color = new Color(1, 0.5f, 0.25f, 1);
			new GameObject("Scroll", typeof(MeshRenderer), typeof(UVScroller)).GetComponent<UVScroller>().m_bgScrollRate = new Vector2(0.25f, 0.5f);
			Butterfly butterfly = new GameObject("Butterfly", typeof(Sprite)).AddComponent<Butterfly>();
			(butterfly.m_animation = ScriptableObject.CreateInstance<SpriteSequence>()).sprites = wings;
			butterfly.m_initialDelayRandomTime = 1;
			CustomMeshParticleEmitter sparkles = Go("Sparkles", 300, -200, typeof(MeshFilter)).AddComponent<CustomMeshParticleEmitter>();
			Mesh square = sparkles.GetComponent<MeshFilter>().sharedMesh = new Mesh();
			square.vertices = new[] { new Vector3(-50, -50, 0), new Vector3(-50, 50, 0), new Vector3(50, 50, 0), new Vector3(50, -50, 0) };
			square.triangles = new[] { 0, 1, 2, 0, 2, 3 };
			sparkles.m_meshLink = sparkles.GetComponent<MeshFilter>();
			sparkles.particleEmitter.minEmission = sparkles.particleEmitter.maxEmission = 60;

			SpriteAnimation jelly = new GameObject("Jellyfish", typeof(PlaySpriteAnimation)).AddComponent<SpriteAnimation>();
			(jelly.m_sequence = ScriptableObject.CreateInstance<SpriteSequence>()).sprites = new[] { Uv("jelly0"), Uv("jelly1"), Uv("jelly2") };
			jelly.m_secondsPerFrame = 0.2f;
			jelly.GetComponent<PlaySpriteAnimation>().m_animation = jelly;
			HubLightningAnimation lightning = new GameObject("Lightning", typeof(Animation)).AddComponent<HubLightningAnimation>();
			lightning.m_minTimeBetween = lightning.m_maxTimeBetween = 1;
			lightning.m_animations = new[] { AnimClip("Winter", 0.5f), AnimClip("Spring", 0.5f), AnimClip("Summer", 0.5f), AnimClip("Fall", 0.5f) };
			lightning.m_sounds = new[] { Clip("thunder") };
			SubtitlesDisplay();
			PandoraTauntManager taunts = Add<PandoraTauntManager>("PandoraTaunts");
			taunts.m_stateVar = "Portals_PandoraTauntCount";
			taunts.m_taunts = new[] { Subtitle("Pandora_Taunt0", 1), Subtitle("Pandora_Taunt1", 1) };
			ActionQueue queue = Add<ActionQueue>("WrongPortal");
			queue.m_actions = new global::Action[0];
			queue.AddAction(typeof(PandoraTauntAction));
		});
		Play();
		UnityHost.Step(60);
		float t = Time.time;

		// a second in: Bob tilts on cosines of the time; FlatSpin has turned its factor in degrees; SpringOut has
		// grown back to its scale; FadeOutAndDie is half faded, its colour kept; UVScroller has moved by its rate;
		// the mesh emitter has put a second's particles on its mesh
		Assert.True(SameRotation(Quaternion.Euler(Mathf.Cos(t) * 20, Mathf.Cos(t * 2) * 10, Mathf.Cos(t) * 4), Find("Bob").transform.localRotation));
		Assert.True(SameRotation(Quaternion.Euler(0, 0, 90), Find("Spin").transform.localRotation));
		Assert.Equal(new Vector3(2, 3, 1), Find("Spring").transform.localScale);
		// One second into a 2-second fade gives alpha 0.5. The blue channel stays at its 0.25.
		Assert.Equal(0.5f, MaterialOf("Fade").color.a, 1);
		Assert.Equal(0.25f, MaterialOf("Fade").color.b, 3);
		// The offset is the rate times one second: (0.25, 0.5).
		Assert.Equal(0.25f, MaterialOf("Scroll").mainTextureOffset.x, 2);
		Assert.Equal(0.5f, MaterialOf("Scroll").mainTextureOffset.y, 2);
		Particle[] particles = Find("Sparkles").particleEmitter.particles;
		// 60 a second for one second; the lower bound allows for a frame or two of timing.
		Assert.InRange(particles.Length, 58, 60);
		// The square spans plus or minus 50 around (300, -200), so every particle must lie at x
		// 250 to 350 and y -250 to -150.
		Assert.All(particles, p => Assert.True(p.position.x >= 250 && p.position.x <= 350 && p.position.y >= -250 && p.position.y <= -150));
		// the butterfly has come in and flutters: moving, frames at 24 a second, scale in range
		GameObject fly = Find("Butterfly");
		Vector3 was = fly.transform.position;
		Wait(0.5f);
		Assert.NotEqual(was, fly.transform.position);
		// Frames change 24 times a second over the three wing UVs, so the index is floor(time *
		// 24) mod 3.
		Assert.Same(wings[Mathf.FloorToInt(Time.time * 24) % 3], fly.GetComponent<Sprite>().GetSpriteUV());
		Assert.InRange(fly.transform.localScale.x, 0.16f, 0.5f);
		Wait(1);
		// 2.5 seconds have passed against a duration of 2, so the object is gone.
		Assert.True(Find("Fade") == null);

		// PlaySpriteAnimation, told to, plays the frames in turn and stays on the last
		Sprite jellySprite = Find("Jellyfish").GetComponent<Sprite>();
		Find("Jellyfish").SendMessage("PlayAnimation");
		Assert.Equal("jelly0", jellySprite.GetSpriteUV().name);
		// At 0.2 s a frame, 0.3 s is in the second frame. After 1.3 s the animation holds the
		// third frame.
		Wait(0.3f);
		Assert.Equal("jelly1", jellySprite.GetSpriteUV().name);
		Wait(1);
		Assert.Equal("jelly2", jellySprite.GetSpriteUV().name);

		// the hub's lightning: with the fall door unchained only the fall bolt, with thunder; with winter's, none
		StateManager.Set("Hub_Main_FallUnchained", true);
		UnityHost.PlayedAnimations.Clear();
		Wait(3);
		Assert.NotEmpty(UnityHost.PlayedAnimations);
		Assert.All(UnityHost.PlayedAnimations, a => Assert.Equal("Lightning:Fall", a));
		Assert.Contains("thunder", UnityHost.PlayedAudio);
		StateManager.Set("Hub_Main_WinterUnchained", true);
		// This waits out any bolt already begun (each clip lasts 0.5 s) before clearing, so only
		// bolts after winter's flag count.
		Wait(1.6f);
		UnityHost.PlayedAnimations.Clear();
		Wait(3);
		Assert.Empty(UnityHost.PlayedAnimations);

		// each wrong portal plays Pandora's next taunt, then they come round again
		foreach (string taunt in new[] { "Wrong door, little sister.", "Lost again, Anna?", "Wrong door, little sister." })
		{
			Find("WrongPortal").GetComponent<ActionQueue>().StartActionQueue();
			Wait(0.5f);
			Shown("Label: " + taunt);
			Wait(1);
		}
		Assert.Equal(3, StateManager.GetInt("Portals_PandoraTauntCount"));

		// the end-game scene resets the book: hidden, no challenge
		Book.CurrentChallenge = ChallengeGraph.Root;
		Location("Finale_End", delegate
		{
			Book book = Add<Book>("Book");
			book.m_journalPageData = new JournalPage[0];
			book.m_mapBubble = Add<Sprite>("MapBubble");
			new GameObject("EndGameResetter", typeof(EndGameResetter));
		});
		UnityHost.LoadScene("Finale_End");
		Assert.True(Find("Book") != null);
		UnityHost.Step(2);
		Assert.Null(Book.CurrentChallenge);
		Assert.True(Find("Book") == null);
		Assert.Empty(UnityHost.Errors);
	}

	// A developer harness scene: camera, input, state, lockout, fader, fanfare and local text in development
	// mode, no system GUI; build adds the testers.
	static void Harness(string name, System.Action build)
	{
		UnityHost.RegisterScene(name, delegate
		{
			Go("Main Camera", 0, 0, typeof(Camera)).transform.position = new Vector3(0, 0, -10);
			LocalText local = Add<LocalText>("LocalText");
			local.m_keysFile = GameScenes.DataText(GameScenes.LocalKeysFile);
			local.m_mode = LocalizationMode.Development;
			new GameObject("Systems", typeof(StateManager), typeof(HybridInput), typeof(FullscreenFader));
			// Layer 2 is Unity's Ignore Raycast layer, so the lockout does not catch world clicks.
			new GameObject("SkippableLockout", typeof(SkippableLockout)).layer = 2;
			Add<CompletionFanfare>("CompletionFanfare").m_soundEffect = Clip("fanfare");
			build();
		});
		UnityHost.LoadScene(name);
		UnityHost.Step(2);
	}

	[Fact]
	public void Testers_EachHarnessButtonDoesWhatItSays()
	{
		Game.StartTitle(null);

		// profiles: create two, choose one, set and save its state, delete the other
		Harness("ProfileHarness", delegate { new GameObject("ProfileTester", typeof(ProfileTester)); });
		foreach (string name in new[] { "Zed", "Amy" })
		{
			UnityHost.TypeText(name);
			Button("Create Profile");
		}
		Button("Zed");
		UnityHost.Step();
		Assert.Equal("Zed", ProfileManager.CurrentProfile.Name);
		Button("SET");
		Assert.Equal("Zed", StateManager.GetString("testString"));
		Button("SAVE");
		Assert.Contains("testString\tZed", File.ReadAllLines(Path.Combine(ProfileManager.ProfilesPath, "Zed", "vars.txt")));
		Button("DELETE");
		// DELETE removes the profile that was not chosen, leaving Zed.
		Assert.Equal(new[] { "Zed" }, ProfileManager.Profiles.Select(pr => pr.Name));

		// a queue, a challenge graph, inventory flags, the fanfare, local text, subtitles, crossfade and Fadar
		Harness("GameHarness", delegate
		{
			ActionQueue queue = Add<ActionQueue>("Launched");
			queue.m_actions = new global::Action[0];
			((PlaySoundAction)queue.AddAction(typeof(PlaySoundAction))).m_soundClip = Clip("queue chime");
			Add<AQTester>("AQTester").m_launched = queue;
			Add<DagTester>("DagTester").dag = UnityHost.MakeTextAsset("dag", "begin\tHarness_Screwdriver\nc\tgotScrewdriver\nend\nbegin\tHarness_Door\nr\tHarness_Screwdriver\nc\tdoorOpen\nend\n");
			new GameObject("Testers", typeof(InvTester), typeof(CompTest));

			// the popup display, a prefab instance whose name starts with a space, as LocalTextTester expects
			GameObject popupPrefab = Prefab(" PopupMessageDisplay", typeof(MeshCollider), typeof(OnGUITextImage));
			PopupMessageDisplay popup = popupPrefab.AddComponent<PopupMessageDisplay>();
			(popup.text = popupPrefab.GetComponent<OnGUITextImage>()).m_style = new GUIStyle();
			popup.m_backdropSprite = popup.m_continueSprite = Add<Sprite>("PopupBackdrop");
			popup.m_emitters = new ParticleEmitter[0];
			// Only an instance in the scene is found by the tester; the prefab itself is not in
			// the scene.
			UnityEngine.Object.Instantiate(popupPrefab);
			SubtitlesDisplay();
			LocalTextTester tester = Add<LocalTextTester>("LocalTextTester");
			tester.m_popups = new[] { ScriptableObject.CreateInstance<PopupMessage>() };
			tester.m_popups[0].key = "Walkthrough_Page1";
			tester.m_subtitles = new[] { Subtitle("Pandora_Taunt0", 2) };
			tester.m_hoKeys = new[] { new HOSceneKeys() };
			// Shell is listed twice, so its label reads "Shell x 2".
			tester.m_hoKeys[0].keys = new[] { "HO_Shell", "HO_Pearl", "HO_Shell" };
			tester.m_hoLabel = new GameObject("HOLabel", typeof(MeshRenderer)).AddComponent<HiddenObjectLabel>();
			Add<SubsTester>("SubsTester").sub = Subtitle("Pandora_Taunt1", 2);
			Sprite crossfade = new GameObject("Crossfade", typeof(CrossfadeTest)).AddComponent<Sprite>();
			crossfade.m_spriteUV = Uv("before");
			crossfade.GetComponent<CrossfadeTest>().targetSprite = Uv("after");
			new GameObject("Fadar", typeof(GUITexture), typeof(Fadar));
		});
		Button("Hit it.");
		Assert.Contains("queue chime", UnityHost.PlayedAudio);
		Assert.Equal("Harness_Screwdriver", ChallengeGraph.Root.Name);
		Assert.False(ChallengeGraph.Root.Complete);
		foreach (string flag in new[] { "gotScrewdriver", "gotAnotherScrewdriver", "doorOpen" }) Button(flag);
		Assert.True(StateManager.GetBool("gotScrewdriver") && StateManager.GetBool("gotAnotherScrewdriver") && StateManager.GetBool("doorOpen"));
		Assert.True(ChallengeGraph.Root.Complete && ChallengeGraph.Root.Children[0].Complete);
		Button("You did it!");
		Assert.Contains("fanfare", UnityHost.PlayedAudio);

		// local text: a popup, a subtitle, an object name, a button each in its own words (SubsTester: talk)
		Button("Give the dolphin its medallion to open the spring door.");
		UnityHost.Step();
		Shown("Label: Give the dolphin its medallion");
		Button("Subtitles");
		Button("Wrong door, little sister.");
		Wait(0.5f);
		Shown("Label: Wrong door, little sister.");
		Button("talk");
		Wait(0.5f);
		Shown("Label: Lost again, Anna?");
		Button("Objects");
		Button("Shell");
		Assert.Equal("Shell x 2", Find("HOLabel").GetComponent<TextMesh>().text);

		// a click crossfades the sprite to its target over 3 s; the next click removes the sprite
		Sprite sprite = Find("Crossfade").GetComponent<Sprite>();
		UnityHost.Click(700, 300);
		Wait(1.5f);
		Assert.Equal("after", sprite.GetSpriteUV().name);
		// 1.5 s into a 3-second crossfade gives alpha about 0.5.
		Assert.Equal(0.5f, sprite.renderer.material.color.a, 1);
		UnityHost.Click(700, 300);
		Assert.Null(Find("Crossfade").GetComponent<Sprite>());

		// a touch makes Fadar render the camera into a texture and fade it out over a second
		Touch touch = new Touch();
		touch.phase = TouchPhase.Began;
		UnityHost.SetTouches(touch);
		UnityHost.Step();
		// Touches are cleared so the touch begins only once.
		UnityHost.SetTouches();
		Wait(0.5f);
		GUITexture fadar = Find("Fadar").guiTexture;
		Assert.True(fadar.texture != null && Camera.main.targetTexture == null);
		Assert.InRange(fadar.color.a, 0.2f, 0.3f);
		Wait(1);
		Assert.True(fadar.texture == null);
		Assert.False(Subtitles.IsPlaying());

		// the state harness loads its own definitions; its buttons flip a bool and an int
		Harness("StateHarness", delegate
		{
			TextAsset vars = UnityHost.MakeTextAsset("vars", "testBool\tBOOL\ntestInt\tINT\n");
			Add<SMTester>("SMTester").m_stateVars = vars;
			Add<AppearanceTester>("AppearanceTester").stateVars = vars;
		});
		// The harness loads its own definitions, so doorOpen from the previous harness is absent.
		Assert.False(StateManager.Contains("doorOpen"));
		Button("SET BOOL TRUE");
		Button("SET INT 1");
		Assert.True(StateManager.GetBool("testBool") && StateManager.GetInt("testInt") == 1);
		Button("SET BOOL FALSE");
		Assert.False(StateManager.GetBool("testBool"));
		Assert.Empty(UnityHost.Errors);
	}
}
