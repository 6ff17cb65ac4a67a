// The start: does the Unity player's part. Sets up the engine stand-in (data folder, save folder), builds
// the title scene, runs frames and prints what the GUI shows when it changes. Commands from standard input:
//   <text>              click the GUI button with that text ("[Style]" for a button without text)
//   type <text>         type into the text field
//   key <KeyCode>       press a key (e.g. key Return, key C)
//   slider <n> <value>  set the n-th slider (0 = first) of the screen
//   toggle <n> on|off   set the n-th toggle
//   click <x> <y>       click the mouse at a screen point (0,0 = bottom left, 1024x768)
//   wait <frames>       run frames (60 a second); "wait 2s" runs two seconds
//   show                print the screen again
//   quit                stop
// It ends at the end of input or when the game quits. Options: --data DIR, --save DIR, --log.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
	static string s_shown = string.Empty;
	static string s_scene = string.Empty;

	public static int Main(string[] args)
	{
		string data = "data";
		string save = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Empress2");
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else if (args[i] == "--save" && i + 1 < args.Length) save = args[++i];
			else if (args[i] == "--log") UnityHost.EchoLog = true;
		}
		Directory.CreateDirectory(save);
		UnityHost.Output = Console.WriteLine;
		GameScenes.Start(Path.GetFullPath(data), Path.GetFullPath(save));
		Settle();

		string line;
		while (!UnityHost.QuitRequested && (line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0) continue;
			Console.WriteLine("> " + line);
			Run(line);
			Settle();
		}
		return 0;
	}

	static void Run(string line)
	{
		string[] w = line.Split(new char[] { ' ' }, 2);
		string rest = w.Length > 1 ? w[1] : string.Empty;
		string[] a = rest.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		CultureInfo inv = CultureInfo.InvariantCulture;
		switch (w[0])
		{
		case "type":
			UnityHost.TypeText(rest);
			UnityHost.Step();
			return;
		case "key":
			UnityHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
			UnityHost.Step();
			return;
		case "slider":
			UnityHost.SetSlider(int.Parse(a[0]), float.Parse(a[1], inv));
			UnityHost.Step();
			return;
		case "toggle":
			UnityHost.SetToggle(int.Parse(a[0]), a[1] == "on");
			UnityHost.Step();
			return;
		case "click":
			UnityHost.Click(float.Parse(a[0], inv), float.Parse(a[1], inv));
			return;
		case "wait":
			if (rest.EndsWith("s")) UnityHost.StepSeconds(float.Parse(rest.TrimEnd('s'), inv));
			else UnityHost.Step(int.Parse(rest));
			return;
		case "show":
			s_shown = string.Empty;
			return;
		case "quit":
			UnityHost.QuitRequested = true;
			return;
		}
		if (!UnityHost.ClickButton(line)) Console.WriteLine("(no button \"" + line + "\" on the screen)");
	}

	// runs frames until the screen has stayed the same for half a second (at most 20 seconds), then prints it if it changed
	static void Settle()
	{
		string last = null;
		int same = 0;
		for (int i = 0; i < 1200 && same < 30 && !UnityHost.QuitRequested; i++)
		{
			UnityHost.Step();
			string now = UnityHost.GuiText();
			same = now == last ? same + 1 : 0;
			last = now;
			if (Application.loadedLevelName != s_scene)
			{
				s_scene = Application.loadedLevelName;
				Console.WriteLine("== scene: " + s_scene + " ==");
			}
		}
		if (last != null && last != s_shown)
		{
			s_shown = last;
			Console.Write(last.Length > 0 ? last : "(nothing on the screen)\n");
			Console.WriteLine("--");
		}
	}
}
