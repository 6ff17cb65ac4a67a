// The title scene and its menus, played through the GUI as a player would (J1-J4, J6, J40, J42).
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts the title scene through Game.StartTitle and drives it with UnityHost button
/// clicks, typed text and simulated time. It then checks the GUI text, files in the save folder and
/// the static manager state.
/// </summary>
public class TitleTests
{
	/// <summary>
	/// Clicks New Profile only when no Ok button is already up, because the first start already
	/// shows the name dialog. It then types the name and steps one frame so the typed text reaches
	/// the GUI before Ok is clicked. A refused name still passes through here, so nothing checks
	/// that a profile was made.
	/// </summary>
	static void MakeProfile(string name)
	{
		if (!UnityHost.HasButton("Ok")) Assert.True(UnityHost.ClickButton("New Profile"));
		UnityHost.TypeText(name);
		UnityHost.Step();
		Assert.True(UnityHost.ClickButton("Ok"));
		UnityHost.StepSeconds(1);
	}

	/// <summary>
	/// Under the save folder's Profiles subfolder sit each profile's own folder and the last.txt
	/// file that names the profile chosen last.
	/// </summary>
	static string ProfilesPath(string save) { return Path.Combine(save, "Profiles"); }

	/// <summary>
	/// With null, the title starts with no profiles, so the name dialog shows instead of the main
	/// menu. The returned save folder is passed back to StartTitle to restart on the same data.
	/// </summary>
	[Fact]
	public void TitleStartsWithTheNameDialogThenTheMainMenuOfTheLastProfile()
	{
		string save = Game.StartTitle(null);
		Assert.True(Game.Shows("What is your Name?"));
		Assert.False(Game.Shows("Welcome,"));

		MakeProfile("Alice");
		Assert.True(Game.Shows("Welcome,"));
		Assert.True(Game.Shows("Alice"));

		// From the profile list no Ok button is showing, so the MakeProfile call below clicks New
		// Profile first.
		Assert.True(UnityHost.ClickButton("Not you?"));
		UnityHost.StepSeconds(1);
		MakeProfile("Bob");
		Assert.True(UnityHost.ClickButton("Not you?"));
		UnityHost.StepSeconds(1);
		Assert.True(UnityHost.ClickButton("Alice"));
		UnityHost.StepSeconds(1);
		// last.txt holds Alice, not Bob, even though Bob was made later: it records the profile
		// picked from the list last.
		Assert.Equal("Alice", File.ReadAllText(Path.Combine(ProfilesPath(save), "last.txt")));

		// a restart comes back to the main menu with the profile chosen last
		Game.StartTitle(save);
		// The restart skips the name dialog. The label after "Welcome," may come after either kind
		// of line ending.
		Assert.False(Game.Shows("What is your Name?"));
		Assert.True(Game.Shows("Welcome,\nLabel: Alice") || Game.Shows("Welcome,\r\nLabel: Alice"));
	}

	[Fact]
	public void NewProfileRefusesBlankAndTakenNamesAndSaysSo()
	{
		Game.StartTitle(null);
		MakeProfile("Alice");
		Assert.True(UnityHost.ClickButton("Not you?"));
		UnityHost.StepSeconds(1);

		// A name made only of spaces is refused, and so is "ALICE", which differs from the
		// existing Alice only in letter case. Neither refusal adds a profile.
		MakeProfile("   ");
		Assert.True(Game.Shows("Please choose a different name."));
		MakeProfile("ALICE");
		Assert.True(Game.Shows("Please choose a different name."));
		Assert.Single(ProfileManager.Profiles);

		// the typed name is cut to the longest allowed
		MakeProfile("Bartholomew-Fitzgerald");
		// The typed name has 22 characters and 18 are kept, so "Bartholomew-Fitzgerald" becomes
		// "Bartholomew-Fitzge". Index 1 is the profile added after Alice.
		Assert.Equal("Bartholomew-Fitzge", ProfileManager.Profiles[1].Name);
	}

	[Fact]
	public void DeletingAProfileAsksFirst()
	{
		string save = Game.StartTitle(null);
		MakeProfile("Alice");
		Assert.True(UnityHost.ClickButton("Not you?"));
		UnityHost.StepSeconds(1);
		MakeProfile("Bob");
		Assert.True(UnityHost.ClickButton("Not you?"));
		UnityHost.StepSeconds(1);

		// The delete button is found by the label [DeleteButton]. The checks below show that this
		// one removes Alice and keeps Bob.
		Assert.True(UnityHost.ClickButton("[DeleteButton]"));
		UnityHost.StepSeconds(1);
		Assert.True(Game.Shows("Are you sure you want to delete this profile?"));
		Assert.True(UnityHost.ClickButton("No, don't delete"));
		UnityHost.StepSeconds(1);
		Assert.Equal(2, ProfileManager.Profiles.Length);

		Assert.True(UnityHost.ClickButton("[DeleteButton]"));
		// The confirmation can be answered in the same frame, with no step after the delete click.
		Assert.True(UnityHost.ClickButton("Yes, delete"));
		UnityHost.StepSeconds(1);
		Assert.Single(ProfileManager.Profiles);
		Assert.Equal("Bob", ProfileManager.Profiles[0].Name);
		// Deleting a profile also removes its folder from disk, not just the entry in
		// ProfileManager.Profiles.
		Assert.False(Directory.Exists(Path.Combine(ProfilesPath(save), "Alice")));
	}

	[Fact]
	public void StateSetInAProfileComesBackAfterARestartAndStaysInThatProfile()
	{
		string save = Game.StartTitle(null);
		MakeProfile("Alice");
		Assert.True(UnityHost.ClickButton("Play"));
		StateManager.Set("Rock_DoorLock_Completed", true);
		StateManager.Set("Rock_DoorLock_CurrentLevel", 3);
		// Save writes the values set while playing Alice into her profile folder, so the restart
		// below reads them back.
		ProfileManager.CurrentProfile.Save();

		Game.StartTitle(save);
		Assert.True(UnityHost.ClickButton("Not you?"));
		UnityHost.StepSeconds(1);
		MakeProfile("Bob");
		Assert.True(UnityHost.ClickButton("Play"));
		// A new profile starts from the default state; Alice's values do not carry over to Bob.
		Assert.False(StateManager.GetBool("Rock_DoorLock_Completed"));

		Game.StartTitle(save);
		Assert.True(UnityHost.ClickButton("Not you?"));
		Assert.True(UnityHost.ClickButton("Alice"));
		Assert.True(UnityHost.ClickButton("Play"));
		Assert.True(StateManager.GetBool("Rock_DoorLock_Completed"));
		Assert.Equal(3, StateManager.GetInt("Rock_DoorLock_CurrentLevel"));
	}

	[Fact]
	public void ACorruptProfileIsReportedAndRemoved()
	{
		string save = Game.StartTitle(null);
		MakeProfile("Alice");
		Assert.True(UnityHost.ClickButton("Play"));
		ProfileManager.CurrentProfile.Save();
		string dir = Path.Combine(ProfilesPath(save), "Alice");
		// Every file in Alice's folder is overwritten with text that is not valid profile data.
		foreach (string f in Directory.GetFiles(dir)) File.WriteAllText(f, "garbage\n");

		Game.StartTitle(save);
		// The corruption is reported after Play is clicked. The dialog is the only report: nothing
		// is logged as an error, the profile is dropped and the Title scene stays loaded.
		Assert.True(UnityHost.ClickButton("Play"));
		UnityHost.StepSeconds(1);
		Assert.True(Game.Shows("One or more profiles are corrupted. The corrupted profiles have been lost."));
		Assert.Empty(UnityHost.Errors);
		Assert.Empty(ProfileManager.Profiles);
		Assert.Equal("Title", Application.loadedLevelName);
	}

	[Fact]
	public void OptionsAreSavedToPrefsAndLoadedAtTheNextStart()
	{
		string save = Game.StartTitle(null);
		MakeProfile("Alice");
		Assert.True(UnityHost.ClickButton("Options"));
		UnityHost.StepSeconds(1);
		// Only sounds played after this count are checked, so earlier title audio cannot satisfy
		// the "voice test" check.
		int played = UnityHost.PlayedAudio.Count;
		// As the prefs file shows below, slider 0 sets the music volume, slider 1 the voice volume
		// and toggle 0 full screen. Moving the voice slider plays the "voice test" sound.
		UnityHost.SetSlider(0, 0.25f);
		UnityHost.SetSlider(1, 0.5f);
		UnityHost.SetToggle(0, true);
		UnityHost.Step();
		Assert.Contains("voice test", UnityHost.PlayedAudio.GetRange(played, UnityHost.PlayedAudio.Count - played));
		Assert.True(UnityHost.ClickButton("Ok"));

		// Options go to prefs.ini at the root of the save folder, not into a profile. Values are
		// written as key=value, with the bool as True.
		string prefs = File.ReadAllText(Path.Combine(save, "prefs.ini"));
		Assert.Contains("bgmVolume=0.25", prefs);
		Assert.Contains("voiceVolume=0.5", prefs);
		Assert.Contains("fullscreen=True", prefs);

		Game.StartTitle(save);
		Assert.Equal(0.25f, AudioManager.BGMVolume);
		Assert.Equal(0.5f, AudioManager.VoiceVolume);
		Assert.True(Screen.fullScreen);
	}

	[Fact]
	public void PlayLoadsTheStartSceneThenWhereTheProfileWas()
	{
		string save = Game.StartTitle(null);
		MakeProfile("Alice");
		Assert.True(UnityHost.ClickButton("Play"));
		UnityHost.StepSeconds(2);
		// A new profile's first Play loads Ascent_NewGame.
		Assert.Equal("Ascent_NewGame", Application.loadedLevelName);

		// profile_currentLocation picks the scene that Play loads for a profile that has been
		// played before.
		StateManager.Set("profile_currentLocation", "Rock_Door");
		ProfileManager.CurrentProfile.Save();
		Game.StartTitle(save);
		Assert.True(UnityHost.ClickButton("Play"));
		UnityHost.StepSeconds(2);
		Assert.Equal("Rock_Door", Application.loadedLevelName);
	}

	[Fact]
	public void InGameMenuResumesAndExitsToTheTitle()
	{
		Game.StartTitle(null);
		// The delegate builds Rock_Door whenever that scene loads. The menu button sits at world
		// (400, 300) with a 50-unit collider so that ClickWorld there hits it.
		UnityHost.RegisterScene("Rock_Door", delegate
		{
			GameScenes.BuildSystems();
			new GameObject("Node", typeof(Node));
			GameObject menu = new GameObject("MenuButton", typeof(BoxCollider), typeof(Button3D), typeof(MenuButton));
			menu.transform.position = new Vector3(400, 300, 0);
			menu.transform.localScale = new Vector3(50, 50, 1);
		});
		MakeProfile("Alice");
		Assert.True(UnityHost.ClickButton("Play"));
		UnityHost.StepSeconds(2);
		SceneLoader.LoadSceneThroughBlack("Rock_Door");
		UnityHost.StepSeconds(2);
		Assert.Equal("Rock_Door", Application.loadedLevelName);
		// Loading the scene stores its name in profile_currentLocation. While playing, no GUI text
		// shows until the menu is opened.
		Assert.Equal("Rock_Door", StateManager.GetString("profile_currentLocation"));
		Assert.Equal(string.Empty, UnityHost.GuiText());

		UnityHost.ClickWorld(new Vector3(400, 300, 0));
		UnityHost.StepSeconds(1);
		Assert.True(Game.Shows("Resume Game"));
		Assert.True(UnityHost.ClickButton("Resume Game"));
		UnityHost.StepSeconds(1);
		Assert.Equal(string.Empty, UnityHost.GuiText());

		UnityHost.ClickWorld(new Vector3(400, 300, 0));
		// Exit to Title can be clicked in the same frame the menu was opened.
		Assert.True(UnityHost.ClickButton("Exit to Title"));
		UnityHost.StepSeconds(2);
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.True(Game.Shows("Welcome,"));
	}

	[Fact]
	public void SpecialContentShowsTheBonusTextsThenOkReturns()
	{
		Game.StartTitle(null);
		MakeProfile("Alice");
		Assert.True(UnityHost.ClickButton("Special Content"));
		UnityHost.StepSeconds(1);
		// Every text in SystemGUI.m_bonusStrings must be on screen at once.
		foreach (string text in SystemGUI.m_bonusStrings) Assert.True(Game.Shows(text));
		Assert.True(UnityHost.ClickButton("Ok"));
		UnityHost.StepSeconds(1);
		Assert.True(Game.Shows("Welcome,"));
		Assert.Empty(UnityHost.Errors);
	}

	[Fact]
	public void QuitAsksFirst()
	{
		Game.StartTitle(null);
		MakeProfile("Alice");
		Assert.True(UnityHost.ClickButton("Quit"));
		UnityHost.StepSeconds(1);
		Assert.True(Game.Shows("Are you sure you want to quit?"));
		Assert.True(UnityHost.ClickButton("No, Don't Quit"));
		UnityHost.StepSeconds(1);
		// Declining leaves the quit request unset. Accepting sets it without any step in between.
		Assert.False(UnityHost.QuitRequested);
		Assert.True(UnityHost.ClickButton("Quit"));
		Assert.True(UnityHost.ClickButton("Yes, Quit"));
		Assert.True(UnityHost.QuitRequested);
	}

	[Fact]
	public void StateVariablesFollowTheirDefinitionsNotifyAndRoundTrip()
	{
		Game.StartTitle(null);
		Counter counter = new Counter();
		StateManager.Subscribe("Hub_Main_FallDoorOpen", counter);
		StateManager.Set("Hub_Main_FallDoorOpen", true);
		StateManager.Set("Hub_Main_FallDoorOpen", true);
		// Setting a variable to the value it already has notifies nobody, so two sets of true
		// count one call.
		Assert.Equal(1, counter.m_calls);

		// unknown names and wrong types change nothing
		StateManager.Set("No_Such_Variable", true);
		// The unknown name reads back false. profile_hoSeed holds an int, so setting a string to
		// it is ignored and it reads 0.
		Assert.False(StateManager.GetBool("No_Such_Variable"));
		StateManager.Set("profile_hoSeed", "text");
		Assert.Equal(0, StateManager.GetInt("profile_hoSeed"));

		// a batch tells each listener once, at its end
		StateManager.Subscribe("Hub_Main_WinterDoorOpen", counter);
		// The counter now listens to two variables. Both change inside the batch, yet it is told
		// only once, at EndBatching, so its count goes from 1 to 2, not to 3.
		StateManager.StartBatching();
		StateManager.Set("Hub_Main_FallDoorOpen", false);
		StateManager.Set("Hub_Main_WinterDoorOpen", true);
		Assert.Equal(1, counter.m_calls);
		StateManager.EndBatching();
		Assert.Equal(2, counter.m_calls);

		StateManager.Set("Hub_Main_FallDoorOpen", true);
		StateManager.Set("profile_hoSeed", 42);
		StateManager.Set("profile_currentLocation", "Rock_Door");
		// The string array is a snapshot of the state. ResetState returns every variable to its
		// default, and LoadStateArray restores the bool, the int and the string alike.
		string[] saved = StateManager.GetStateArray();
		StateManager.ResetState();
		Assert.False(StateManager.GetBool("Hub_Main_FallDoorOpen"));
		StateManager.LoadStateArray(saved);
		Assert.True(StateManager.GetBool("Hub_Main_FallDoorOpen"));
		Assert.Equal(42, StateManager.GetInt("profile_hoSeed"));
		Assert.Equal("Rock_Door", StateManager.GetString("profile_currentLocation"));
		StateManager.Unsubscribe("Hub_Main_FallDoorOpen", counter);
		StateManager.Unsubscribe("Hub_Main_WinterDoorOpen", counter);

		// a listener that sets another variable, then one that unsubscribes itself, both within one notice
		Counter opener = new Counter();
		// Trace: FallDoorOpen is true and WinterDoorOpen true from the snapshot. Setting Fall to
		// false runs opener, which turns Winter false (heard 1), and once, which unsubscribes
		// itself. Setting Fall to true runs opener again (2), but Winter is already false, so
		// heard stays 1 and once stays 1.
		opener.m_then = delegate { StateManager.Set("Hub_Main_WinterDoorOpen", false); };
		Counter once = new Counter();
		once.m_then = delegate { StateManager.Unsubscribe("Hub_Main_FallDoorOpen", once); };
		Counter heard = new Counter();
		StateManager.Subscribe("Hub_Main_WinterDoorOpen", heard);
		StateManager.Subscribe("Hub_Main_FallDoorOpen", opener);
		StateManager.Subscribe("Hub_Main_FallDoorOpen", once);
		StateManager.Set("Hub_Main_FallDoorOpen", false);
		StateManager.Set("Hub_Main_FallDoorOpen", true);
		Assert.Equal(new int[] { 1, 2, 1 }, new int[] { heard.m_calls, opener.m_calls, once.m_calls });
	}

	/// <summary>
	/// Counts the notices it gets and then runs the optional m_then. This lets a test act from
	/// inside a notice.
	/// </summary>
	class Counter : IStateListener
	{
		public int m_calls;
		public System.Action m_then;
		public void OnStateChange() { m_calls++; if (m_then != null) m_then(); }
	}

	[Fact]
	public void CreditsShowThenAClickReturnsToTheTitle()
	{
		Game.StartTitle(null);
		MakeProfile("Alice");
		Assert.True(UnityHost.ClickButton("Credits"));
		UnityHost.StepSeconds(2);
		Assert.Equal("Credits", Application.loadedLevelName);
		// The Credits scene shows at least one label. A click at screen point (512, 384) leaves it
		// for the title's main menu.
		Assert.Contains(UnityHost.Gui, c => c.Kind == "Label");

		UnityHost.Click(512, 384);
		UnityHost.StepSeconds(2);
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.True(Game.Shows("Welcome,"));
	}

	[Fact]
	public void MenuTextsComeFromTheDictionary()
	{
		// a copy of the data whose dictionary gives Play another text
		string data = Path.Combine(Game.NewSaveFolder(), "data");
		// Copies the whole data tree into a new save folder, keeping each file's path relative to
		// Game.DataPath, so the real data is never edited.
		foreach (string file in Directory.GetFiles(Game.DataPath, "*", SearchOption.AllDirectories))
		{
			string copy = data + file.Substring(Game.DataPath.Length);
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		string dictionary = Path.Combine(data, "Localization", "English.local", "Dictionary.txt");
		// The keys file and the dictionary are matched line by line. The line at the index of the
		// Play key in keys is replaced with "Begin".
		string[] keys = File.ReadAllLines(Path.Combine(data, GameScenes.LocalKeysFile));
		string[] texts = File.ReadAllLines(dictionary);
		texts[System.Array.IndexOf(keys, SystemGUI.m_playButtonKey)] = "Begin";
		File.WriteAllLines(dictionary, texts);

		// The game starts on the edited data copy with a new save folder, so the name dialog comes
		// first as usual.
		Game.Start(data, Game.NewSaveFolder());
		UnityHost.StepSeconds(1);
		MakeProfile("Alice");
		Assert.True(UnityHost.HasButton("Begin"));
		Assert.False(UnityHost.HasButton("Play"));
		// Asking for a key that is not in the dictionary returns the text "<key not found>".
		Assert.Equal("<key not found>", LocalText.Get("No such key"));
	}
}
