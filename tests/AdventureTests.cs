// The adventure (J14-J22) played as its scenes hold it; the HUD, kept over loads, is built at the title.
using System.IO;
using System.Linq;
using UnityEngine;
using static UnityEngine.UnityHost;
using Xunit;

/// <summary>
/// Plays the game's adventure scenes on the UnityHost test host: each test registers scenes built
/// in code, goes from the title into one of them, then clicks, drags and steps time while asserting
/// on state variables, shown sprites, GUI text and the loaded level. Play is the shared entry: it
/// starts the title (optionally on an existing save), builds the HUD under a persistent object,
/// registers the new-game and target scenes and clicks through profile creation and Play. Small
/// builders (Add, Spr, Box, With, Set, Queue, Thing, Tray) create components and fill their fields
/// by name through reflection, the way a scene file would. The static hud transform is shared:
/// HintHud, BookHud and ThaumHud parent their objects to it, so they must run inside Play's
/// hudBuild callback. Most tests end by asserting that Errors is empty.
/// </summary>
public class AdventureTests
{
	/// <summary>
	/// Assigned inside Play's HUD build to a new "HUD" object carrying DontDestroyOnLoad; being
	/// static, it keeps the previous test's value until a later Play with a hudBuild replaces it.
	/// </summary>
	static Transform hud;

	// title (+ HUD) -> new profile or the last one -> Play -> the scene: systems, a Node, build
	static string Play(string scene, System.Action build, string save = null, System.Action hudBuild = null)
	{
		// A null save means a new profile, so only this path drives the name field and the Ok
		// button below.
		bool fresh = save == null;
		// StartTitle returns the save in use; Play hands it back so a later Play can restart on
		// the same profile and skip profile creation.
		save = Game.StartTitle(save);
		// hud is assigned before hudBuild runs because every HUD builder parents its objects to
		// it.
		if (hudBuild != null) Game.Build(() => { hud = new GameObject("HUD", typeof(DontDestroyOnLoad)).transform; hudBuild(); });
		Scene("Ascent_NewGame", () => { });
		// Registered before Play is clicked, so a load of this name finds its builder.
		Scene(scene, build);
		if (fresh)
		{
			// TypeText makes the next drawn TextField return "Tester"; one Step draws a GUI pass
			// so the field takes it before Ok is looked for.
			TypeText("Tester");
			Step();
			// ClickButton steps up to 300 frames until an enabled "Ok" button is drawn and
			// clicked; false fails the test.
			Assert.True(ClickButton("Ok"));
			Wait(1);
		}
		Assert.True(ClickButton("Play"));
		Wait(2);
		// Whatever level the Play click led to, the test goes on in scene: when another level is
		// loaded, scene is loaded directly and given a second.
		if (Application.loadedLevelName != scene) Load(scene);
		return save;
	}

	static void Scene(string name, System.Action build)
	{
		// Every scene builds the game's systems first, then a GameObject with a Node component,
		// then the test's objects, so build can rely on both existing.
		RegisterScene(name, () => { GameScenes.BuildSystems(); new GameObject("Node", typeof(Node)); build(); });
	}

	static void Load(string scene) { LoadScene(scene); Wait(1); }
	/// <summary>
	/// StepSeconds advances the host by that much game time; half a second when no value is given.
	/// </summary>
	static void Wait(float seconds = 0.5f) { StepSeconds(seconds); }

	// scenes whose objects zip forward (z -1000) have their camera further back

	// sets fields by name, as a scene file does
	static T Set<T>(T o, params object[] fields)
	{
		// fields alternates name and value, so i steps by two and fields[i + 1] is the value for
		// fields[i].
		for (int i = 0; i < fields.Length; i += 2)
		{
			// GetField with a bare name finds only public fields; an unknown name leaves f null
			// and the next line throws NullReferenceException.
			var f = o.GetType().GetField((string)fields[i]);
			// float fields go through Convert.ToSingle so callers can pass int literals such as 2
			// or 100; any other value is assigned as given and must already match the field's
			// type.
			f.SetValue(o, f.FieldType == typeof(float) ? System.Convert.ToSingle(fields[i + 1]) : fields[i + 1]);
		}
		return o;
	}

	/// <summary>
	/// Naming assets lets assertions compare what is shown by name, as in Shown("Journal").name.
	/// </summary>
	static T Name<T>(T o, string name) where T : Object { o.name = name; return o; }

	static SpriteUV UV(string name, float size = 50)
	{
		// A square SpriteUV of size by size over the whole texture (rect 0,0,1,1), named so a test
		// can tell which one a sprite shows.
		return Name(Set(ScriptableObject.CreateInstance<SpriteUV>(), "size", new Vector2(size, size), "uv", new Rect(0, 0, 1, 1)), name);
	}

	static T Add<T>(string name, float x, float y, float z = 0, Transform parent = null) where T : Component
	{
		var go = new GameObject(name);
		// The parent is set before the position, so x, y and z are world coordinates whether or
		// not there is a parent.
		go.transform.parent = parent;
		go.transform.position = new Vector3(x, y, z);
		// Components a new GameObject already has, such as Transform in Add<Transform>, are
		// returned instead of being added a second time.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	static Sprite Spr(string name, float x, float y, float z, Transform parent, string uv = null, float size = 50)
	{
		// With no uv name the sprite starts blank (null UV) until the game gives it one.
		return Set(Add<Sprite>(name, x, y, z, parent), "m_spriteUV", uv == null ? null : UV(uv, size));
	}

	static T Box<T>(T c, float w = 50, float h = 0) where T : Component
	{
		// A height of zero or less makes the collider square: Box(c, 80) gives 80 by 80, Box(c,
		// 1024, 768) gives 1024 by 768; depth is always 1.
		c.gameObject.AddComponent<BoxCollider>().size = new Vector3(w, h > 0 ? h : w, 1);
		return c;
	}

	/// <summary>
	/// Adds a further component to the same GameObject and returns it, so builders can chain on one
	/// object.
	/// </summary>
	static T With<T>(Component c) where T : Component { return c.gameObject.AddComponent<T>(); }

	/// <summary>
	/// Reuses the object's Animation or adds one, then adds a clip named "&lt;object name&gt; clip"
	/// of the given length.
	/// </summary>
	static void Clip(Component c, float length)
	{
		(c.GetComponent<Animation>() ?? With<Animation>(c)).AddClip(new AnimationClip { name = c.name + " clip", length = length }, c.name + " clip");
	}

	/// <summary>
	/// GameObject.Find returns null when no active object has the name, which Assert.Null uses to
	/// check an object is gone.
	/// </summary>
	static GameObject Go(string name) { return GameObject.Find(name); }
	static Vector3 At(string name) { return Go(name).transform.position; }
	static void ClickAt(string name) { ClickWorld(At(name)); }
	/// <summary>
	/// The UV the named object's Sprite currently shows; null when the sprite is blank.
	/// </summary>
	static SpriteUV Shown(string name) { return Go(name).GetComponent<Sprite>().GetSpriteUV(); }
	static T Find<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }
	static T[] FindAll<T>() where T : Object { return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	static bool Var(string name) { return StateManager.GetBool(name); }
	static void SetTrue(string name) { StateManager.Set(name, true); }

	static void Drag(Vector3 from, Vector3 to)
	{
		// Both ends become screen points through the main camera; the press, two frames of
		// movement and the release each get their own Step, so the game sees a down, a move and an
		// up in separate frames.
		Vector3 a = Camera.main.WorldToScreenPoint(from), b = Camera.main.WorldToScreenPoint(to);
		MouseDown(a.x, a.y);
		Step();
		SetMouse(b.x, b.y);
		Step(2);
		MouseUp(b.x, b.y);
		Step();
	}

	// a queue: set var (if any), then the actions
	static ActionQueue Queue(string name, string var, params System.Type[] more)
	{
		// Index 0 of m_actions is always a SetStateVarsAction, setting var or nothing when var is
		// null; the types in more follow from index 1, which is why tests reach m_actions[1] and
		// m_actions[2].
		var q = new GameObject(name).AddComponent<ActionQueue>();
		var set = Set(With<SetStateVarsAction>(q), "m_bools", var == null ? new StateBool[0] : new[] { new StateBool(var) }, "m_ints", new StateInt[0]);
		// Each extra type is added as a component on the queue's own GameObject and cast to
		// Action.
		q.m_actions = new Action[] { set }.Concat(more.Select(t => (Action)q.gameObject.AddComponent(t))).ToArray();
		return q;
	}

	static InventoryItem Item(string name, string key, params string[] enablers)
	{
		// m_name is the item's key, m_icon a UV named "<name> icon", m_enablers the state
		// variables listed as enablers.
		return Name(Set(ScriptableObject.CreateInstance<InventoryItem>(), "m_name", key, "m_icon", UV(name + " icon"), "m_enablers", enablers), name);
	}

	// in state 0 until doneVar: a click runs click, the item dropped on it use
	static GameObject Thing(string name, float x, float y, string doneVar, ActionQueue click, InventoryItem item = null, ActionQueue use = null)
	{
		// An 80-unit sprite with an 80-unit collider, its UV named like the object.
		var s = Box(Spr(name, x, y, 0, null, name, 80), 80);
		// Meta state 0 carries no condition; state 1 is tied to the bool doneVar.
		With<MetaState>(s).m_states = new[] { new MetaStateInfo(), new MetaStateInfo { id = 1, bools = new[] { new StateBool(doneVar) } } };
		// The launch entry for state 0 runs click; the one for state 1 (msiID 1) has no queue.
		With<ClickLauncher>(s).m_queues = new[] { new LaunchInfo { actionQueue = click }, new LaunchInfo { msiID = 1 } };
		// Only with an item: dropping it runs use, with m_info pairing a true bool for the default
		// state and an entry for state 1.
		if (item != null) Set(With<ItemClickLauncher>(s), "m_item", item, "m_actionQueue", use, "m_info", new[] { new LinkedBool { val = true }, new LinkedBool { msiID = 1 } });
		return s.gameObject;
	}

	// the inventory tray (y -300 up, -400 down): two slots, counts, the carried-item cursor
	static InventoryDisplay Tray(params InventoryItem[] items)
	{
		// The tab is placed at y -300; J14 asserts -400 while the tray is down and -300 while it
		// is up.
		var tab = Add<InventoryTab>("InventoryTab", 0, -300);
		Set(tab, "m_labelSprite", Spr("TabLabel", 0, -240, -1, tab.transform), "m_closeButtonSprite", Spr("TabClose", 90, -240, -1, tab.transform),
			"m_tooltipBacking", Spr("Tooltip", 0, -260, -1, tab.transform), "m_mouseOutHeight", -150, "m_guiskin", ScriptableObject.CreateInstance<GUISkin>());
		var d = Add<InventoryDisplay>("InventoryDisplay", 0, -300, 0, tab.transform);
		Set(d, "m_inventoryItems", items, "m_quantitySpriteUVs", new[] { UV("x2"), UV("x3") }, "m_cancelItemSound", MakeAudioClip("cancel", 0.5f),
			"m_retractDelayAfterItemAnimation", 0.5f, "m_inventoryItemCursorFollower", Add<CursorFollower>("Cursor", 0, 0, -5));
		// Two slots at x -50 and 50 with 60-unit colliders; with three items in J14, the third
		// kind has no slot.
		d.m_itemGraphicSlots = Enumerable.Range(0, 2).Select(i => Box(Spr("Slot" + i, -50 + 100 * i, -300, -1, d.transform), 60)).ToArray();
		// Count sprites sit 20 right of and 20 below their slots: x -30 and 70, y -320.
		d.m_itemCountSlots = Enumerable.Range(0, 2).Select(i => Spr("Count" + i, -30 + 100 * i, -320, -2, d.transform)).ToArray();
		// Each slot gets an InventoryButton numbered 0 or 1 to match its index.
		for (int i = 0; i < 2; i++) With<InventoryButton>(d.m_itemGraphicSlots[i]).m_slotNumber = i;
		return d;
	}

	[Fact]
	public void J14_InventoryTakesItemsCountsThemAndUsesThemOnWhatWantsThem()
	{
		// Two enablers let the test hold a second screwdriver by setting "gotAnotherScrewdriver";
		// doorOpen is its disabler.
		var screwdriver = Item("Screwdriver", "Item_Screwdriver", "gotScrewdriver", "gotAnotherScrewdriver");
		screwdriver.m_disablers = new[] { "doorOpen" };
		InventoryDisplay d = null;
		Play("Hub_Workshop", () =>
		{
			var gold = Item("Gold seahorse", "Item_SeahorseGold", "Hub_Main_GotSeahorseGold");
			d = Tray(screwdriver, Item("Green seahorse", "Item_SeahorseGreen", "Hub_Main_GotSeahorseGreen"), gold);
			var pickGold = Queue("PickupGold", null, typeof(GetItemAction));
			Set(pickGold.m_actions[1], "m_item", gold, "m_stateVar", "Hub_Main_GotSeahorseGold",
				"m_sprite", Thing("Shelf", -200, -100, "Hub_Main_GotSeahorseGold", pickGold).GetComponent<Sprite>());
			var pickup = Queue("Pickup", null, typeof(GetItemAction));
			Set(pickup.m_actions[1], "m_item", screwdriver, "m_stateVar", "gotScrewdriver",
				"m_sprite", Thing("Toolbox", -200, 100, "gotScrewdriver", pickup).GetComponent<Sprite>());
			Thing("Door", 200, 100, "doorOpen", null, screwdriver, Queue("OpenDoor", "doorOpen"));
			Thing("Window", 0, 100, "testBool", null, Item("Hammer", "Item_Hammer"), Queue("OpenWindow", "testBool"));
		});
		// The screwdriver is the first item taken, so the assertions follow slot 0 and count 0.
		Sprite slot = d.m_itemGraphicSlots[0], count = d.m_itemCountSlots[0];
		Assert.Equal(-400f, At("InventoryTab").y, 1);
		var doorUser = Go("Door").GetComponent<ItemClickLauncher>();
		doorUser.enabled = false;
		doorUser.enabled = true;

		// the toolbox gives a screwdriver, flying to the first slot; a second one shows "x2"
		ClickAt("Toolbox");
		Wait(3);
		Assert.Same(screwdriver.m_icon, slot.GetSpriteUV());
		SetTrue("gotAnotherScrewdriver");
		// With both enablers true the count shows "x2", the first of the quantity UVs.
		Assert.Equal("x2", count.GetSpriteUV().name);

		// the door wants it, so the tray is up; hovering the slot names it
		Assert.Equal(-300f, At("InventoryTab").y, 1);
		// The mouse rests over slot 0's screen point for half a second before the tooltip text is
		// checked.
		Vector3 over = Camera.main.WorldToScreenPoint(slot.transform.position);
		SetMouse(over.x, over.y);
		Wait();
		Assert.True(Game.Shows("Screwdriver"));

		// dropped on the window (it wants a hammer) it flies back
		Drag(slot.transform.position, At("Window"));
		// Right after the drop on the window an actor named for the screwdriver exists; testBool
		// stays false.
		Assert.NotNull(Go("Inventory Pickup Actor Screwdriver"));
		Wait(2);
		Assert.False(Var("testBool"));

		// used on the door: it opens, one is left, the tray goes down
		Drag(slot.transform.position, At("Door"));
		Wait(2);
		Assert.True(Var("doorOpen"));
		Assert.Same(screwdriver.m_icon, slot.GetSpriteUV());
		// One screwdriver left, so the count sprite is blank again.
		Assert.Null(count.GetSpriteUV());
		Assert.Equal(-400f, At("InventoryTab").y, 1);

		// a third kind of item has no slot to fly to: it is taken all the same and the tray goes down again
		SetTrue("Hub_Main_GotSeahorseGreen");
		ClickAt("Shelf");
		Wait(3);
		Assert.True(Var("Hub_Main_GotSeahorseGold"));
		Assert.Equal(-400f, At("InventoryTab").y, 1);
		Assert.Empty(Errors);
	}

	// three labels, the Shell required, four optional objects
	static void RockHO()
	{
		var ho = Add<HiddenObjectScene>("HiddenObjectScene", 0, 0);
		Clip(ho, 1);
		// Three labels at x -300, 0 and 300, y -350, each with a MeshRenderer.
		ho.m_labels = Enumerable.Range(0, 3).Select(i => With<MeshRenderer>(Add<HiddenObjectLabel>("Label" + i, -300 + 300 * i, -350)).GetComponent<HiddenObjectLabel>()).ToArray();
		ho.m_objectStrikeouts = Enumerable.Range(0, 3).Select(i => Spr("Strikeout" + i, -300 + 300 * i, -350, -1, null, "strike")).ToArray();
		// Five objects from x -400 to 400 in steps of 200 at y 100, each with a 40-unit collider,
		// m_name "HO_" plus its name and a half-second clip.
		var objects = new[] { "Shell", "Pearl", "Anchor", "Coin", "Bottle" }.Select((n, i) =>
		{
			var o = Set(Box(Add<HiddenObject>(n, -400 + 200 * i, 100), 40), "m_name", "HO_" + n);
			o.GetComponent<Sprite>().m_spriteUV = UV(n);
			Clip(o, 0.5f);
			return o;
		}).ToArray();
		// Take(1) makes the Shell the only required object; Skip(1) makes the other four optional.
		Set(ho, "m_requiredObjects", objects.Take(1).ToArray(), "m_optionalObjects", objects.Skip(1).ToArray(),
			"m_hintPrefab", MakePrefab(new GameObject("Sparkle")), "m_hidingAnimation", ho.animation,
			"m_hoFindingSounds", new[] { MakeAudioClip("found", 0.5f) }, "m_actionQueue", Queue("HODone", "Rock_HO_Completed"));
		// A click absorber covering 1024 by 768 at z 10, with spark emitter and cursor sprite.
		var absorber = Box(Add<HiddenObjectClickAbsorber>("ClickAbsorber", 0, 0, 10), 1024, 768);
		Set(absorber, "emitter", Add<ParticleEmitter>("MissSparks", 0, 0, 0, absorber.transform), "clickypantsCursor", Spr("ClickypantsCursor", 0, 0, -20, null, "cursor"));
	}

	/// <summary>
	/// Objects that still have a collider are the ones the test treats as chosen and clickable.
	/// </summary>
	static HiddenObject[] Clickable() { return FindAll<HiddenObject>().Where(o => o.collider != null).ToArray(); }
	/// <summary>
	/// Label texts come from each label's TextMesh.
	/// </summary>
	static string[] Labels() { return Find<HiddenObjectScene>().m_labels.Select(l => l.GetComponent<TextMesh>().text).ToArray(); }
	/// <summary>
	/// A strikeout counts as struck while its renderer is enabled.
	/// </summary>
	static int Struck() { return Find<HiddenObjectScene>().m_objectStrikeouts.Count(s => s.renderer.enabled); }
	static void FindTheRest() { foreach (var o in Clickable()) ClickWorld(o.transform.position); }

	[Fact]
	public void J15_HiddenObjectSceneFindsSavesRestoresAndPunishesSpamming()
	{
		string save = Play("Rock_HO", RockHO);

		// the Shell and two optional objects chosen by the profile's seed fill the labels; the rest can't be clicked
		var chosen = Clickable();
		Assert.Contains(chosen, o => o.name == "Shell");
		string[] labels = Labels();
		Assert.Equal(chosen.Select(o => o.name).OrderBy(n => n), labels.OrderBy(n => n));

		// three quick misses block clicks for a while
		for (int i = 0; i < 3; i++) Click(100, 700);
		ClickAt(chosen[0].name);
		Wait(3);
		Assert.Equal(0, Struck());
		Wait(2);

		// a click finds it: label struck, find saved in the profile
		ClickAt(chosen[0].name);
		Wait(3);
		Assert.False(chosen[0].gameObject.active);
		Assert.Equal(1, Struck());
		string vars = File.ReadAllText(Path.Combine(ProfileManager.CurrentProfile.FolderPath, "vars.txt"));
		// vars.txt holds "name<TAB>value" lines; exactly one of Rock_HO_FoundObject_0 to 2 must
		// read True.
		Assert.Single(Enumerable.Range(0, 3), i => vars.Contains("Rock_HO_FoundObject_" + i + "\tTrue"));

		// a restart: the same objects, the found one gone and struck
		Play("Rock_HO", RockHO, save);
		Assert.Equal(labels, Labels());
		Assert.Null(Go(chosen[0].name));
		Assert.Equal(1, Struck());

		// the other two found: fanfare and completion
		FindTheRest();
		Wait(3);
		Assert.Contains("fanfare", PlayedAudio);
		Assert.True(Var("Rock_HO_Completed"));
		Assert.Empty(Errors);
	}

	[Fact]
	public void J16_ItemParadeGivesItsItemsThenLeaves()
	{
		Play("Rock_HO", () =>
		{
			// Registered inside the build so the parade's exit node, Rock_Beach, can be loaded
			// later.
			Scene("Rock_Beach", () => { });
			RockHO();
			var items = new[] { "Shell", "Pearl" }.Select(n => new ItemParadePair
			{
				item = Item(n, "HO_" + n, "Rock_HO_Got" + n), largeSprite = UV("big " + n, 120), m_stateVariable = "Rock_HO_Got" + n
			}).ToArray();
			Tray(items.Select(p => p.item).ToArray());
			// The parade item prefab: a blank sprite with a one-unit collider, an ItemParadeItem
			// and a half-second clip.
			var prefab = Box(Spr("ParadeItem", 0, 0, 0, null), 1);
			With<ItemParadeItem>(prefab);
			Clip(prefab, 0.5f);
			var parade = Add<ItemParade>("ItemParade", 0, 0, -2000);
			Clip(parade, 1);
			Set(parade, "m_children", new[] { new GameObject("ParadeBacking") }, "m_itemPrefab", MakePrefab(prefab.gameObject).GetComponent<Sprite>(),
				"m_items", items, "m_appearSFX", new[] { MakeAudioClip("pop", 0.2f) },
				"m_setToTrueWhenDone", new[] { "Rock_HO_ParadeDone" }, "m_exitNode", "Rock_Beach");
		});
		Assert.Null(Go("ParadeBacking"));
		FindTheRest();
		Wait(4);
		Assert.NotNull(Go("ParadeBacking"));
		// Both parade items end hidden once their items are given.
		Assert.Equal(2, FindAll<ItemParadeItem>().Count(i => !i.renderer.enabled));
		Assert.True(Var("Rock_HO_GotShell") && Var("Rock_HO_GotPearl") && Var("Rock_HO_ParadeDone") && Var("Rock_HO_Completed"));
		Wait(5);
		Assert.Equal("Rock_Beach", Application.loadedLevelName);
		Assert.Empty(Errors);
	}

	// the HUD's hint button (screen 962,54) and meter
	static void HintHud(float secondsToFill)
	{
		// HintStatus fills over secondsToFill seconds.
		Add<HintStatus>("HintStatus", 0, 0, 0, hud).m_secondsToFill = secondsToFill;
		// Hint button at world (450, -330); with world (x, y) at screen (x + 512, y + 384) in
		// these tests, ClickHint's (962, 54) hits it.
		var hb = Box(Add<HintButton>("HintButton", 450, -330, -0.5f, hud), 80);
		With<Button3D>(hb);
		Set(hb, "m_fullButtonSprite", Spr("OrbFull", 450, -330, -0.6f, hb.transform, "orb full", 80), "m_hintLabel", UV("Hint"),
			"m_backgroundButtonSprite", Spr("OrbEmpty", 450, -330, -0.6f, hb.transform, "orb empty", 80), "m_labelSprite", Spr("HintLabel", 450, -300, -0.7f, hb.transform));
	}

	static void ClickHint() { Click(962, 54); }

	[Fact]
	public void J17_DetailsLockNearTheirGoalsAndAllLockedCompletes()
	{
		Play("Castle_Details", () =>
		{
			Scene("Castle_Hall", () => { });
			// A ring prefab with a two-second lifetime, used as the scene's hint effect.
			var ring = Set(Add<HOHintRing>("HintRing", 0, 0), "m_lifeTime", 2);
			With<ParticleEmitter>(ring);
			MakePrefab(ring.gameObject);
			var blocker = Add<HiddenObjectClickAbsorber>("ClickAbsorber", 0, 0, 20);
			Set(blocker, "emitter", With<ParticleEmitter>(blocker), "clickypantsCursor", Spr("ClickypantsCursor", 0, 0, -30, null, "cursor"));
			var effect = MakePrefab(new GameObject("Twinkle", typeof(ParticleEmitter), typeof(DetailFoundEffect)));
			var details = Enumerable.Range(0, 2).Select(i =>
			{
				// Details rest at x -300 and 300, y -200, z -20, with 60-unit colliders.
				var d = Box(Add<Detail>("Detail" + i, -300 + 600 * i, -200, -20), 60);
				With<Sprite>(d).m_spriteUV = UV("detail", 60);
				// Dragging is clamped to a 1020 by 764 rect centred on the origin.
				With<Draggable>(d).m_clampTo = new Rect(-510, -382, 1020, 764);
				// Goals: detail 0 at (-100, 100); detail 1 at (-100 + 250, 100 + 50) = (150, 150).
				return Set(d, "m_restPoint", new Vector2(-300 + 600 * i, -200), "m_goalPoint", new Vector2(-100 + 250 * i, 100 + 50 * i), "m_effectPrefab", effect);
			}).ToArray();
			Set(Box(Add<DetailPlacementScene>("DetailPlacementScene", 0, 0, 10), 1024, 768), "m_stateVar", "Castle_Details_Done", "m_ejectionNode", "Castle_Hall",
				"m_placementSFX", new[] { MakeAudioClip("click into place", 0.3f) }, "m_hintEffect", ring, "m_clickBlocker", blocker, "m_details", details);
		}, null, () => HintHud(1));
		var detail = Find<DetailPlacementScene>().m_details;

		// a hint rings the goal of the first detail not yet placed
		Wait(1.5f);
		ClickHint();
		Assert.Equal(new Vector3(-100, 100, -50), Find<HOHintRing>().transform.position);

		// dropped near its goal a detail locks there, elsewhere it goes back
		Drag(detail[0].transform.position, new Vector3(-90, 110, 0));
		Drag(detail[1].transform.position, Vector3.zero);
		Wait(1);
		Assert.True(detail[0].Locked);
		Assert.Equal(new Vector3(-100, 100, -10), detail[0].transform.position);
		Assert.False(detail[1].Locked);
		Assert.Equal(new Vector3(300, -200, -20), detail[1].transform.position);
		Assert.False(Var("Castle_Details_Done"));

		// the last one locked: fanfare, the variable, out to the hall
		Drag(detail[1].transform.position, new Vector3(140, 160, 0));
		Wait();
		Assert.Contains("fanfare", PlayedAudio);
		Assert.True(Var("Castle_Details_Done"));
		Wait(2);
		Assert.Equal("Castle_Hall", Application.loadedLevelName);
		Assert.Empty(Errors);
	}

	static Thaumometer Thaum(string name, Transform parent, float x, bool inBook)
	{
		// A thaumometer at x with particle top, full and empty sprites; the same emitter serves as
		// m_particleEmitter and m_filledUpParticles.
		var t = Add<Thaumometer>(name, x, 0, -0.5f, parent);
		var top = Add<ParticleEmitter>(name + "Top", x, 0, -0.7f, t.transform);
		return Set(t, "m_bookThaum", inBook, "m_fullSprite", Spr(name + "Full", x, 0, -0.6f, t.transform, "juice", 300), "m_particleEmitter", top,
			"m_emptySprite", Spr(name + "Empty", x, 0, -0.6f, t.transform, "glass", 300), "m_filledUpParticles", top, "m_topPercentage", 0.1f, "m_bottomPercentage", 0.1f);
	}

	// the book (closed): pages, tabs (screen x 92), page buttons (y 84), map; the book button (62,54)
	static Book BookHud()
	{
		var b = Add<Book>("Book", 0, 0, 0, hud);
		Transform t = b.transform;
		// Tabs JOURNAL, MAP, QUEST at x -420 and y 250, 150, 50; ClickTab's screen y 634 - 100 *
		// (int)tab matches them when the values count from 0 in that order.
		var tabs = new[] { BookTab.JOURNAL, BookTab.MAP, BookTab.QUEST }.Select((tab, i) =>
		{
			var button = Set(Box(Add<BookTabButton>(tab + "Tab", -420, 250 - 100 * i, -0.5f, t), 60), "m_tab", tab, "m_book", b);
			button.GetComponent<Sprite>().m_spriteUV = UV(tab + " tab");
			return button;
		}).ToArray();
		// Range(-1, 3) gives -1, 0, 1; dropping 0 leaves PrevPage at x -300 (pageTurn -1) and
		// NextPage at x 300 (pageTurn 1).
		var pages = Enumerable.Range(-1, 3).Where(i => i != 0).Select(i =>
		{
			var button = Box(Spr(i < 0 ? "PrevPage" : "NextPage", 300 * i, -300, -0.5f, t, "page turn"), 60);
			With<JournalPageButton>(button).m_pageTurn = i;
			return button.gameObject;
		}).ToArray();
		var hint = Add<Transform>("Hint", 0, 250, -0.3f, t);
		var lockSprite = Spr("JournalLock", 0, 0, -0.6f, t);
		Set(b, "m_backgroundSprite", Spr("Background", 0, 0, -0.1f, t), "m_bookThaumometer", Thaum("BookThaum", t, 400, true),
			"m_hintElements", hint.gameObject, "m_hintText", With<OnGUIText>(Add<GameGUIItem>("HintText", 0, 250, -0.3f, hint)),
			"m_journalTabButton", tabs[0], "m_mapTabButton", tabs[1], "m_questTabButton", tabs[2], "m_prevPageButton", pages[0], "m_nextPageButton", pages[1],
			"m_journalItems", Spr("Journal", 0, 0, -0.3f, t).gameObject, "m_questItems", Add<Transform>("Quest", 0, 0, -0.3f, t).gameObject,
			"m_mapBubble", Spr("Bubble", 0, -200, -0.4f, t), "m_guiSkin", ScriptableObject.CreateInstance<GUISkin>(),
			"m_journalLockSprite", lockSprite, "m_journalLockSpriteUV", UV("lock"), "m_journalLockParticleEmitter", With<ParticleEmitter>(lockSprite),
			"m_mapLock", Add<Transform>("MapLock", 0, 0, 0, t).gameObject, "m_questLock", Add<Transform>("QuestLock", 0, 0, 0, t).gameObject);
		// Each page prefab is registered as resource "JournalPages/Page<name>", unlocked by
		// Journal_<name>, with its index as tiebreaker.
		b.m_journalPageData = new[] { "Intro", "Dolphin", "Rock" }.Select((p, i) =>
		{
			RegisterResource("JournalPages/Page" + p, MakePrefab(Spr("Page" + p, 0, 0, 0, null, "Page" + p).gameObject));
			return new JournalPage { m_spriteName = "Page" + p, m_var = "Journal_" + p, m_tiebreaker = i };
		}).ToArray();

		// the map: where the player is; the Rock (seen, done) and hints
		var map = Add<MapLocator>("Map", 0, 0, -0.3f, t);
		b.m_mapItems = map.gameObject;
		map.m_indicator = Spr("YouAreHere", 0, 0, -0.5f, t, "you are here").transform;
		Add<MapLocation>("Study", -100, -50, -0.3f, map.transform).m_nodeName = "Hub_Study";
		// The Rock sprite shows "rock" once Ascent_Dolphin_GotMedallion holds and "rock done" once
		// Rock_PathHigh_BarrierRemoved holds.
		var rock = Set(Add<MapSprite>("RockSprite", 100, 50, -0.4f, map.transform), "m_visibleVar", "Ascent_Dolphin_GotMedallion",
			"m_completeVar", "Rock_PathHigh_BarrierRemoved", "m_visibleSprite", UV("rock"), "m_completeSprite", UV("rock done"));
		With<Sprite>(rock);
		Set(Box(Add<MapArea>("RockArea", 100, 50, -0.45f, map.transform), 100), "m_linkedSprite", rock, "m_areaName", "Map_Rock", "m_areaIcon", UV("rock icon"));
		// Two map hints, prefixed Ascent and Rock, each with a glow sprite.
		foreach (string place in new[] { "Ascent", "Rock" })
		{
			var mapHint = Set(Add<MapHint>(place + "Hint", 0, 0, -0.45f, map.transform), "m_prefixes", new[] { place }, "m_including", new string[0], "m_except", new string[0]);
			With<Sprite>(mapHint).m_spriteUV = UV("glow");
		}

		// Book button at world (-450, -330), screen (62, 54) for ClickBookButton.
		var bb = Box(Add<BookButton>("BookButton", -450, -330, -0.5f, hud), 80);
		With<Button3D>(bb);
		Set(bb, "m_newEntryParticles", With<ParticleEmitter>(bb), "m_bookIconSprite", Spr("BookIcon", -450, -330, -0.6f, bb.transform),
			"m_bookAnimation", Add<SpriteAnimation>("BookAnimation", -450, -330, -0.7f, bb.transform));
		return b;
	}

	static void ClickBookButton() { Click(62, 54); Wait(); }
	static void ClickTab(BookTab tab) { Click(92, 634 - 100 * (int)tab); Wait(); }
	/// <summary>
	/// Screen (212, 84) is world (-300, -300), the PrevPage button.
	/// </summary>
	static void ClickPrevPage() { Click(212, 84); Wait(); }

	[Fact]
	public void J18_FullHintMeterGivesAHintOrOpensTheBookOnTheChallenge()
	{
		// A two-second hint meter plus the book in the HUD; Rock_Entrance is registered for the
		// later load.
		Play("Rock_HO", () => { RockHO(); Scene("Rock_Entrance", () => { }); }, null, () => { HintHud(2); BookHud(); });
		SetTrue("Hub_AssemblyMG_BookFixed");

		// full, it says "Hint"; pressed, it sparkles on a hidden object and empties
		Wait(2.5f);
		Assert.Equal(1f, HintStatus.Fullness);
		Assert.Equal("Hint", Shown("HintLabel").name);
		ClickHint();
		// The sparkle's x must equal that of one of the chosen hidden objects.
		Assert.Contains(Clickable(), o => o.transform.position.x == At("Sparkle(Clone)").x);

		// it refills over time; before it is full it gives nothing
		Wait(1);
		// One second into a two-second refill is about half, hence the 0.3 to 0.6 range.
		Assert.InRange(HintStatus.Fullness, 0.3f, 0.6f);
		ClickHint();
		// A press before the meter is full adds no second sparkle.
		Assert.Single(FindAll<GameObject>(), o => o.name == "Sparkle(Clone)");

		// with no hint user the current challenge shows in the book, on the map
		Load("Rock_Entrance");
		Wait(1);
		ClickHint();
		Wait();
		Assert.True(Book.Open);
		Assert.Equal(BookTab.MAP, Book.CurrentTab);
		Assert.Equal("Ascent_Dolphin", Book.CurrentChallenge.Name);
		Assert.True(Game.Shows("The dolphin is guarding a medallion. Perhaps it wants to play."));
		// The current challenge name starts with "Ascent", AscentHint's prefix.
		Assert.True(Go("AscentHint").renderer.enabled);
		Assert.False(Go("RockHint").renderer.enabled);
		ClickBookButton();

		// the same challenge again costs nothing
		Wait(2);
		// After two seconds the meter is full again; asking for the same challenge leaves it at 1.
		ClickHint();
		Wait(0.2f);
		Assert.True(Book.Open);
		Assert.Equal(1f, HintStatus.Fullness);
		ClickBookButton();
		Assert.Empty(Errors);
	}

	[Fact]
	public void J19_ChallengeGraphFollowsPrerequisitesAndCompletionVariables()
	{
		// No scene is needed, only the title, for a profile and its state variables.
		Game.StartTitle(null);
		System.Func<string, string> current = location => ChallengeGraph.GetChallenge(location).Name;
		Assert.Equal("Ascent_Dolphin", current("Rock_Entrance"));
		SetTrue("Ascent_Dolphin_GotMedallion");
		Assert.Equal("Rock_AnimalSequence", current("Rock_Entrance"));
		SetTrue("Rock_AnimalSequence_GotJewel");
		Assert.Equal("Rock_HolesMG", current("Rock_Entrance"));
		Assert.Equal("Rock_DoorLock", current("Rock_Door"));

		// all completion variables must hold, an INT at least its value
		SetTrue("Rock_DoorLock_Completed");
		Assert.Equal("Rock_DoorLock", current("Rock_Door"));
		// Rock_DoorLock needs both its Completed bool and CurrentLevel of at least 1 before it
		// stops being the current challenge.
		StateManager.Set("Rock_DoorLock_CurrentLevel", 1);
		Assert.Null(ChallengeGraph.GetChallengeForLocation("Rock_Door"));
		Assert.Null(ChallengeGraph.GetChallengeForLocation("Rock_PathHigh"));
		Assert.Equal("Rock_HolesMG", current("Rock_PathHigh"));

		// forcing the high path complete completes what it needs first
		StateManager.Set("Rock_DoorLock_CurrentLevel", 0);
		ChallengeNode high = ChallengeGraph.GetAllChallengesForLocation("Rock_PathHigh")[0];
		high.ForceComplete();
		Assert.True(Var("Rock_HolesMG_Completed"));
		Assert.Equal(1, StateManager.GetInt("Rock_DoorLock_CurrentLevel"));
		Assert.Null(ChallengeGraph.GetChallenge("Rock_PathHigh"));
	}

	[Fact]
	public void J20_BookOrdersPagesByUnlockSavesThemAndStaysLockedUntilFixed()
	{
		string save = Play("Hub_Study", () => { }, null, () => BookHud());
		// Pages are unlocked in the order Dolphin, Intro, Rock, the order journal.txt is expected
		// to keep.
		foreach (string page in new[] { "Dolphin", "Intro", "Rock" }) SetTrue("Journal_" + page);

		// not fixed: journal only, on the newest page; a tab turns to page two, locked
		ClickBookButton();
		Assert.Equal("PageRock", Shown("Journal").name);
		Assert.NotNull(Go("MapLock"));
		// While Hub_AssemblyMG_BookFixed is false, the MAP tab leaves the book on the journal and
		// turns to page two, which shows the lock.
		ClickTab(BookTab.MAP);
		Assert.Equal(BookTab.JOURNAL, Book.CurrentTab);
		Assert.Equal("PageIntro", Shown("Journal").name);
		Assert.Equal("lock", Shown("JournalLock").name);
		ClickPrevPage();
		Assert.Equal("PageDolphin", Shown("Journal").name);
		Assert.Null(Shown("JournalLock"));
		ClickBookButton();

		// fixed: the lock goes, tabs and pages turn
		SetTrue("Hub_AssemblyMG_BookFixed");
		ClickBookButton();
		Assert.Null(Go("MapLock"));
		Wait(1);
		Assert.Null(Shown("JournalLock"));
		Assert.Equal("PageIntro", Shown("Journal").name);
		ClickPrevPage();
		Assert.Equal("PageDolphin", Shown("Journal").name);
		ClickTab(BookTab.MAP);
		Assert.Equal(BookTab.MAP, Book.CurrentTab);
		Assert.Null(Go("Journal"));
		ClickBookButton();

		// the order is saved in the profile and comes back
		ProfileManager.CurrentProfile.Save();
		string[] order = { "PageDolphin", "PageIntro", "PageRock" };
		// journal.txt starts with the page count, "3", then the page names in unlock order.
		Assert.Equal(new[] { "3" }.Concat(order), File.ReadAllLines(Path.Combine(ProfileManager.CurrentProfile.FolderPath, "journal.txt")));
		Play("Hub_Study", () => { }, save, () => BookHud());
		Assert.Equal(order, Book.OrderingToArray());
		Assert.Empty(Errors);
	}

	[Fact]
	public void J20_BookTutorialStepsThroughItsPanesThenClosesTheBook()
	{
		// The scene build below reads tutorial, so it relies on the HUD build having assigned it
		// first.
		BookTutorial tutorial = null;
		Play("Hub_AssemblyMG", () =>
		{
			// mending the book fixes it, opens it and starts the tutorial
			var fix = Queue("FixBook", "Hub_AssemblyMG_BookFixed", typeof(OpenBookAction), typeof(BookTutorialAction));
			((BookTutorialAction)fix.m_actions[2]).m_tutorial = tutorial;
			// Clicking the broken book runs the queue: the state variable, OpenBookAction,
			// BookTutorialAction.
			Thing("BrokenBook", 0, 0, "Hub_AssemblyMG_BookFixed", fix);
		}, null, () =>
		{
			Transform book = BookHud().transform;
			tutorial = With<BookTutorial>(book);
			var next = Box(Add<BookTutorialButton>("TutorialNext", 0, -300, -0.9f, book), 80, 40);
			next.m_tutorial = tutorial;
			// Two panes; tutorial state i shows pane i, places the button at (100i, -300) and uses
			// tab (BookTab)i.
			var panes = Enumerable.Range(0, 2).Select(i => With<BookTutorialPane>(Spr("Pane" + i, 0, 0, -0.7f, book, "pane" + i))).ToArray();
			Set(tutorial, "m_blocker", Box(Add<Transform>("TutorialBlocker", 0, 0, -0.8f, book), 1024, 768).gameObject, "m_button", next.gameObject, "m_panes", panes,
				"m_states", panes.Select((p, i) => new BookTutorialState { m_show = new[] { p }, m_buttonLocation = new Vector3(100 * i, -300, -0.9f), m_bookTab = (BookTab)i }).ToArray());
			// Blocker and button start on layer 2; the test asserts the blocker is on layer 0
			// while the tutorial runs.
			tutorial.m_blocker.layer = next.gameObject.layer = 2;
		});
		ClickAt("BrokenBook");
		Wait(1);
		Assert.True(Book.Open);
		Assert.Equal(BookTab.JOURNAL, Book.CurrentTab);
		Assert.Equal("pane0", Shown("Pane0").name);
		Assert.Equal(0, Go("TutorialBlocker").layer);
		// Screen (512, 84) is world (0, -300), where state 0 puts the button; (612, 84) is state
		// 1's place.
		Click(512, 84);
		Wait(1);
		Assert.Equal(BookTab.MAP, Book.CurrentTab);
		Assert.Null(Shown("Pane0"));
		Assert.Equal("pane1", Shown("Pane1").name);
		Click(612, 84);
		Wait(1);
		Assert.False(Book.Open);
		Assert.Empty(Errors);
	}

	[Fact]
	public void J21_MapShowsWhereThePlayerIsAndWhatWasSeenAndDone()
	{
		Play("Hub_Study", () => { }, null, () => BookHud());
		SetTrue("Hub_AssemblyMG_BookFixed");
		// a place not on the map has no marker; back in the study it is marked again
		StateManager.Set("profile_currentLocation", "Ascent_NewGame");
		ClickBookButton();
		ClickTab(BookTab.MAP);
		GameObject here = Find<MapLocator>().m_indicator.gameObject;
		Assert.False(here.active);
		ClickTab(BookTab.JOURNAL);
		StateManager.Set("profile_currentLocation", "Hub_Study");
		ClickTab(BookTab.MAP);
		Assert.True(here.active);
		Assert.Equal(new Vector3(-100, -50, -0.3f), At("YouAreHere"));
		Assert.Null(Shown("RockSprite"));
		// While the Rock is unseen its area is on layer 2.
		Assert.Equal(2, Go("RockArea").layer);

		SetTrue("Ascent_Dolphin_GotMedallion");
		// Closing and reopening the book lets it show the changed variables.
		ClickBookButton();
		ClickBookButton();
		Assert.Equal("rock", Shown("RockSprite").name);
		// Screen (612, 434) is world (100, 50), over RockArea, whose name is expected as a
		// tooltip.
		SetMouse(612, 434);
		Step(2);
		Assert.True(Game.Shows("The Rock"));

		SetTrue("Rock_PathHigh_BarrierRemoved");
		ClickBookButton();
		ClickBookButton();
		Assert.Equal("rock done", Shown("RockSprite").name);
		ClickBookButton();
		Assert.Empty(Errors);
	}

	static void Fairies()
	{
		for (int i = 1; i <= 2; i++)
		{
			// Fairies at x -100 and 100, y 100, each tied to Ascent_Fairy_1 or Ascent_Fairy_2.
			var fairy = Set(Box(Add<CrystalFairy>("Fairy" + i, -300 + 200 * i, 100), 40), "m_stateVar", "Ascent_Fairy_" + i);
			With<Sprite>(fairy).m_spriteUV = UV("fairy");
			With<ParticleEmitter>(fairy);
			Clip(fairy, 1);
		}
	}

	// thaumometer, stage data (two fairies, two macguffins), macguffin counter
	static void ThaumHud()
	{
		// The HUD thaumometer at x -460 slides 100 units over half a second and uses a Comet
		// prefab for its effect.
		Set(Thaum("Thaumometer", hud, -460, false), "m_thaumSlideTime", 0.5f, "m_thaumSlideDistance", 100, "m_tutorialShownVar", "Thaum_TutorialShown",
			"m_fullTutorialVars", new string[0], "m_cometEffect", MakePrefab(new GameObject("Comet", typeof(Comet))).GetComponent<Comet>());
		// One stage with two thaum bools, so each fairy counts as half the meter, and two
		// macguffin bools.
		Add<StageDataManager>("StageData", 0, 0, 0, hud).m_stageData = new[] { new StageData
		{
			thaumBools = new[] { "Ascent_Fairy_1", "Ascent_Fairy_2" }, macguffinBools = new[] { "Stage1_MacGuffin_1", "Stage1_MacGuffin_2" },
			stageEndingBool = "Stage1_Ended", showMacguffinCounterBool = "Stage1_ShowMacGuffins", macguffinIcon = UV("seahorse")
		} };
		var mg = Add<MacGuffinDisplay>("MacGuffins", 400, 330, -0.5f, hud);
		With<Sprite>(mg).m_spriteUV = UV("counter");
		Clip(mg, 0.5f);
		// Quantity UVs are named "0" to "2", so numerator and denominator show counts by name.
		Set(mg, "m_emitter", With<ParticleEmitter>(mg), "m_macguffinIconSprite", Spr("MacGuffinIcon", 370, 330, -0.6f, mg.transform),
			"m_numeratorSprite", Spr("Numerator", 400, 330, -0.6f, mg.transform), "m_denominatorSprite", Spr("Denominator", 430, 330, -0.6f, mg.transform),
			"m_quantitySpriteUVs", new[] { UV("0"), UV("1"), UV("2") });
	}

	[Fact]
	public void J22_CrystalFairiesFillTheThaumometerAndStageMacGuffinsShow()
	{
		string save = Play("Ascent_Island", Fairies, null, ThaumHud);
		Assert.Equal(0f, Thaumometer.CurrentLevel);

		// a fairy clicked: its variable, hidden, a comet raising the meter by its share
		ClickAt("Fairy1");
		Assert.True(Var("Ascent_Fairy_1"));
		Assert.False(Go("Fairy1").renderer.enabled);
		Assert.NotNull(Go("Comet(Clone)"));
		Wait(2);
		// One fairy of two gives 0.5.
		Assert.Equal(0.5f, Thaumometer.CurrentLevel, 3);
		// The profile is saved here so the restart below has Ascent_Fairy_1 on disk.
		ProfileManager.CurrentProfile.Save(); // as a finished critical queue does
		ClickAt("Fairy2");
		Wait(2);
		Assert.Equal(1f, Thaumometer.CurrentLevel, 3);

		// the macguffin counter shows once asked, and counts
		Assert.Null(Shown("MacGuffinIcon"));
		SetTrue("Stage1_ShowMacGuffins");
		SetTrue("Stage1_MacGuffin_1");
		Wait(1);
		Assert.Equal("seahorse", Shown("MacGuffinIcon").name);
		Assert.Equal("1", Shown("Numerator").name);
		Assert.Equal("2", Shown("Denominator").name);

		// a restart: the meter from the saved variables (one fairy of two), that fairy gone
		Play("Ascent_Island", Fairies, save, ThaumHud);
		// The meter comes back at 0.5 from the saved variables, without Ascent_Fairy_2, which was
		// never saved.
		Assert.Equal(0.5f, Thaumometer.CurrentLevel, 3);
		Assert.False(Go("Fairy1").renderer.enabled);
		ClickAt("Fairy1");
		// Clicking the already found fairy produces no comet.
		Assert.Null(Go("Comet(Clone)"));
		Assert.Empty(Errors);
	}
}
