// The puzzles (J24-J37) and the rules of their base, Puzzle: each is built as its scene holds it, played
// with clicks and drags, and checked through the state it sets and saves.
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives each puzzle component through the game as a player would. Each test calls EnterGame with
/// a build delegate that creates the puzzle's objects in the start scene. It then clicks, drags or
/// types the cheat keys, stepping the host between inputs, and checks the state variables, the
/// profile's saved vars.txt and the HUD. The HUD's hint and help buttons are kept in the statics
/// s_hint and s_help, which are replaced each time the start scene is built. EnterGame must
/// therefore run before CheatAndSkip, AssertActive or any read of those fields.
/// </summary>
public class PuzzleTests
{
	/// <summary>
	/// Written by the start scene's build delegate in EnterGame and read by CheatAndSkip and the
	/// tile test; it is static so the lambda and the test method share one reference.
	/// </summary>
	static HintButton s_hint;
	static PuzzleHelp s_help;

	// A new profile presses Play and lands in the start scene, a location with the game's systems and
	// its HUD (hint and help buttons, popup), where the puzzle's objects are built as the scene holds them.
	static void EnterGame(System.Action build)
	{
		// Passing null gives a new save folder, so the profile typed below and its vars.txt start
		// empty for every test.
		Game.StartTitle(null);
		// Registered before Play is pressed, because pressing Play loads this scene and runs the
		// delegate then.
		UnityHost.RegisterScene("Ascent_NewGame", () =>
		{
			GameScenes.BuildSystems();
			Add<Node>("Node", 0, 0);
			Add<Cheats>("Cheats", 0, 0);
			Add<HintStatus>("HintStatus", 0, 0);
			// The hint button sits at (450, -300) with an 80-unit collider, so Click(s_hint) at
			// its world position hits it.
			var go = Obj("HintButton", 450, -300, 80);
			go.AddComponent<Button3D>();
			s_hint = go.AddComponent<HintButton>();
			// One sprite serves as both the full and the background orb; the tile test reads its
			// m_topBorder as the skip meter's fill.
			s_hint.m_fullButtonSprite = s_hint.m_backgroundButtonSprite = Spr("Orb", 450, -300, go);
			s_hint.m_labelSprite = Spr("Label", 450, -340, go);
			// Each label gets its own named SpriteUV so Assert.Same can tell which one the label
			// sprite shows.
			s_hint.m_cantSkipLabel = Uv("can't skip");
			s_hint.m_skipLabel = Uv("skip");
			var popup = Add<PopupMessageDisplay>("PopupMessageDisplay", 0, -200, 300);
			popup.text = Add<OnGUITextImage>("Text", 0, 0, 0, popup.gameObject);
			popup.m_backdropSprite = popup.m_continueSprite = Spr("Backdrop", 0, 0, popup.gameObject);
			// An empty array is given rather than null.
			popup.m_emitters = new ParticleEmitter[0];
			// The tile test expects this button at (450, 300) while a puzzle is active and at
			// (950, 300) once it is done.
			s_help = Add<PuzzleHelp>("PuzzleHelp", 450, 300, 80);
			s_help.m_sprite = Spr(s_help.gameObject);
		});
		// Typing a name and pressing Ok creates the profile; its folder is where Saved later finds
		// vars.txt.
		UnityHost.TypeText("Tester");
		UnityHost.Step();
		Assert.True(UnityHost.ClickButton("Ok"));
		UnityHost.StepSeconds(1);
		Assert.True(UnityHost.ClickButton("Play"));
		// Three seconds let the scene load; the next assert fails if Play led anywhere else.
		UnityHost.StepSeconds(3);
		Assert.Equal("Ascent_NewGame", Application.loadedLevelName);
		// The puzzle's objects are built only after the scene is loaded, and Game.Build sets their
		// fields before Awake; the extra step lets their first update run.
		Game.Build(build);
		UnityHost.Step();
	}

	// an object at x, y (at its parent's depth); a size makes it clickable, its collider being its scale
	static GameObject Obj(string name, float x, float y, float size = 0, GameObject parent = null)
	{
		// Without a parent the object stays at the root; the position is set after parenting, so x
		// and y are world coordinates and z copies the parent's z.
		var go = new GameObject(name);
		go.transform.parent = parent?.transform;
		go.transform.position = new Vector3(x, y, go.transform.parent?.position.z ?? 0);
		// A size of 0 adds no collider, so such objects cannot be clicked.
		if (size > 0)
		{
			go.transform.localScale = new Vector3(size, size, 1);
			go.AddComponent<BoxCollider>();
		}
		return go;
	}

	static T Add<T>(string name, float x, float y, float size = 0, GameObject parent = null) where T : Component =>
		Obj(name, x, y, size, parent).AddComponent<T>();

	static SpriteUV Uv(string name)
	{
		var uv = ScriptableObject.CreateInstance<SpriteUV>();
		uv.name = name;
		return uv;
	}

	/// <summary>
	/// new int[n] only supplies the count: n separate SpriteUV instances, all named "frame".
	/// </summary>
	static SpriteUV[] Uvs(int n) => Array.ConvertAll(new int[n], i => Uv("frame"));

	// a sprite showing an image named after its object
	static Sprite Spr(GameObject go)
	{
		// The SpriteUV carries the object's name, so a sprite's image can be matched to its
		// object.
		var s = go.AddComponent<Sprite>();
		s.m_spriteUV = Uv(go.name);
		return s;
	}

	static Sprite Spr(string name, float x, float y, GameObject parent = null) => Spr(Obj(name, x, y, 0, parent));

	static SpriteAnimation Anim(GameObject go)
	{
		var a = go.AddComponent<SpriteAnimation>();
		// Every animation gets a three-frame sequence.
		a.m_sequence = ScriptableObject.CreateInstance<SpriteSequence>();
		a.m_sequence.sprites = Uvs(3);
		return a;
	}

	static ParticleEmitter Emitter(GameObject parent)
	{
		var go = Obj("Particles", 0, 0, 0, parent);
		// The animator is added before the emitter, on a child named Particles.
		go.AddComponent<ParticleAnimator>();
		return go.AddComponent<ParticleEmitter>();
	}

	// two states: "Default", then "On" once all the bools are true
	static MetaState Meta(GameObject go, params string[] allOf)
	{
		// State 0 is left unnamed; state 1, "On", lists every given bool.
		var ms = go.AddComponent<MetaState>();
		ms.m_states = new MetaStateInfo[] { new MetaStateInfo(), new MetaStateInfo { name = "On" } };
		ms.m_states[1].bools = Array.ConvertAll(allOf, v => new StateBool(v));
		return ms;
	}

	// a queue that sets bools true ("!name" false) and increments ints ("+name")
	static ActionQueue Queue(params string[] vars)
	{
		// For example, Queue("!A", "B", "+C") sets A false and B true and increments C. Each name
		// must be non-empty, because its first character is read.
		var go = new GameObject("Queue");
		var set = go.AddComponent<SetStateVarsAction>();
		set.m_bools = Array.ConvertAll(Array.FindAll(vars, v => v[0] != '+'),
			v => new StateBool(v.TrimStart('!')) { Mode = v[0] == '!' ? SetBoolMode.SetFalse : SetBoolMode.SetTrue });
		set.m_ints = Array.ConvertAll(Array.FindAll(vars, v => v[0] == '+'),
			v => new StateInt(v.Substring(1), 0) { Mode = SetIntMode.Increment });
		var q = go.AddComponent<ActionQueue>();
		// global:: picks the game's Action type, because `using System` also brings System.Action
		// into scope.
		q.m_actions = new global::Action[] { set };
		return q;
	}

	/// <summary>
	/// Dragging is limited to x from -510 to 510 and y from -382 to 382.
	/// </summary>
	static void MakeDraggable(GameObject go) => go.AddComponent<Draggable>().m_clampTo = new Rect(-510, -382, 1020, 764);

	static bool Var(string name) => StateManager.GetBool(name);

	static void Click(Component c, float seconds)
	{
		// The click goes to the component's world position, so the target's own collider receives
		// it; then the given seconds pass.
		UnityHost.ClickWorld(c.transform.position);
		UnityHost.StepSeconds(seconds);
	}

	static void Drag(Component c, Vector3 to)
	{
		// Both ends are turned into screen points with the main camera. The button is held for one
		// frame before moving, the pointer rests two frames at the destination, and three frames
		// follow the release so the drop is handled before the caller checks.
		Vector3 from = Camera.main.WorldToScreenPoint(c.transform.position), dest = Camera.main.WorldToScreenPoint(to);
		UnityHost.MouseDown(from.x, from.y);
		UnityHost.Step();
		UnityHost.SetMouse(dest.x, dest.y);
		UnityHost.Step(2);
		UnityHost.MouseUp(dest.x, dest.y);
		UnityHost.Step(3);
	}

	// what the current profile saved for a state variable
	static string Saved(string var) => Array.Find(File.ReadAllLines(ProfileManager.CurrentProfile.FolderPath + "vars.txt"),
		line => line.StartsWith(var + "\t"))?.Substring(var.Length + 1);

	// the hint button's meter and the help button follow the puzzle being worked on
	static void AssertActive(Puzzle p)
	{
		// The puzzle's own flag, Puzzle's static active puzzle and the help button's registered
		// puzzle must all agree. CANTSKIP is the hint mode expected while a puzzle is worked on
		// and its timer has not run out.
		Assert.True(p.Active && p == Puzzle.m_activePuzzle && p == PuzzleHelp.RegisteredPuzzle);
		Assert.Equal(HintMode.CANTSKIP, HintStatus.DetectCurrentMode());
	}

	static void AssertDone(Puzzle p, string savedTrue)
	{
		// Reading vars.txt proves the completion was written to the profile on disk, not only set
		// in memory.
		Assert.Equal("True", Saved(savedTrue));
		Assert.True(!p.Active && Puzzle.m_activePuzzle == null && PuzzleHelp.RegisteredPuzzle == null);
		Assert.Equal(HintMode.HINT, HintStatus.DetectCurrentMode());
		// The error check covers everything logged since the host was reset, including the start
		// itself.
		Assert.Empty(UnityHost.Errors);
	}

	// the cheat (type CHEAT, then 2) fills the skip timer; then the hint button skips the puzzle
	static void CheatAndSkip()
	{
		// Each character is cast straight to a KeyCode; Unity's KeyCode values for lowercase
		// letters and digit keys equal their character codes, for example 'c' is 99 and '2' is 50.
		foreach (char key in "cheat2")
		{
			UnityHost.PressKey((KeyCode)key);
			UnityHost.Step();
		}
		Assert.Equal(HintMode.SKIP, HintStatus.DetectCurrentMode());
		Click(s_hint, 0.1f);
	}

	/// <summary>
	/// The winning hand is taken to be hand 0 in each of four rounds, and hand 1 to be wrong after
	/// the first shuffle.
	/// </summary>
	[Fact]
	public void MonteRightHandAfterShufflesWinsWrongOneFails()
	{
		MonteMaster monte = null;
		EnterGame(() =>
		{
			var go = new GameObject("MonteMaster");
			Meta(go, "Castle_Throne_PlacedEye");
			monte = go.AddComponent<MonteMaster>();
			monte.m_completedStateVar = "Castle_Throne_OrbRevealed";
			monte.m_throneEye = Spr("ThroneEye", 0, 250);
			monte.m_background = Spr(go);
			monte.m_failureActionQueue = Queue("!Castle_Throne_PlacedEye");
			monte.m_hands = new MonteHand[3];
			for (int i = 0; i < 3; i++)
			{
				var hand = Obj("Hand", -250 + 250 * i, 0, 120);
				Anim(hand);
				var h = monte.m_hands[i] = hand.AddComponent<MonteHand>();
				h.m_index = i;
				h.m_eye = Spr("Eye", -250 + 250 * i, 0, hand);
			}
		});

		// the eye put in the throne is shuffled under the hands; a wrong hand gives it back
		StateManager.Set("Castle_Throne_PlacedEye", true);
		// Nine seconds cover the shuffle before a hand can be picked.
		UnityHost.StepSeconds(9);
		AssertActive(monte);
		Click(monte.m_hands[1], 2);
		// The failure queue clears PlacedEye, which ends the round, so the eye is placed again
		// below to restart.
		Assert.False(Var("Castle_Throne_PlacedEye"));

		StateManager.Set("Castle_Throne_PlacedEye", true);
		UnityHost.StepSeconds(9);
		// Four rounds are won with hand 0; the orb is revealed only after the fourth.
		for (int round = 0; round < 4; round++)
		{
			Assert.False(Var("Castle_Throne_OrbRevealed"));
			Click(monte.m_hands[0], 8);
		}
		AssertDone(monte, "Castle_Throne_OrbRevealed");
	}

	[Fact]
	public void WireConnectSavesPlugsInSocketsSkipWiresItRight()
	{
		WireConnectPuzzle wires = null;
		MeshRenderer light = null;
		EnterGame(() =>
		{
			var go = new GameObject("WireConnectPuzzle");
			wires = go.AddComponent<WireConnectPuzzle>();
			Meta(go, "Hub_WireMG_Open");
			wires.m_stateVariablePrefix = "Hub_WireMG";
			wires.m_completedStateVar = "Hub_WireMG_Completed";
			wires.m_completionAction = Queue("Hub_WireMG_DoorOpen");
			wires.m_sparkParticles = Emitter(go);
			wires.m_blocker = Obj("Blocker", 0, 400, 100).collider;
			wires.m_sockets = new WireConnectSocket[2];
			wires.m_plugs = new WireConnectPlug[2];
			for (int i = 0; i < 2; i++)
			{
				wires.m_sockets[i] = Add<WireConnectSocket>("Socket", -150 + 300 * i, 150);
				var plug = Obj("Plug", -150 + 300 * i, -150, 40);
				MakeDraggable(plug);
				var p = wires.m_plugs[i] = plug.AddComponent<WireConnectPlug>();
				p.m_targetSockets = new WireConnectSocket[] { wires.m_sockets[i] };
				p.m_jack = Spr("Jack", 0, -150, plug);
			}
			light = Add<MeshRenderer>("Light", 0, 0);
			// A single light listens to both plugs; the test expects it lit only after completion.
			wires.m_lights = new WireConnectLight[] { new WireConnectLight { plugs = wires.m_plugs, renderer = light } };
		});
		var plug0 = wires.m_plugs[0];
		StateManager.Set("Hub_WireMG_Open", true);
		AssertActive(wires);
		// The blocker's layer is checked at once after the open bool is set, with no frame
		// stepped.
		Assert.Equal(Layer.IgnoreRaycast, wires.m_blocker.gameObject.layer);

		// Plug 0 is dropped on socket 1 at (150, 150), and its saved value is 2, the socket's
		// index plus one; on socket 0 it becomes 1.
		Drag(plug0, new Vector3(150, 150));
		Assert.Equal(2, StateManager.GetInt("Hub_WireMG_plug_0"));
		// The component is switched off and on between the drags, and the second drag must still
		// register.
		wires.enabled = false;
		wires.enabled = true;
		// (-140, 145) is 10 and 5 units off socket 0 at (-150, 150), so the plug is seated there
		// without an exact drop.
		Drag(plug0, new Vector3(-140, 145));
		Assert.Equal(1, StateManager.GetInt("Hub_WireMG_plug_0"));
		Assert.False(Var("Hub_WireMG_Completed") || light.enabled);

		// After the skip, plug 1 is saved at "2", socket 1, so the skip wires each plug to its own
		// target.
		CheatAndSkip();
		UnityHost.StepSeconds(3);
		Assert.True(light.enabled && Var("Hub_WireMG_DoorOpen"));
		Assert.Equal("2", Saved("Hub_WireMG_plug_1"));
		AssertDone(wires, "Hub_WireMG_Completed");
	}

	[Fact]
	public void MemoryPairsMatchAndStayMismatchTurnsBack()
	{
		Memory memory = null;
		var cards = new MemoryCard[4];
		EnterGame(() =>
		{
			var go = new GameObject("Memory");
			memory = go.AddComponent<Memory>();
			memory.m_completedStateVar = "Rock_HolesMG_Completed";
			memory.m_completionAction = Queue("Rock_HolesMG_GotKey");
			for (int i = 0; i < 4; i++)
			{
				// i % 2 names the cards Card0, Card1, Card0, Card1 at x = -225, -75, 75, 225; the
				// names become the ids, so cards 0 and 2 form one pair and 1 and 3 the other.
				var card = Obj("Card" + i % 2, -225 + 150 * i, 0, 100, go);
				Spr(card);
				Emitter(card);
				cards[i] = card.AddComponent<MemoryCard>();
				cards[i].id = card.name;
			}
		});
		AssertActive(memory);
		Sprite first = cards[0].GetComponent<Sprite>(), second = cards[1].GetComponent<Sprite>();
		// A clicked card shows a face UV; after a mismatched second card and one second, both are
		// blank again.
		Click(cards[0], 0.1f);
		Assert.NotNull(first.GetSpriteUV());
		Click(cards[1], 1);
		Assert.True(first.GetSpriteUV() == null && second.GetSpriteUV() == null);

		// A matching pair stays clear, while the card from the earlier mismatch stays covered.
		Click(cards[0], 0.1f);
		Click(cards[2], 1);
		Assert.True(cards[0].IsClear && cards[2].IsClear && !cards[1].IsClear);
		Assert.False(Var("Rock_HolesMG_Completed"));

		Click(cards[3], 0.1f);
		Click(cards[1], 3);
		Assert.True(Var("Rock_HolesMG_GotKey"));
		AssertDone(memory, "Rock_HolesMG_Completed");
	}

	[Fact]
	public void OtterSaysSequenceRepeatedLevelsUpWrongPressFails()
	{
		OtterSaysPuzzle otters = null;
		EnterGame(() =>
		{
			var go = new GameObject("OtterSays");
			Meta(go, "Rock_OtterMG_Open");
			otters = go.AddComponent<OtterSaysPuzzle>();
			otters.m_completionAction = Queue("Rock_OtterMG_Completed");
			otters.m_levelUpAction = Queue("+Rock_OtterMG_Level");
			otters.m_failureAction = Queue("+Rock_OtterMG_Failures");
			otters.m_buttons = new OtterSaysButton[9];
			otters.m_otters = new Sprite[9];
			otters.m_splashes = new Sprite[9];
			for (int i = 0; i < 9; i++)
			{
				// The nine rocks form a 3×3 grid at x = -200, 0, 200 and y = 200, 0, -200, filled
				// row by row from the top.
				float x = -200 + 200 * (i % 3), y = 200 - 200 * (i / 3);
				var rock = Obj("Rock", x, y, 80);
				Emitter(rock);
				(otters.m_buttons[i] = rock.AddComponent<OtterSaysButton>()).m_index = i + 1;
				otters.m_otters[i] = Spr("Otter", x, y + 50);
				otters.m_splashes[i] = Spr("Splash", x, y + 50);
			}
		});
		StateManager.Set("Rock_OtterMG_Open", true);
		UnityHost.StepSeconds(3);
		AssertActive(otters);

		// Pressing a rock before the sequence is played counts one failure.
		Click(otters.m_buttons[0], 4);
		Assert.Equal(1, StateManager.GetInt("Rock_OtterMG_Failures"));
		// The test expects the puzzle to play this fixed order, one more entry per level.
		int[] sequence = { 3, 1, 4, 1, 5, 9 };
		for (int level = 0; level < sequence.Length; level++)
		{
			Assert.Equal(level, StateManager.GetInt("Rock_OtterMG_Level"));
			for (int i = 0; i <= level; i++) Click(otters.m_buttons[sequence[i] - 1], 0.1f);
			// The pause grows with the level: level 0 waits 2 + 1.5 × 2 = 5 seconds, level 5 waits
			// 12.5, covering the level-up and the next playback.
			UnityHost.StepSeconds(2 + 1.5f * (level + 2));
		}
		AssertDone(otters, "Rock_OtterMG_Completed");
	}

	[Fact]
	public void SocketCanistersToggleLinkedOnesAllInCompletes()
	{
		SocketMaster sockets = null;
		var c = new SocketCanister[3];
		EnterGame(() =>
		{
			// All three canisters share the bool CanistersPlaced, so the master is inactive until
			// it is set.
			sockets = Add<SocketMaster>("SocketMaster", 0, 0);
			sockets.m_completedStateVar = "Hub_SocketMG_Completed";
			sockets.m_canisters = c;
			for (int i = 0; i < 3; i++)
			{
				var go = Obj("Canister", -200 + 200 * i, 0, 100);
				Spr(go);
				Meta(go, "Hub_SocketMG_CanistersPlaced");
				c[i] = go.AddComponent<SocketCanister>();
				c[i].m_emitter = Emitter(go);
			}
			// Each canister toggles itself and the next one, and the last toggles only itself.
			c[0].m_linkedCanisters = new SocketCanister[] { c[0], c[1] };
			c[1].m_linkedCanisters = new SocketCanister[] { c[1], c[2] };
			c[2].m_linkedCanisters = new SocketCanister[] { c[2] };
		});
		Assert.False(sockets.Active);
		StateManager.Set("Hub_SocketMG_CanistersPlaced", true);
		AssertActive(sockets);

		// Tracing from all off: clicking 1 turns on 1 and 2, clicking 2 turns 2 off, clicking 0
		// turns on 0 and turns 1 off, and clicking 1 then turns on 1 and 2, so all three are
		// engaged.
		Click(c[1], 0.1f);
		Assert.True(!c[0].Engaged && c[1].Engaged && c[2].Engaged);
		Click(c[2], 0.1f);
		Click(c[0], 0.1f);
		Assert.True(c[0].Engaged && !c[1].Engaged && !c[2].Engaged && !Var("Hub_SocketMG_Completed"));
		Click(c[1], 3);
		AssertDone(sockets, "Hub_SocketMG_Completed");
	}

	static TileRotatePuzzle MakeTiles(int n)
	{
		// The completion bool and the queue's bool share one name, so finishing sets it twice.
		var tiles = Add<TileRotatePuzzle>("TileRotatePuzzle", 0, 0);
		tiles.m_completionBool = "Rock_PathHigh_TilesMG_Completed";
		tiles.m_completionAction = Queue("Rock_PathHigh_TilesMG_Completed");
		// The tiles sit at x = -150, 0, 150 and y = 200 as children of the puzzle, whose
		// GetComponentsInChildren finds them.
		for (int i = 0; i < n; i++) Add<TileRotateTile>("Tile", -150 + 150 * i, 200, 100, tiles.gameObject);
		return tiles;
	}

	[Fact]
	public void FrogHeadsTurnLinkedHeadsAllFacingOneWayCompletes()
	{
		FrogMaster frogs = null;
		var heads = new FrogHead[2];
		EnterGame(() =>
		{
			var go = new GameObject("FrogMaster");
			for (int i = 0; i < 2; i++)
			{
				var head = Obj("Frog", -150 + 300 * i, 0, 100, go);
				Spr(head);
				// Only the second head waits for the HeadsPlaced bool.
				if (i > 0) Meta(head, "Garden_FrogsMG_HeadsPlaced");
				var h = heads[i] = head.AddComponent<FrogHead>();
				h.m_index = i;
				// Head orientations start at 1 and 2, and each head has eight orientation UVs.
				h.m_initialOrientation = i + 1;
				h.m_spew = h.m_ripples = Emitter(head);
				h.m_spriteUVs = Uvs(8);
			}
			heads[0].m_linkedFrogHeads = new FrogHead[] { heads[0] };
			// Head 1 turns both heads, head 0 only itself; so head 1's two clicks also turn head
			// 0, which then needs one more click of its own.
			heads[1].m_linkedFrogHeads = heads;
			frogs = go.AddComponent<FrogMaster>();
			frogs.m_completionAction = Queue("Garden_FrogsMG_CrownGold");
		});
		Assert.False(frogs.Active);
		StateManager.Set("Garden_FrogsMG_HeadsPlaced", true);
		AssertActive(frogs);

		Click(heads[1], 0.3f);
		Click(heads[1], 0.3f);
		Assert.True(heads[1].Correct && !heads[0].Correct && !Var("Garden_FrogsMG_CrownGold"));
		Click(heads[0], 1);
		Assert.True(heads[0].Correct && heads[0].m_spew.emit);
		AssertDone(frogs, "Garden_FrogsMG_CrownGold");
	}

	[Fact]
	public void JigsawTakesItemsAsPiecesSavesAndLocksPlacedOnes()
	{
		JigsawPuzzle jigsaw = null;
		InventoryButton slot = null;
		EnterGame(() =>
		{
			// Both pieces' items are enabled before the inventory is built, so they are carried
			// from the start.
			StateManager.Set("Hub_AssemblyMG_GotPiece0", true);
			StateManager.Set("Hub_AssemblyMG_GotPiece1", true);
			// the inventory: its tab, one slot, the carried item
			var tab = Add<InventoryTab>("InventoryTab", 0, 0);
			tab.m_labelSprite = tab.m_closeButtonSprite = tab.m_tooltipBacking = Spr("Label", 0, -330);
			var display = Add<InventoryDisplay>("InventoryDisplay", 0, 0);
			slot = Add<InventoryButton>("Slot", -400, -340, 60);
			display.m_itemGraphicSlots = new Sprite[] { Spr(slot.gameObject) };
			display.m_itemCountSlots = new Sprite[] { Spr("Count", -380, -360) };
			display.m_quantitySpriteUVs = new SpriteUV[0];
			display.m_inventoryItemCursorFollower = Add<CursorFollower>("Carried", 0, 0);
			display.m_inventoryItems = new InventoryItem[2];

			var go = new GameObject("Jigsaw");
			// The catcher sits at z 200 with a 500×300 collider; clicks that drop a carried piece
			// land on it.
			go.transform.position = new Vector3(0, 50, 200);
			go.AddComponent<BoxCollider>().size = new Vector3(500, 300, 1);
			jigsaw = go.AddComponent<JigsawPuzzle>();
			jigsaw.m_stateVarBase = "Hub_AssemblyMG";
			jigsaw.m_completedStateVar = "Hub_AssemblyMG_Completed";
			jigsaw.m_completionAction = Queue("Hub_AssemblyMG_BookFixed");
			jigsaw.m_placementSounds = jigsaw.m_addSounds = new AudioClip[0];
			jigsaw.m_pieces = new JigsawPiece[2];
			// the pieces are not under the catcher, which sets its own layer recursively
			var board = new GameObject("Board");
			board.transform.position = go.transform.position;
			for (int i = 0; i < 2; i++)
			{
				var item = display.m_inventoryItems[i] = ScriptableObject.CreateInstance<InventoryItem>();
				item.m_enablers = new string[] { "Hub_AssemblyMG_GotPiece" + i };
				// Placing a piece sets PiecePlaced, which disables its item in the inventory.
				item.m_disablers = new string[] { "Hub_AssemblyMG_PiecePlaced" + i };
				var piece = Obj("Piece", 0, 50, 40, board);
				piece.AddComponent<MeshRenderer>();
				MakeDraggable(piece);
				var p = jigsaw.m_pieces[i] = piece.AddComponent<JigsawPiece>();
				p.m_item = item;
				// Goals are local to the board: (-60, 0) and (60, 0), which are world (-60, 50)
				// and (60, 50).
				p.m_goalPoint = new Vector2(-60 + 120 * i, 0);
			}
		});
		var pieces = jigsaw.m_pieces;

		// the first piece dropped at its place locks at once
		Click(slot, 0.1f);
		UnityHost.ClickWorld(new Vector3(-60, 50));
		UnityHost.StepSeconds(0.5f);
		// A piece dropped on its goal is placed and locked, and the puzzle is not active while no
		// piece is loose.
		Assert.True(pieces[0].Placed && pieces[0].Locked && !jigsaw.Active);
		Assert.True(Var("Hub_AssemblyMG_PiecePlaced0") && Var("Hub_AssemblyMG_PieceLocked0"));

		// the second one, dropped away from its place, is dragged there
		Click(slot, 0.1f);
		UnityHost.ClickWorld(new Vector3(150, 120));
		UnityHost.StepSeconds(0.5f);
		// A piece dropped away from its goal is placed but not locked, which makes the puzzle
		// active until it is dragged home.
		Assert.True(pieces[1].Placed && !pieces[1].Locked);
		AssertActive(jigsaw);
		Drag(pieces[1], new Vector3(60, 50));
		UnityHost.StepSeconds(3);
		// The snapped piece ends at its goal point with a z of -10.
		Assert.Equal(new Vector3(60, 0, -10), pieces[1].transform.localPosition);
		Assert.True(Var("Hub_AssemblyMG_BookFixed"));
		Assert.Equal("True", Saved("Hub_AssemblyMG_PieceLocked1"));
		AssertDone(jigsaw, "Hub_AssemblyMG_Completed");
	}

	static HexCircuitPuzzlePiece Hex(GameObject parent, int x, int y, bool isFixed, params int[] connections)
	{
		// Each row is offset by half a cell, 50, and raised by 87, about 100 × sin 60°, giving a
		// hex layout.
		var p = Add<HexCircuitPuzzlePiece>("Hex", -100 + 100 * x + 50 * y, 87 * y, 80, parent);
		p.m_fixed = isFixed;
		p.m_gridX = x;
		p.m_gridY = y;
		// Connection numbers index the piece's m_connections; the bend below joins 0 and 4.
		foreach (int c in connections) p.m_connections[c] = true;
		return p;
	}

	[Fact]
	public void HexCircuitPowerFlowsFromSourceEveryGoalLitCompletes()
	{
		HexCircuitPuzzle hex = null;
		HexCircuitPuzzlePiece bend = null, goal1 = null, goal2 = null;
		EnterGame(() =>
		{
			StateManager.Set("gdsouth_15_HasPower", true);
			var go = new GameObject("HexCircuit");
			hex = go.AddComponent<HexCircuitPuzzle>();
			hex.m_hasPowerStateVar = "gdsouth_15_HasPower";
			hex.m_completedStateVar = "gdsouth_15_Completed";
			hex.m_aqOnComplete = Queue("gdsouth_15_GateOpen");
			var source = Hex(go, 0, 0, true, 0, 1);
			source.m_isSource = true;
			bend = Hex(go, 1, 0, false, 0, 4);
			goal1 = Hex(go, 1, 1, true, 4);
			goal2 = Hex(go, 0, 1, true, 4);
			goal1.m_isGoal = goal2.m_isGoal = true;
			goal1.m_goalAnimation = Anim(goal1.gameObject);
			goal2.m_goalAnimation = Anim(goal2.gameObject);
			hex.m_pieces = new HexCircuitPuzzlePiece[] { source, bend, goal1, goal2 };
		});
		// the bend joins the source to the first goal when turned to three steps
		int turns = (3 - bend.m_rotation + 6) % 6;
		Assert.NotEqual(0, turns);
		AssertActive(hex);
		// Before any turn, power already reaches goal 2, but not goal 1 or the bend.
		Assert.True(goal2.Lit && !goal1.Lit && !bend.Lit);

		for (int i = 0; i < turns; i++)
		{
			Assert.False(Var("gdsouth_15_Completed"));
			Click(bend, 0.3f);
		}
		Assert.True(goal1.Lit && bend.Lit);
		UnityHost.StepSeconds(3);
		Assert.True(Var("gdsouth_15_GateOpen"));
		AssertDone(hex, "gdsouth_15_Completed");
	}

	[Fact]
	public void GlassSafeWheelsAtZeroComplete()
	{
		GlassSafePuzzle safe = null;
		EnterGame(() =>
		{
			safe = Add<GlassSafePuzzle>("GlassSafe", 0, 0);
			safe.m_completedStateVar = "Castle_GlassSafe_Opened";
			safe.m_wheels = new GlassSafeWheel[3];
			for (int i = 0; i < 3; i++)
			{
				var wheel = Obj("Wheel", -200 + 200 * i, 0, 150);
				Meta(wheel, "Castle_GlassSafe_WheelsPlaced");
				safe.m_wheels[i] = wheel.AddComponent<GlassSafeWheel>();
			}
		});
		StateManager.Set("Castle_GlassSafe_WheelsPlaced", true);
		AssertActive(safe);

		foreach (GlassSafeWheel wheel in safe.m_wheels)
		{
			Assert.False(wheel.Correct || Var("Castle_GlassSafe_Opened"));
			// Each wheel gets at most six clicks, stopping as soon as it reads correct.
			for (int n = 0; n < 6 && !wheel.Correct; n++) Click(wheel, 0.4f);
		}
		UnityHost.StepSeconds(2);
		AssertDone(safe, "Castle_GlassSafe_Opened");
	}

	[Fact]
	public void ArmoireSkipRunsQueueOfEachGlyphStillLocked()
	{
		ArmoireLocks armoire = null;
		EnterGame(() =>
		{
			var go = new GameObject("ArmoireLocks");
			// The armoire's own state turns On only when all three glyph bools are true.
			Meta(go, "Castle_Armoire_Glyph0", "Castle_Armoire_Glyph1", "Castle_Armoire_Glyph2");
			armoire = go.AddComponent<ArmoireLocks>();
			armoire.m_glyphs = new MetaState[3];
			armoire.m_actionQueues = new ActionQueue[3];
			for (int i = 0; i < 3; i++)
			{
				var glyph = Obj("Glyph", -200 + 200 * i, 0, 100);
				armoire.m_glyphs[i] = Meta(glyph, "Castle_Armoire_Glyph" + i);
				var q = armoire.m_actionQueues[i] = Queue("Castle_Armoire_Glyph" + i);
				// Each glyph's launcher gets its queue as the first entry and an empty second
				// entry; a click runs the entry that matches the glyph's state.
				glyph.AddComponent<ClickLauncher>().m_queues = new LaunchInfo[] { new LaunchInfo { actionQueue = q }, new LaunchInfo() };
			}
		});
		AssertActive(armoire);

		// the player opens the middle glyph; the skip opens the others one after the other
		Click(armoire.m_glyphs[1], 0.5f);
		Assert.Equal(1, armoire.m_glyphs[1].State);
		// The skip opens the remaining glyphs one after another: after one frame glyph 0 is set
		// and glyph 2 is not yet.
		CheatAndSkip();
		UnityHost.Step();
		Assert.True(Var("Castle_Armoire_Glyph0") && !Var("Castle_Armoire_Glyph2"));
		UnityHost.StepSeconds(1);
		Assert.Equal(1, armoire.GetComponent<MetaState>().State);
		AssertDone(armoire, "Castle_Armoire_Glyph2");
	}

	static LaserGridPiece LaserPiece(GameObject level, int x, int y, float angle)
	{
		// Cells are 60 units, and their centres are offset by 30 within the level.
		var go = Obj("Piece", -30 + 60 * x, -30 + 60 * y, 0, level);
		go.transform.localRotation = Quaternion.Euler(0, 0, angle);
		Spr(go);
		// The collider is sized directly to 50×50, smaller than a cell, instead of through Obj's
		// scale.
		go.AddComponent<BoxCollider>().size = new Vector3(50, 50, 1);
		var p = go.AddComponent<LaserGridPiece>();
		p.m_gridX = x;
		p.m_gridY = y;
		// All four reflection lists and the emission list start as one shared empty array; each
		// piece then replaces only the list it needs.
		p.m_emission = p.m_reflectNorth = p.m_reflectSouth = p.m_reflectEast = p.m_reflectWest = new LaserGridDirection[0];
		return p;
	}

	// 2x2: the emitter fires north into a mirror (turned by angle) that must send it east into the target
	static LaserGridLevel LaserLevel(float mirrorAngle, LaserGridLaser laser)
	{
		var go = Obj("Level", -60, -60);
		var level = go.AddComponent<LaserGridLevel>();
		level.m_cellsX = level.m_cellsY = 2;
		level.m_cellSize = 60;
		level.m_laserPrefab = laser;
		// The emitter is at (0,0) and fires north into the mirror at (0,1), whose north reflection
		// goes east to the target at (1,1).
		LaserPiece(go, 0, 0, 0).m_emission = new LaserGridDirection[] { LaserGridDirection.North };
		LaserPiece(go, 0, 1, mirrorAngle).m_reflectNorth = new LaserGridDirection[] { LaserGridDirection.East };
		LaserPiece(go, 1, 1, 0).m_isTarget = true;
		// The level is made a prefab so the grid creates its own copy per level.
		UnityHost.MakePrefab(go);
		return level;
	}

	[Fact]
	public void LaserGridLevelsLoadMirrorsTurnTillTargetsHitProgressSaved()
	{
		LaserGrid grid = null;
		EnterGame(() =>
		{
			var go = new GameObject("LaserGrid");
			Meta(go, "Rock_DoorLock_Powered");
			grid = go.AddComponent<LaserGrid>();
			grid.m_completionActionQueue = Queue("Rock_DoorLock_Opened");
			grid.m_levelCompleteSound = UnityHost.MakeAudioClip("level complete", 0.5f);
			var laser = new GameObject("Laser", typeof(LineRenderer)).AddComponent<LaserGridLaser>();
			laser.m_endcapA = Add<MeshRenderer>("CapA", 0, 0, 0, laser.gameObject).transform;
			laser.m_endcapB = Add<MeshRenderer>("CapB", 0, 0, 0, laser.gameObject).transform;
			UnityHost.MakePrefab(laser.gameObject);
			// Level 0's mirror starts at 270° and needs one click; level 1's starts at 180° and
			// needs two. The loop below clicks level + 1 times.
			grid.m_levels = new LaserGridLevel[] { LaserLevel(270, laser), LaserLevel(180, laser) };
			grid.m_greenmen = new Greenman[2];
			for (int i = 0; i < 2; i++)
			{
				var g = grid.m_greenmen[i] = Spr("Greenman", -300, 150 - 300 * i).gameObject.AddComponent<Greenman>();
				g.m_level = i;
				g.m_mouth = g.transform;
			}
		});
		StateManager.Set("Rock_DoorLock_Powered", true);
		AssertActive(grid);

		for (int level = 0; level < 2; level++)
		{
			// Five seconds let the grid show the level before it is read.
			UnityHost.StepSeconds(5);
			Assert.Equal(level, StateManager.GetInt("Rock_DoorLock_CurrentLevel"));
			var shown = (LaserGridLevel)UnityEngine.Object.FindObjectOfType(typeof(LaserGridLevel));
			for (int turn = 0; turn <= level; turn++)
			{
				// The test takes Pieces[1] as the mirror and Pieces[2] as the target, the second
				// and third pieces made.
				Assert.False(shown.Pieces[2].IsHit || shown.Completed);
				Click(shown.Pieces[1], 0.4f);
			}
			Assert.True(shown.Pieces[2].IsHit && shown.Completed);
		}
		UnityHost.StepSeconds(5);
		Assert.True(Var("Rock_DoorLock_Opened"));
		// Progress is saved as the number of levels finished, 2.
		Assert.Equal("2", Saved("Rock_DoorLock_CurrentLevel"));
		AssertDone(grid, "Rock_DoorLock_Completed");
	}

	[Fact]
	public void JournalMachineButtonAtState1ShowsItsEntry()
	{
		JournalMachine machine = null;
		JournalMachineButton button = null;
		EnterGame(() =>
		{
			machine = Add<JournalMachine>("JournalMachine", 0, 0);
			machine.m_positionRect = new Rect(300, 100, 400, 500);
			machine.m_style = new GUIStyle();
			machine.m_scrollSkin = ScriptableObject.CreateInstance<GUISkin>();
			machine.m_hologramSprites = new Sprite[] { Spr("Hologram", 0, 200) };
			// One image is given per journal entry, so their count follows the static entry table.
			machine.m_imageContent = Uvs(JournalMachine.m_entryContent.Length);
			var go = Obj("Cartridge", -300, -200, 60);
			Meta(go, "Treasury_Journal_Cartridge0");
			// The cartridge is hidden in state 0 and shown in state 1.
			go.AddComponent<Appearance>().m_vis = new AppearanceInfo[] { new AppearanceInfo { visible = false }, new AppearanceInfo() };
			button = go.AddComponent<JournalMachineButton>();
			button.m_machine = machine;
		});
		Assert.True(Game.Shows("1. INSERT MEMORY CARTRIDGE"));

		// At state 0 the button shows no entry; it shows one only after the cartridge bool is set.
		Click(button, 0.1f);
		Assert.False(Game.Shows("Entry 1."));
		StateManager.Set("Treasury_Journal_Cartridge0", true);
		Click(button, 0.1f);
		Assert.True(Game.Shows("- Entry 1.\n\tMummy and Daddy love me very much"));
		// the other cartridges' entries, as the dictionary holds them
		for (int i = 1; i + 1 < JournalMachine.m_entryContent.Length; i++)
		{
			button.m_index = i;
			Click(button, 0.1f);
			Assert.True(Game.Shows(JournalMachine.m_entryContent[i + 1]));
		}
		Assert.Empty(UnityHost.Errors);
	}

	// The skip timer fills the hint button's meter while the puzzle is worked on; the help button shows its help.
	[Fact]
	public void TileRotateAllUpCompletesHintButtonTimesItHelpShown()
	{
		TileRotatePuzzle tiles = null;
		string text = "The barrier on the high path is made of tiles. Turn them until the way is clear.";
		EnterGame(() =>
		{
			tiles = MakeTiles(3);
			// With 10 seconds until a skip, the 5 seconds below fill the meter halfway.
			tiles.m_secondsUntilSkip = 10;
			tiles.m_helpMessage = ScriptableObject.CreateInstance<PopupMessage>();
			tiles.m_helpMessage.key = text;
		});
		UnityHost.StepSeconds(5);
		AssertActive(tiles);
		Assert.Equal(0.5f, tiles.GetHintFillFactor(), 1);
		// The expected border for fill 0.5 is 1 - (0.37171 + 0.02632) ≈ 0.602, compared to one
		// decimal place.
		Assert.Equal(1 - (0.5f * 0.74342f + 0.02632f), s_hint.m_fullButtonSprite.m_topBorder, 1);
		Assert.Same(s_hint.m_cantSkipLabel, s_hint.m_labelSprite.GetSpriteUV());

		// the button can't skip it yet
		Click(s_hint, 1);
		Assert.True(tiles.Active);
		Assert.Equal(new Vector3(450, 300), s_help.transform.position);
		Click(s_help, 1);
		Assert.True(Game.Shows(text));
		// This brings the time to 5 + 1 + 1 + 3 = 10 seconds, the skip time, so the label changes
		// to skip.
		UnityHost.StepSeconds(3);
		Assert.Same(s_hint.m_skipLabel, s_hint.m_labelSprite.GetSpriteUV());

		var all = tiles.GetComponentsInChildren<TileRotateTile>();
		foreach (TileRotateTile tile in all)
		{
			Assert.False(tile.Correct || Var("Rock_PathHigh_TilesMG_Completed"));
			// Each tile gets at most four clicks, one full turn, stopping as soon as it is
			// correct.
			for (int n = 0; n < 4 && !tile.Correct; n++) Click(tile, 0.4f);
		}
		// Completion is set at once; the barrier bool follows three seconds later, after which the
		// tiles are inactive.
		Assert.True(Var("Rock_PathHigh_TilesMG_Completed") && !Var("Rock_PathHigh_BarrierRemoved"));
		UnityHost.StepSeconds(3);
		Assert.True(Var("Rock_PathHigh_BarrierRemoved") && !all[0].gameObject.active);
		Assert.Equal(new Vector3(950, 300), s_help.transform.position);
		AssertDone(tiles, "Rock_PathHigh_TilesMG_Completed");
	}

	// the headgear puzzle sits in a zoom-up: it is worked on, and so timed, only while that is open
	[Fact]
	public void HeadgearInZoomupWorkedOnWhileOpenAllTilesRightComplete()
	{
		Zoomup zoomup = null;
		Headgear headgear = null;
		GameObject hotspot = null;
		EnterGame(() =>
		{
			hotspot = Obj("Hotspot", 300, 200, 100);
			zoomup = new GameObject("Zoomup", typeof(Camera)).AddComponent<Zoomup>();
			zoomup.m_origin = hotspot.transform;
			zoomup.m_blocker = Obj("Blocker", 0, 0, 640);
			zoomup.m_frame = Add<MeshRenderer>("Frame", 0, 0);
			// a zoom-up's content stands in front of its blocker (-1000 when open)
			var root = new GameObject("Headgear");
			// At z -1500 the root stands in front of the blocker, and the closed layer keeps it
			// unclickable until the zoom-up opens.
			root.transform.position = new Vector3(0, 0, -1500);
			zoomup.m_root = root.transform;
			headgear = root.AddComponent<Headgear>();
			headgear.m_completedStateVar = "Castle_HeadgearMG_Completed";
			headgear.m_actionQueueOnComplete = Queue("Castle_HeadgearMG_GotCrown");
			headgear.m_tiles = new HeadgearTile[4];
			for (int i = 0; i < 4; i++)
			{
				var t = headgear.m_tiles[i] = Add<HeadgearTile>("Tile", -150 + 100 * i, 0, 80, root);
				Spr(t.gameObject);
				t.m_parentPuzzle = headgear;
				t.m_correctUV = Uv("right");
			}
			Layer.SetLayerRecursive(root, Layer.ZoomupClosed);
			hotspot.AddComponent<OpenZoomup>().m_zoomup = zoomup;
		});
		UnityHost.StepSeconds(2);
		// While the zoom-up is closed, the puzzle is active but not the current puzzle, so the
		// hint stays in hint mode and the timer stays at 0.
		Assert.True(headgear.Active && Puzzle.m_activePuzzle == null);
		Assert.Equal(HintMode.HINT, HintStatus.DetectCurrentMode());
		Assert.Equal(0, headgear.GetHintFillFactor());
		Assert.Contains(headgear.m_tiles, t => !t.Correct);

		Click(hotspot.transform, 1);
		AssertActive(headgear);
		Assert.True(headgear.GetHintFillFactor() > 0);
		zoomup.Close();
		UnityHost.StepSeconds(1);
		// Closing the zoom-up leaves no current puzzle.
		Assert.True(Puzzle.m_activePuzzle == null);

		Click(hotspot.transform, 1);
		AssertActive(headgear);
		foreach (HeadgearTile tile in headgear.m_tiles)
		{
			if (tile.Correct) continue;
			Assert.False(Var("Castle_HeadgearMG_Completed"));
			// One click per wrong tile must set its correct UV.
			Click(tile, 0.5f);
			Assert.Same(tile.m_correctUV, tile.GetComponent<Sprite>().GetSpriteUV());
		}
		UnityHost.StepSeconds(3);
		Assert.True(Var("Castle_HeadgearMG_GotCrown"));
		AssertDone(headgear, "Castle_HeadgearMG_Completed");

		// the tiles are shuffled evenly: over many starts the first is set right as often as the last
		int[] right = new int[4];
		for (int run = 0; run < 1000; run++)
		{
			// Sending Start again reshuffles the tiles in place, 1000 times; over those runs the
			// first and last tiles must be set right within 60 counts of each other.
			headgear.SendMessage("Start");
			for (int i = 0; i < 4; i++) right[i] += headgear.m_tiles[i].Correct ? 1 : 0;
		}
		Assert.InRange(right[0] - right[3], -60, 60);
	}
}
