// The scripted world (J7-J13, J23): state-driven objects, action queues, moving between nodes,
// zoom-ups, input, lockout and skip, presentation. Each test plays from the title into a location
// scene built as a scene file would hold it, and drives it with clicks at screen points.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Records the messages the game sends to its object.
public class Probe : MonoBehaviour
{
	/// <summary>
	/// Messages are stored in arrival order, so tests can check the first, the last and the
	/// sequence. Each handler ignores its point argument.
	/// </summary>
	public List<string> m_got = new List<string>();

	void OnInputDown(Vector2 p) { m_got.Add("Down"); }
	void OnInputDrag(Vector2 p) { m_got.Add("Drag"); }
	void OnInputUp(Vector2 p) { m_got.Add("Up"); }
	void OnDragEnded() { m_got.Add("DragEnded"); }
	void OnButtonPressed() { m_got.Add("Pressed"); }
	void OnZoomupBeganOpening() { m_got.Add("BeganOpening"); }
	void OnZoomupFinishedOpening() { m_got.Add("FinishedOpening"); }
	void OnZoomupFinishedClosing() { m_got.Add("FinishedClosing"); }
}

// An interloper that takes the presses and lets the rest through.
public class PressTaker : IInputInterloper
{
	/// <summary>
	/// InputDown records the hit object and returns true. InputDrag and InputUp return false, and
	/// the J11 test shows that an Up then still reaches the object while the Down does not.
	/// </summary>
	public List<GameObject> m_pressed = new List<GameObject>();

	public bool InputDown(Vector2 p, GameObject hit) { m_pressed.Add(hit); return true; }
	public bool InputDrag(Vector2 p, GameObject hit) { return false; }
	public bool InputUp(Vector2 p, GameObject hit) { return false; }
}

/// <summary>
/// Screen points map to world points by subtracting (512, 384). For example, SetMouse(812, 384) is
/// over world (300, 0), and MouseDown(612, 434) presses at world (100, 50).
/// </summary>
public class WorldTests
{
	// Play begins a new game here (SystemGUI.m_startScene)
	const string Start = "Ascent_NewGame";
	/// <summary>
	/// A second location that tests move into from Start.
	/// </summary>
	const string Cave = "Cave";

	// Registers a location scene: the systems, a Node and what build adds.
	static void Location(string scene, System.Action build)
	{
		// The builder runs each time the scene loads, after the systems and the object named
		// "Node" exist, so build can find and extend that Node.
		UnityHost.RegisterScene(scene, delegate
		{
			GameScenes.BuildSystems();
			new GameObject("Node", typeof(Node));
			build();
		});
	}

	// From the title: makes a profile and plays a new game, which starts in the Start location.
	static void PlayInto(System.Action build)
	{
		// The fresh title shows the name dialog at once, so the name is typed without clicking New
		// Profile. Start is registered before Play so that the new game's first scene is built
		// with build.
		Game.StartTitle(null);
		Location(Start, build);
		UnityHost.TypeText("Tester");
		UnityHost.Step();
		Assert.True(UnityHost.ClickButton("Ok"));
		UnityHost.StepSeconds(1);
		Assert.True(UnityHost.ClickButton("Play"));
		UnityHost.StepSeconds(2);
		Assert.Equal(Start, Application.loadedLevelName);
	}

	/// <summary>
	/// The collider is size by size in x and y, so a click within half of size of (x, y) hits it. z
	/// sets its depth.
	/// </summary>
	static GameObject Box(string name, float x, float y, float z, float size)
	{
		GameObject go = new GameObject(name, typeof(BoxCollider));
		go.transform.position = new Vector3(x, y, z);
		go.transform.localScale = new Vector3(size, size, 1);
		return go;
	}

	static SpriteUV Image(string name)
	{
		// A 64-by-64 image covering the full texture, told apart by name in the asserts.
		SpriteUV uv = ScriptableObject.CreateInstance<SpriteUV>();
		uv.name = name;
		uv.size = new Vector2(64, 64);
		uv.uv = new Rect(0, 0, 1, 1);
		return uv;
	}

	/// <summary>
	/// Each bool name becomes a condition of the meta state with this id.
	/// </summary>
	static MetaStateInfo State(int id, params string[] bools)
	{
		MetaStateInfo info = new MetaStateInfo();
		info.id = id;
		info.bools = System.Array.ConvertAll(bools, b => new StateBool(b));
		return info;
	}

	// A queue on its own object; its actions are components beside it, as the editor adds them.
	static ActionQueue Queue(string name, params System.Type[] actions)
	{
		// The queue starts with no actions, and AddAction appends each type in the order given.
		// CheckRequiresCritical runs after all actions are in place; the J8 refusal error shows
		// that a queue with a SetStateVarsAction ends up requiring Critical.
		ActionQueue q = new GameObject(name).AddComponent<ActionQueue>();
		q.m_actions = new global::Action[0];
		foreach (System.Type t in actions) q.AddAction(t);
		q.CheckRequiresCritical();
		return q;
	}

	// Makes the index-th action set the bool true and/or the int to a value.
	static void Sets(ActionQueue q, int index, string boolVar, string intVar, int value)
	{
		// The cast fails unless the action at index is a SetStateVarsAction. A null name leaves
		// that list empty, and the int is set outright to value.
		SetStateVarsAction a = (SetStateVarsAction)q.m_actions[index];
		a.m_bools = boolVar == null ? new StateBool[0] : new StateBool[] { new StateBool(boolVar) };
		a.m_ints = new StateInt[0];
		if (intVar != null)
		{
			StateInt si = new StateInt(intVar, 0);
			si.Mode = SetIntMode.Set;
			si.SetToValue = value;
			a.m_ints = new StateInt[] { si };
		}
	}

	// A clickable object of one state that launches the queue.
	static GameObject Launcher(string name, float x, float y, ActionQueue q)
	{
		// One meta state with one launch entry, so a click on the 80-unit box launches q in that
		// state.
		GameObject go = Box(name, x, y, 0, 80);
		go.AddComponent<MetaState>().m_states = new MetaStateInfo[] { State(0) };
		go.AddComponent<ClickLauncher>().m_queues = new LaunchInfo[] { new LaunchInfo() };
		go.GetComponent<ClickLauncher>().m_queues[0].actionQueue = q;
		return go;
	}

	static GameObject SkipButtonAt(float x, float y)
	{
		// At z -2700 and 60 units wide, with a 0.2-second fade. The tests show it starts hidden on
		// the IgnoreRaycast layer.
		GameObject go = Box("SkipButton", x, y, -2700, 60);
		go.AddComponent<Sprite>().m_spriteUV = Image("skip");
		go.AddComponent<SkipButton>().m_fadeTime = 0.2f;
		return go;
	}

	/// <summary>
	/// Clicks at a world point in the z = 0 plane.
	/// </summary>
	static void Click(float worldX, float worldY) { UnityHost.ClickWorld(new Vector3(worldX, worldY, 0)); }

	static string SavedVars()
	{
		// Gives an empty string while vars.txt does not exist yet, so a test can check that a
		// value has not been saved.
		string file = ProfileManager.CurrentProfile.FolderPath + "vars.txt";
		return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
	}

	[Fact]
	public void J7_StateVariablesMoveAMetaStateAndItsAppearance()
	{
		// Door states are: 0 for the default, 1 when doorOpen holds, and 2 when doorOpen holds and
		// the testInt condition of 2 is met.
		SpriteUV closed = Image("closed"), open = Image("open");
		Sprite door = null;
		PlayInto(delegate
		{
			GameObject go = new GameObject("Door");
			door = go.AddComponent<Sprite>();
			door.m_spriteUV = closed;
			MetaState ms = go.AddComponent<MetaState>();
			// default, then open, then gone (open and the int reached)
			MetaStateInfo gone = State(2, "doorOpen");
			// State 2 needs doorOpen and testInt. With testInt at 5 and doorOpen false, the state
			// stays None: a later state is reached only through the earlier ones.
			gone.ints = new StateInt[] { new StateInt("testInt", 2) };
			ms.m_states = new MetaStateInfo[] { State(0), State(1, "doorOpen"), gone };
			Appearance ap = go.AddComponent<Appearance>();
			// SyncAll sizes Appearance.m_vis to match the meta states, which is why m_vis[1] and
			// m_vis[2] can be set only after it.
			ms.SyncAll();
			ap.m_vis[1].newSprite = open;
			ap.m_vis[2].visible = false;
		});
		MetaState state = door.GetComponent<MetaState>();
		Assert.Equal(MetaStateIndex.None, state.State);
		Assert.Same(closed, door.GetSpriteUV());

		// a later state is reached only through the ones before it
		StateManager.Set("testInt", 5);
		UnityHost.Step();
		Assert.Equal(MetaStateIndex.None, state.State);

		StateManager.Set("doorOpen", true);
		UnityHost.Step();
		Assert.Equal(2, state.State);
		// State 2 hides the renderer. Setting testInt back to 0 falls back to the open state with
		// its sprite shown.
		Assert.False(door.renderer.enabled);

		StateManager.Set("testInt", 0);
		UnityHost.Step();
		Assert.Equal(MetaStateIndex.Start, state.State);
		Assert.Same(open, door.GetSpriteUV());
		Assert.True(door.renderer.enabled);

		StateManager.Set("doorOpen", false);
		UnityHost.Step();
		Assert.Same(closed, door.GetSpriteUV());

		// deactivated and back, it catches up on what changed meanwhile
		door.gameObject.SetActiveRecursively(false);
		// The change is made while the door is inactive, and reactivation picks it up on the next
		// step.
		StateManager.Set("doorOpen", true);
		door.gameObject.SetActiveRecursively(true);
		UnityHost.Step();
		Assert.Same(open, door.GetSpriteUV());

		// a crossfade's copy of the old image goes when it ends, with its mesh and material
		Appearance.CrossfadeTime = 0.5f;
		// With a 0.5-second crossfade, the change leaves a copy of the old image named "Door
		// Filter Mesh". After a second the copy, its mesh and its material are all destroyed,
		// which Unity's overloaded == reports as null.
		StateManager.Set("doorOpen", false);
		UnityHost.Step();
		Assert.Same(closed, door.GetSpriteUV());
		GameObject copy = GameObject.Find("Door Filter Mesh");
		Mesh mesh = copy.GetComponent<MeshFilter>().mesh;
		Material material = copy.renderer.material;
		UnityHost.StepSeconds(1);
		Assert.True(copy == null && mesh == null && material == null);
		Assert.Empty(UnityHost.Errors);
	}

	[Fact]
	public void J8_AClickedCriticalQueueRunsInOrderWaitsAndSavesAtItsEnd()
	{
		GameObject lever = null;
		PlayInto(delegate
		{
			// The queue sets testBool, waits one second, then sets testInt to 7.
			ActionQueue q = Queue("PullLever", typeof(SetStateVarsAction), typeof(WaitForSecondsAction), typeof(SetStateVarsAction));
			Sets(q, 0, "testBool", null, 0);
			((WaitForSecondsAction)q.m_actions[1]).m_seconds = 1;
			Sets(q, 2, null, "testInt", 7);

			lever = Box("Lever", 100, 0, 0, 80);
			MetaState ms = lever.AddComponent<MetaState>();
			ms.m_states = new MetaStateInfo[] { State(0), State(1, "testBool") };
			ClickLauncher cl = lever.AddComponent<ClickLauncher>();
			// SyncAll gives the launcher one queue entry per state. Only state 0 gets the queue,
			// so state 1 launches nothing.
			ms.SyncAll();
			cl.m_queues[0].actionQueue = q;
		});
		Assert.True(Layer.IsInputLayer(lever));

		// The first action runs within the click, while the wait holds back the int. The queue
		// saves only at its end, so vars.txt does not hold testBool yet, and the lever leaves the
		// input layer in state 1.
		Click(100, 0);
		Assert.True(StateManager.GetBool("testBool"));
		Assert.Equal(0, StateManager.GetInt("testInt"));
		Assert.DoesNotContain("testBool", SavedVars());
		// the pulled lever's state launches nothing: it takes no more clicks
		Assert.False(Layer.IsInputLayer(lever));

		UnityHost.StepSeconds(1.1f);
		Assert.Equal(7, StateManager.GetInt("testInt"));
		// vars.txt stores each variable as its name, a tab and its value.
		Assert.Contains("testBool\tTrue", SavedVars());
		Assert.Contains("testInt\t7", SavedVars());
		Assert.Empty(UnityHost.Errors);
	}

	[Fact]
	public void J8_AQueueThatNeedsCriticalIsRefusedWithoutIt()
	{
		OnStateLauncher launcher = null;
		PlayInto(delegate
		{
			ActionQueue q = Queue("Reward", typeof(SetStateVarsAction));
			Sets(q, 0, null, "testInt", 1);
			GameObject go = new GameObject("Talker");
			go.AddComponent<MetaState>().m_states = new MetaStateInfo[] { State(0) };
			launcher = go.AddComponent<OnStateLauncher>();
			launcher.m_queues = new LaunchInfo[] { new LaunchInfo() };
			launcher.m_queues[0].actionQueue = q;
		});

		// Prompting without Critical logs exactly this error and runs nothing. Prompting with
		// Critical runs the queue and saves its result.
		launcher.Prompt(false);
		UnityHost.Step();
		Assert.Equal(0, StateManager.GetInt("testInt"));
		Assert.Equal(new string[] { "Critical-Requiring Action Queue Reward started without being Critical. Aborting." }, UnityHost.Errors.ToArray());
		UnityHost.Errors.Clear();

		launcher.Prompt(true);
		UnityHost.Step();
		Assert.Equal(1, StateManager.GetInt("testInt"));
		Assert.Contains("testInt\t1", SavedVars());
		Assert.Empty(UnityHost.Errors);
	}

	[Fact]
	public void J8_SkippingACriticalQueueHandsCriticalToTheQueueItPrompts()
	{
		PlayInto(delegate
		{
			ActionQueue reward = Queue("Reward", typeof(SetStateVarsAction));
			Sets(reward, 0, null, "testInt", 1);
			GameObject go = new GameObject("Talker");
			go.AddComponent<MetaState>().m_states = new MetaStateInfo[] { State(0) };
			OnStateLauncher launcher = go.AddComponent<OnStateLauncher>();
			launcher.m_queues = new LaunchInfo[] { new LaunchInfo() };
			launcher.m_queues[0].actionQueue = reward;

			// Talk waits 5 seconds and then prompts the launcher, so only the skip makes Reward
			// run within these few steps.
			ActionQueue talk = Queue("Talk", typeof(WaitForSecondsAction), typeof(PromptLauncherAction));
			((WaitForSecondsAction)talk.m_actions[0]).m_seconds = 5;
			((PromptLauncherAction)talk.m_actions[1]).m_launcherToPrompt = launcher;
			// CheckRequiresCritical is run again now that the prompted launcher is set.
			talk.CheckRequiresCritical();
			talk.m_skippable = true;
			Launcher("Talk", 0, 0, talk);
			SkipButtonAt(400, -300);
		});

		Click(0, 0);
		UnityHost.Step();
		// The skip button at world (400, -300) cuts the wait short. Within one step Reward runs
		// with Critical, sets testInt to 1 and saves.
		Click(400, -300);
		UnityHost.Step();
		Assert.Equal(1, StateManager.GetInt("testInt"));
		Assert.Contains("testInt\t1", SavedVars());
		Assert.Empty(UnityHost.Errors);
	}

	[Fact]
	public void J9_J23_MoveToNodeFadesLoadsTheNodeAndRecordsIt_HoverIcon_BackButton_Badge()
	{
		// Used in both scenes: a badge with a BadgeIn clip, and a NodeComplete on the Node whose
		// condition is doorOpen.
		System.Action badge = delegate
		{
			AnimationClip clip = new AnimationClip();
			new GameObject("NodeCompleteBadge", typeof(NodeCompleteBadge)).AddComponent<Animation>().AddClip(clip, "BadgeIn");
			GameObject.Find("Node").AddComponent<NodeComplete>().m_bools = new StateBool[] { new StateBool("doorOpen") };
		};
		PlayInto(delegate
		{
			// A 1-second clip named NodeTransition, registered under the path TransitionSounds
			// loads.
			UnityHost.RegisterResource(TransitionSounds.kClipPath, UnityHost.MakeAudioClip("NodeTransition", 1));
			badge();
			InventoryDisplay inventory = new GameObject("Inventory").AddComponent<InventoryDisplay>();
			inventory.m_inventoryItems = new InventoryItem[0];
			inventory.m_itemGraphicSlots = inventory.m_itemCountSlots = new Sprite[0];
			// The same icon prefab fills all four slots of the tip manager.
			GameObject icon = UnityHost.MakePrefab(new GameObject("Icon", typeof(MeshRenderer), typeof(InteractIcon)));
			new GameObject("Tips").AddComponent<InteractTipManager>().m_interactIconPrefabs = new GameObject[] { icon, icon, icon, icon };

			GameObject toCave = Box("ToCave", 300, 0, 0, 100);
			toCave.AddComponent<MoveToNode>().m_nodeName = Cave;
			toCave.AddComponent<InteractTip>().m_interactionType = InteractionType.MoveRight;
		});
		Location(Cave, delegate
		{
			badge();
			GameObject back = Box("BackButton", 0, -330, -100, 60);
			back.AddComponent<Sprite>().m_spriteUV = Image("back");
			back.AddComponent<BackButton>();
			GameObject hotspot = Box("BackHotspot", 0, -380, 0, 20);
			hotspot.AddComponent<MoveToNode>().m_nodeName = Start;
			GameObject.Find("Node").GetComponent<Node>().m_backHotspot = hotspot.collider;
		});
		// Loading Start recorded it as the current location. The badge has not played, because
		// doorOpen is still false.
		Assert.Equal(Start, StateManager.GetString("profile_currentLocation"));
		AnimationState badgeIn = GameObject.Find("NodeCompleteBadge").animation["BadgeIn"];
		Assert.Equal(0f, badgeIn.normalizedTime);

		// hovering the way out shows its icon, at the object and in front of the scene
		UnityHost.SetMouse(512 + 300, 384);
		// The mouse is over world (300, 0). After half a second the icon sits at the object, at z
		// -950, and is fading in; a second after the mouse leaves, it has faded below 0.01.
		UnityHost.StepSeconds(0.5f);
		InteractIcon shown = (InteractIcon)Object.FindObjectOfType(typeof(InteractIcon));
		Assert.Equal(new Vector3(300, 0, -950), shown.transform.position);
		Assert.True(shown.renderer.material.color.a > 0.3f);
		UnityHost.SetMouse(100, 100);
		UnityHost.StepSeconds(1);
		Assert.True(shown.renderer.material.color.a < 0.01f);

		// the node's condition comes true while in it: the badge animates in, also after its check was off a while
		NodeComplete complete = GameObject.Find("Node").GetComponent<NodeComplete>();
		// Turning the check off and on again must not stop it from noticing the change. Setting
		// doorOpen then starts BadgeIn.
		complete.enabled = false;
		complete.enabled = true;
		StateManager.Set("doorOpen", true);
		Assert.True(badgeIn.enabled);

		// the click fades to black, then the level loads
		Renderer fader = GameObject.Find("FullscreenFader").renderer;
		// The click plays the transition sound.
		Click(300, 0);
		Assert.Contains("NodeTransition", UnityHost.PlayedAudio);
		Color last = Color.clear;
		// Each frame, the loop keeps the fader colour seen before stepping, for at most 120
		// frames. The last colour before Cave loads must be opaque black.
		for (int i = 0; i < 120 && Application.loadedLevelName == Start; i++)
		{
			last = fader.material.color;
			UnityHost.Step();
		}
		Assert.Equal(Cave, Application.loadedLevelName);
		Assert.Equal(new Color(0, 0, 0, 1), last);
		Assert.Equal(Cave, StateManager.GetString("profile_currentLocation"));
		// About 1.5 seconds after the load, the fader is no longer visible.
		UnityHost.StepSeconds(1.5f);
		Assert.False(FullscreenFader.Visible);

		// the badge shows at once in a node whose condition already holds
		badgeIn = GameObject.Find("NodeCompleteBadge").animation["BadgeIn"];
		// In Cave, doorOpen already holds, so BadgeIn sits at its end and is not playing.
		Assert.Equal(1f, badgeIn.normalizedTime);
		Assert.False(badgeIn.enabled);

		// the back button does what the node's back hotspot does
		Click(0, -330);
		// The back button has no target of its own. Clicking it leads back to Start through the
		// Node's back hotspot.
		UnityHost.StepSeconds(2);
		Assert.Equal(Start, Application.loadedLevelName);
		Assert.Equal(Start, StateManager.GetString("profile_currentLocation"));
		Assert.Empty(UnityHost.Errors);
	}

	[Fact]
	public void AWayOutClosedInTheCurrentStateTakesNoClickAndShowsNoIcon()
	{
		PlayInto(delegate
		{
			new GameObject("Inventory").AddComponent<InventoryDisplay>().m_inventoryItems = new InventoryItem[0];
			GameObject icon = UnityHost.MakePrefab(new GameObject("Icon", typeof(MeshRenderer), typeof(InteractIcon)));
			new GameObject("Tips").AddComponent<InteractTipManager>().m_interactIconPrefabs = new GameObject[] { icon };

			GameObject door = Box("Door", 0, 0, 0, 100);
			MetaState ms = door.AddComponent<MetaState>();
			ms.m_states = new MetaStateInfo[] { State(0), State(1, "doorOpen") };
			MoveToNode move = door.AddComponent<MoveToNode>();
			move.m_nodeName = Cave;
			// SyncAll sizes move.m_info to match the states. Entry 0 is closed, so the default
			// state gives no icon and ignores clicks; entry 1 is left as SyncAll made it.
			ms.SyncAll();
			move.m_info[0].val = false;
			door.AddComponent<InteractTip>().m_interactionType = InteractionType.MoveUp;
		});
		// Over world (0, 0), five frames pass without an icon, and the click leaves Start loaded.
		UnityHost.SetMouse(512, 384);
		UnityHost.Step(5);
		Assert.Null(Object.FindObjectOfType(typeof(InteractIcon)));
		Click(0, 0);
		UnityHost.StepSeconds(1);
		Assert.Equal(Start, Application.loadedLevelName);

		// In state 1 the icon shows and the click moves to Cave.
		StateManager.Set("doorOpen", true);
		UnityHost.SetMouse(512, 384);
		UnityHost.Step(5);
		Assert.NotNull(Object.FindObjectOfType(typeof(InteractIcon)));
		Click(0, 0);
		UnityHost.StepSeconds(1);
		Assert.Equal(Cave, Application.loadedLevelName);
	}

	[Fact]
	public void J10_AClickOpensTheZoomupAndAClickOutsideClosesIt()
	{
		Zoomup zoomup = null;
		Probe key = null;
		PlayInto(delegate
		{
			// The chest at (-200, 0) opens the zoom-up. Root holds the key at z -1500 and the
			// talker.
			GameObject chest = Box("Chest", -200, 0, 0, 100);
			GameObject root = new GameObject("ChestRoot");
			GameObject keyObject = Box("Key", 0, 0, -1500, 100);
			keyObject.transform.parent = root.transform;
			key = keyObject.AddComponent<Probe>();

			// when it has opened, the zoom-up starts the queue of its talker's current state
			ActionQueue hello = Queue("Hello", typeof(SetStateVarsAction));
			// Hello sets testInt to 1 and Again sets it to 2. Since testBool is set before the
			// click, the talker is in state 1 and Again runs, as the final 2 shows.
			Sets(hello, 0, null, "testInt", 1);
			ActionQueue again = Queue("Again", typeof(SetStateVarsAction));
			Sets(again, 0, null, "testInt", 2);
			GameObject talker = new GameObject("Talker");
			talker.transform.parent = root.transform;
			MetaState ms = talker.AddComponent<MetaState>();
			ms.m_states = new MetaStateInfo[] { State(0), State(1, "testBool") };
			OnStateLauncher launcher = talker.AddComponent<OnStateLauncher>();
			launcher.m_promptOnZoomupOpened = true;
			ms.SyncAll();
			launcher.m_queues[0].actionQueue = hello;
			launcher.m_queues[1].actionQueue = again;
			// Root starts on the ZoomupClosed layer, and the final click shows that its objects
			// take no input there.
			Layer.SetLayerRecursive(root, Layer.ZoomupClosed);

			// Scaled to 1024 by 768 at z -1000, the blocker covers the screen behind the zoom-up's
			// contents.
			GameObject blocker = Box("Blocker", 0, 0, -1000, 1);
			blocker.transform.localScale = new Vector3(1024, 768, 1);
			blocker.AddComponent<ZoomupBlocker>();
			zoomup = new GameObject("ChestZoomup", typeof(Camera)).AddComponent<Zoomup>();
			zoomup.m_origin = chest.transform;
			zoomup.m_root = root.transform;
			zoomup.m_blocker = blocker;
			zoomup.m_frame = new GameObject("Frame").AddComponent<MeshRenderer>();
			chest.AddComponent<OpenZoomup>().m_zoomup = zoomup;
		});
		StateManager.Set("testBool", true);

		// Opening starts at once: the key moves to ZoomupOpen, gets BeganOpening, and the camera
		// and frame turn on.
		Click(-200, 0);
		Assert.Equal(Layer.ZoomupOpen, key.gameObject.layer);
		Assert.Equal(new string[] { "BeganOpening" }, key.m_got.ToArray());
		Assert.True(zoomup.camera.enabled);
		Assert.True(zoomup.m_frame.enabled);
		// a click outside while it opens does not close it
		Click(400, 300);
		// Zoomup.Current stays null until opening ends, so the click outside does not close it.
		Assert.True(Zoomup.Current == null);

		UnityHost.StepSeconds(0.6f);
		Assert.Same(zoomup, Zoomup.Current);
		// The open camera's 640-by-480 rectangle is centred on the 1024-by-768 screen: 192 + 640 +
		// 192 = 1024 and 144 + 480 + 144 = 768.
		Assert.Equal(new Rect(192, 144, 640, 480), zoomup.camera.pixelRect);
		Assert.Equal("FinishedOpening", key.m_got[1]);
		Assert.Equal(2, StateManager.GetInt("testInt"));

		// inside, its objects take clicks; outside, the blocker closes it
		Click(0, 0);
		// A click at (0, 0) reaches the key, whose last message is Up.
		Assert.Equal("Up", key.m_got[key.m_got.Count - 1]);
		// A click outside lands on the blocker and closes the zoom-up at once. After 0.6 seconds
		// the closing has ended, the layers are restored and the camera is off.
		Click(400, 300);
		Assert.Null(Zoomup.Current);
		UnityHost.StepSeconds(0.6f);
		Assert.Equal("FinishedClosing", key.m_got[key.m_got.Count - 1]);
		Assert.Equal(Layer.ZoomupClosed, key.gameObject.layer);
		Assert.Equal(Layer.IgnoreRaycast, zoomup.m_blocker.layer);
		Assert.False(zoomup.camera.enabled);

		key.m_got.Clear();
		Click(0, 0);
		Assert.Empty(key.m_got);
		Assert.Empty(UnityHost.Errors);
	}

	[Fact]
	public void J11_PressDragAndReleaseReachTheObjectUnderThePointer_Draggable_Button3D()
	{
		Probe piece = null, button = null;
		ActionQueue hideAndShow = null;
		PlayInto(delegate
		{
			// The first ShowGUIAction keeps its default, which the test shows hides the HUD. After
			// one second the last one shows it again.
			hideAndShow = Queue("HideAndShow", typeof(ShowGUIAction), typeof(WaitForSecondsAction), typeof(ShowGUIAction));
			((WaitForSecondsAction)hideAndShow.m_actions[1]).m_seconds = 1;
			((ShowGUIAction)hideAndShow.m_actions[2]).m_showGUI = true;
			GameObject p = Box("Piece", 0, 0, 0, 50);
			piece = p.AddComponent<Probe>();
			// The piece can be dragged only within x and y from -300 to 300.
			p.AddComponent<Draggable>().m_clampTo = new Rect(-300, -300, 600, 600);
			GameObject b = Box("Button", 300, -300, -100, 50);
			b.AddComponent<Button3D>();
			button = b.AddComponent<Probe>();
		});

		// Pressing at world (0, 0) and moving to screen (612, 434) drags the piece to world (100,
		// 50).
		UnityHost.MouseDown(512, 384);
		UnityHost.Step();
		UnityHost.SetMouse(612, 434);
		UnityHost.Step(3);
		Assert.Equal(new Vector3(100, 50, 0), piece.transform.position);
		// Screen x 1000 is world x 488, so the clamp stops the piece at x 300.
		UnityHost.SetMouse(1000, 384);
		UnityHost.Step(3);
		Assert.Equal(new Vector3(300, 0, 0), piece.transform.position);
		// The release ends the piece's messages with Up and then DragEnded.
		UnityHost.MouseUp(812, 384);
		UnityHost.Step(2);
		Assert.Equal("Down", piece.m_got[0]);
		Assert.Contains("Drag", piece.m_got);
		Assert.Equal(new string[] { "Up", "DragEnded" }, piece.m_got.GetRange(piece.m_got.Count - 2, 2).ToArray());

		// a registered interloper takes the input first
		PressTaker taker = new PressTaker();
		// With the interloper registered, the press goes to it, so the piece gets no Down. Because
		// InputUp returns false, the piece still gets Up.
		HybridInput.RegisterInterloper(taker);
		try
		{
			piece.m_got.Clear();
			Click(300, 0);
			Assert.Same(piece.gameObject, taker.m_pressed[0]);
			Assert.DoesNotContain("Down", piece.m_got);
			Assert.Contains("Up", piece.m_got);
		}
		finally
		{
			// Registering null removes the interloper, even when an assert fails.
			HybridInput.RegisterInterloper(null);
		}

		// The Button3D at (300, -300) answers a click with OnButtonPressed.
		Click(300, -300);
		Assert.Contains("Pressed", button.m_got);

		// a HUD that a queue hides takes no clicks, and its buttons don't answer
		button.m_got.Clear();
		// Once the HUD is hidden, a click on the button gets nothing. Even a direct OnInputUp does
		// not press it.
		hideAndShow.StartActionQueue();
		UnityHost.Step();
		Click(300, -300);
		Assert.Empty(button.m_got);
		button.SendMessage("OnInputUp", Vector2.zero);
		Assert.DoesNotContain("Pressed", button.m_got);

		// once the queue shows it again, it takes clicks
		UnityHost.StepSeconds(1.1f);
		// After the 1-second wait the HUD is shown again and the button answers.
		Click(300, -300);
		Assert.Contains("Pressed", button.m_got);
		Assert.Empty(UnityHost.Errors);
	}

	[Fact]
	public void J12_ALockoutQueueBlocksInputAndTellsWatchers_TheSkipButtonSkipsIt()
	{
		Sprite statue = null;
		GameObject skip = null;
		ParticleEmitter sparkle = null;
		Renderer indicator = null;
		PlayInto(delegate
		{
			// sets testBool, plays the statue's three frames, sets testInt
			ActionQueue q = Queue("Cutscene", typeof(SetStateVarsAction), typeof(PlaySpriteAnimationAction), typeof(SetStateVarsAction));
			// A lockout, skippable queue that sets testBool, plays three one-second frames, then
			// sets testInt to 3.
			q.m_lockout = q.m_skippable = true;
			Sets(q, 0, "testBool", null, 0);
			Sets(q, 2, null, "testInt", 3);
			statue = Launcher("Statue", -200, 0, q).AddComponent<Sprite>();
			SpriteAnimation anim = statue.gameObject.AddComponent<SpriteAnimation>();
			anim.m_sequence = ScriptableObject.CreateInstance<SpriteSequence>();
			anim.m_sequence.sprites = new SpriteUV[] { Image("frame0"), Image("frame1"), Image("frame2") };
			anim.m_secondsPerFrame = 1;
			((PlaySpriteAnimationAction)q.m_actions[1]).m_spriteAnimation = anim;

			GameObject toCave = Box("ToCave", 300, 0, 0, 100);
			toCave.AddComponent<MoveToNode>().m_nodeName = Cave;
			// An emitter under the way out, which the lockout turns off.
			sparkle = new GameObject("Sparkle").AddComponent<ParticleEmitter>();
			sparkle.transform.parent = toCave.transform;

			skip = SkipButtonAt(400, -300);
			indicator = new GameObject("LockoutIndicator", typeof(MeshRenderer), typeof(LockoutIndicator)).renderer;
			indicator.enabled = false;
		});
		// The skip button starts hidden and cannot be clicked.
		Assert.Equal(Layer.IgnoreRaycast, skip.layer);
		Assert.False(skip.renderer.enabled);

		// Half a second into the queue: the first frame shows, the lockout is active, the sparkle
		// stops, the indicator is on, the cursor is hidden and the skip button appears.
		Click(-200, 0);
		UnityHost.StepSeconds(0.5f);
		Assert.True(StateManager.GetBool("testBool"));
		Assert.Equal("frame0", statue.m_spriteUV.name);
		Assert.True(SkippableLockout.Active());
		Assert.False(sparkle.emit);
		Assert.True(indicator.enabled);
		Assert.False(Screen.showCursor);
		Assert.Equal(Layer.Default, skip.layer);
		Assert.True(skip.renderer.enabled);

		// the lockout takes the click meant for the way out
		Click(300, 0);
		// The click on the way out is swallowed, and Start stays loaded.
		UnityHost.StepSeconds(1);
		Assert.Equal(Start, Application.loadedLevelName);

		// the indicator makes way for the skip button
		UnityHost.SetMouse(512 + 400, 384 - 300);
		// Moving the mouse over the skip button, at screen (912, 84), hides the indicator.
		UnityHost.Step(2);
		Assert.False(indicator.enabled);

		// skipping ends the animation on its last frame and applies what was left to do
		Click(400, -300);
		// One step after the skip, the animation is on its last frame, the last action has set
		// testInt, the lockout is over, the skip button is hidden again and the result is saved.
		UnityHost.Step();
		Assert.Equal("frame2", statue.m_spriteUV.name);
		Assert.Equal(3, StateManager.GetInt("testInt"));
		Assert.False(SkippableLockout.Active());
		Assert.True(sparkle.emit);
		Assert.Equal(Layer.IgnoreRaycast, skip.layer);
		Assert.Contains("testInt\t3", SavedVars());
		// Game time stays under ten seconds, so skipping did not play out the frames.
		Assert.True(Time.time < 10);

		// With the mouse away after the lockout, the indicator stays off and the cursor shows.
		UnityHost.SetMouse(100, 100);
		UnityHost.Step(2);
		Assert.False(indicator.enabled);
		Assert.True(Screen.showCursor);
		Assert.Empty(UnityHost.Errors);
	}

	[Fact]
	public void J12_ALockoutQueueDeactivatedTwiceReleasesItsLockoutOnce()
	{
		ActionQueue first = null;
		PlayInto(delegate
		{
			// Two lockout queues that each wait 5 seconds, launched from (-200, 0) and (200, 0).
			first = Queue("First", typeof(WaitForSecondsAction));
			ActionQueue second = Queue("Second", typeof(WaitForSecondsAction));
			first.m_lockout = second.m_lockout = true;
			((WaitForSecondsAction)first.m_actions[0]).m_seconds = ((WaitForSecondsAction)second.m_actions[0]).m_seconds = 5;
			Launcher("First", -200, 0, first);
			Launcher("Second", 200, 0, second);
		});

		Click(-200, 0);
		UnityHost.Step();
		Assert.True(SkippableLockout.Active());
		// Deactivating the running queue's object releases its lockout.
		first.gameObject.SetActiveRecursively(false);
		Assert.False(SkippableLockout.Active());
		// The second deactivation must not release anything again. The lockout that Second takes
		// below still reads as active.
		first.gameObject.SetActiveRecursively(true);
		first.gameObject.SetActiveRecursively(false);

		Click(200, 0);
		UnityHost.Step();
		Assert.True(SkippableLockout.Active());
	}

	[Fact]
	public void LeavingTheNodeInsideALockoutQueueReleasesTheLockoutAndTheSkipButton()
	{
		PlayInto(delegate
		{
			// A lockout, skippable queue that sets testBool, moves to Cave, then waits 5 seconds
			// it never gets to finish in Start.
			ActionQueue q = Queue("Leave", typeof(SetStateVarsAction), typeof(MoveToNodeAction), typeof(WaitForSecondsAction));
			q.m_lockout = q.m_skippable = true;
			Sets(q, 0, "testBool", null, 0);
			((MoveToNodeAction)q.m_actions[1]).m_nodeName = Cave;
			((WaitForSecondsAction)q.m_actions[2]).m_seconds = 5;
			Launcher("Exit", 0, 0, q);
			SkipButtonAt(400, -300);
		});
		Location(Cave, delegate
		{
			ActionQueue q = Queue("Wait", typeof(WaitForSecondsAction));
			// Cave's queue is skippable but takes no lockout.
			q.m_skippable = true;
			((WaitForSecondsAction)q.m_actions[0]).m_seconds = 5;
			Launcher("Wait", 0, 0, q);
			SkipButtonAt(400, -300);
		});

		Click(0, 0);
		UnityHost.StepSeconds(2);
		Assert.Equal(Cave, Application.loadedLevelName);
		// Two seconds after the click, Cave is loaded, no lockout is left, and Cave's own skip
		// button is hidden.
		Assert.False(SkippableLockout.Active());
		GameObject skip = GameObject.Find("SkipButton");
		Assert.Equal(Layer.IgnoreRaycast, skip.layer);

		// the next skippable queue brings the button back
		Click(0, 0);
		// A skippable queue shows the skip button without any lockout, and clicking the button
		// hides it again.
		UnityHost.Step();
		Assert.Equal(Layer.Default, skip.layer);
		Click(400, -300);
		UnityHost.Step();
		Assert.Equal(Layer.IgnoreRaycast, skip.layer);
		Assert.Empty(UnityHost.Errors);
	}

	/// <summary>
	/// Times are seconds from the start of the voice clip.
	/// </summary>
	static SubtitleLine Line(float start, float end, string text)
	{
		SubtitleLine l = new SubtitleLine();
		l.speaker = "Jacob";
		l.startTime = start;
		l.endTime = end;
		l.text = text;
		return l;
	}

	[Fact]
	public void J13_SubtitlesFollowTheVoice_PopupShowsUntilClicked_Fanfare()
	{
		const string line1 = "The animals on the rock face move in an order. Repeat it to free the jewel.";
		const string line2 = "The green men guard the door. Guide the light into every mouth.";
		const string message = "The dolphin is guarding a medallion. Perhaps it wants to play.";
		Renderer backing = null;
		GameObject popup = null;
		PlayInto(delegate
		{
			Subtitles st = new GameObject("Subtitles").AddComponent<Subtitles>();
			// Each line fades in and out over 0.2 seconds.
			st.m_subtitleTransitionTime = 0.2f;
			st.m_characters = new SubtitleCharacter[0];
			st.m_subtitleBacking = new GameObject("Backing", typeof(MeshRenderer));
			backing = st.m_subtitleBacking.renderer;
			st.m_portraitSprite = new GameObject("Portrait").AddComponent<Sprite>();

			// The popup is scaled to cover the whole screen at z -100, so a click anywhere reaches
			// it. It starts on the IgnoreRaycast layer.
			popup = Box("Popup", 0, 0, -100, 1);
			popup.transform.localScale = new Vector3(1024, 768, 1);
			PopupMessageDisplay pd = popup.AddComponent<PopupMessageDisplay>();
			pd.text = popup.AddComponent<OnGUITextImage>();
			pd.text.m_style = new GUIStyle();
			pd.m_backdropSprite = new GameObject("Backdrop").AddComponent<Sprite>();
			pd.m_backdropSpriteUV = Image("backdrop");
			pd.m_continueSprite = new GameObject("Continue").AddComponent<Sprite>();
			pd.m_continueSpriteUV = Image("continue");
			pd.m_emitters = new ParticleEmitter[0];

			SubtitledAudio voice = ScriptableObject.CreateInstance<SubtitledAudio>();
			voice.audioClip = UnityHost.MakeAudioClip("jacob_line", 3);
			voice.lines = new SubtitleLine[] { Line(0, 1.5f, line1), Line(2, 3, line2) };
			PopupMessage pm = ScriptableObject.CreateInstance<PopupMessage>();
			pm.key = message;
			pm.image = new Texture2D(32, 32);
			pm.image.name = "medallion";

			// The queue plays the voice with subtitles, shows the popup, then plays the fanfare.
			ActionQueue q = Queue("Scene", typeof(SubtitleAction), typeof(ShowPopupMessageAction), typeof(CompletionFanfareAction));
			((SubtitleAction)q.m_actions[0]).m_subtitle = voice;
			((ShowPopupMessageAction)q.m_actions[1]).m_popupMessage = pm;
			Launcher("Shell", 200, 200, q);
		});
		Assert.Equal(Layer.IgnoreRaycast, popup.layer);

		Click(200, 200);
		Assert.Contains("jacob_line", UnityHost.PlayedAudio);
		UnityHost.StepSeconds(0.7f);
		Assert.True(Game.Shows(line1));
		Assert.Equal(0.5f, backing.material.color.a);
		UnityHost.StepSeconds(1);
		Assert.Equal(0f, backing.material.color.a);
		UnityHost.StepSeconds(0.8f);
		Assert.True(Game.Shows(line2));
		Assert.False(Game.Shows(line1));
		Assert.Equal(0.5f, backing.material.color.a);
		// No fanfare is heard while the voice still runs.
		Assert.DoesNotContain("fanfare", UnityHost.PlayedAudio);

		// when the voice ends, the message shows and the fanfare plays
		UnityHost.StepSeconds(1);
		// At 3.5 seconds the voice is over. The popup shows the message and the image named
		// medallion, the fanfare plays, and the popup takes clicks.
		Assert.Equal(0f, backing.material.color.a);
		Assert.True(Game.Shows(message));
		Assert.True(Game.Shows("Image: medallion"));
		Assert.Contains("fanfare", UnityHost.PlayedAudio);
		Assert.Equal(Layer.Default, popup.layer);
		// The Continue sprite shows a second after the popup opens.
		UnityHost.StepSeconds(1);
		Assert.True(GameObject.Find("Continue").renderer.enabled);

		// A click anywhere on the popup closes it. Half a second later the message and backdrop
		// are gone and the popup ignores clicks again.
		Click(-300, -200);
		UnityHost.StepSeconds(0.5f);
		Assert.False(Game.Shows(message));
		Assert.Equal(Layer.IgnoreRaycast, popup.layer);
		Assert.False(GameObject.Find("Backdrop").renderer.enabled);
		Assert.Empty(UnityHost.Errors);
	}
}
