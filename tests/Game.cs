// Shared test helper: starts the game at its title scene on the engine stand-in, with the game's data
// folder and a fresh save folder, and builds scene objects as a scene would hold them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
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
		// A GUID in "N" form makes every folder new, so no test sees another test's saves.
		string dir = Path.Combine(Path.GetTempPath(), "empress2-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>Starts the game at the title with this save folder (a new one if null) and lets it settle.</summary>
	public static string StartTitle(string saveFolder)
	{
		saveFolder = saveFolder ?? NewSaveFolder();
		Start(DataPath, saveFolder);
		UnityHost.StepSeconds(1);
		return saveFolder;
	}

	static Dictionary<FieldInfo, object> s_initialStatics;

	/// <summary>Starts the game as a new run of the program would: the game's statics as at load, then the title.</summary>
	public static void Start(string dataPath, string saveFolder)
	{
		UnityHost.Reset(dataPath, saveFolder);
		// The snapshot is taken once, after the host reset and before GameScenes.Start runs game
		// code, so it holds the values as at load.
		bool first = s_initialStatics == null;
		if (first)
		{
			s_initialStatics = new Dictionary<FieldInfo, object>();
			foreach (Assembly a in new Assembly[] { typeof(SystemGUI).Assembly, typeof(BFGLib).Assembly })
			{
				foreach (Type t in a.GetTypes())
				{
					// Static fields of an open generic type cannot be read, so such types are
					// skipped.
					if (t.IsGenericTypeDefinition || t.Name.Contains("<")) continue;
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// Constants and readonly fields are left out, and only fields that can be
						// written back are kept. A copy is stored so the run now starting cannot
						// change the snapshot.
						if (!f.IsLiteral && !f.IsInitOnly) s_initialStatics[f] = Fresh(f.GetValue(null));
					}
				}
			}
		}
		else
		{
			// Each later start gets its own copy again, so the snapshot stays as it was at load.
			foreach (KeyValuePair<FieldInfo, object> p in s_initialStatics) p.Key.SetValue(null, Fresh(p.Value));
		}
		GameScenes.Start(dataPath, saveFolder);
	}

	// a new copy of a collection, so that what the game adds to it is not kept for the next run
	static object Fresh(object value)
	{
		// Clone is shallow, so the elements themselves are shared with the snapshot.
		if (value is Array) return ((Array)value).Clone();
		// Generic collections are rebuilt through the constructor that takes the old one. Null,
		// strings and other values are returned as they are.
		if (value is IEnumerable && !(value is string) && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), value);
		return value;
	}

	/// <summary>Builds objects as a scene would hold them: fields are set before Awake.</summary>
	public static void Build(System.Action build) { UnityHost.Build(build); }

	public static bool Shows(string text) { return UnityHost.GuiText().Contains(text); }
}
