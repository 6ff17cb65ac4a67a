// Shared test helper: starts the game at its title scene on the engine stand-in, with the game's data
// folder and a fresh save folder, and builds scene objects as a scene would hold them.
using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
	public static string DataPath
	{
		get
		{
			string dir = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "data", "TextAssets"))) dir = Path.GetDirectoryName(dir);
			return Path.Combine(dir, "data");
		}
	}

	public static string NewSaveFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "empress2-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>Starts the game at the title with this save folder (a new one if null) and lets it settle.</summary>
	public static string StartTitle(string saveFolder)
	{
		saveFolder = saveFolder ?? NewSaveFolder();
		GameScenes.Start(DataPath, saveFolder);
		UnityHost.StepSeconds(1);
		return saveFolder;
	}

	/// <summary>Builds objects as a scene would hold them: fields are set before Awake.</summary>
	public static void Build(System.Action build) { UnityHost.Build(build); }

	public static bool Shows(string text) { return UnityHost.GuiText().Contains(text); }
}
