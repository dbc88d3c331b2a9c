using System;
using System.Globalization;
using System.IO;
using UnityEngine;

// The start: does the engine player's part. Sets the engine up, builds the boot scene, then runs the commands read
// from standard input, one a line, printing the game's log as it goes.
public static class Program
{
	const int WIDTH = 1024;
	const int HEIGHT = 768;

	public static int Main(string[] args)
	{
		string data = "data";
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--data" && i + 1 < args.Length) data = args[++i];
			else
			{
				Console.Error.WriteLine("usage: Host [--data DIR]");
				return 2;
			}
		}
		data = Path.GetFullPath(data);
		Directory.CreateDirectory(data);

		EnginePlayer.Setup(WIDTH, HEIGHT, 1f / 30, Path.Combine(AppContext.BaseDirectory, "Resources"), data);
		Scenes.RegisterLevels();
		Scenes.BuildBoot();

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (!Run(line)) break;
			if (EnginePlayer.QuitRequested) break;
		}
		return 0;
	}

	// One command; false to stop.
	static bool Run(string line)
	{
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		string rest = line.Substring(words[0].Length).Trim();
		int n;
		float x, y;
		KeyCode key;
		switch (words[0])
		{
		case "quit":
			return false;
		case "frames":
			if (words.Length != 2 || !int.TryParse(words[1], out n) || n < 0) { Console.WriteLine("frames: give a number of frames"); break; }
			Frames(n);
			break;
		case "click":
			if (words.Length != 3 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y)) { Console.WriteLine("click: give X Y"); break; }
			Click(new Vector2(x, y));
			break;
		case "tap":
			if (rest.Length == 0) { Console.WriteLine("tap: give a path"); break; }
			Vector2? point = Scenes.FindScreenPoint(rest);
			if (point == null) { Console.WriteLine("tap: no object " + rest); break; }
			Click(point.Value);
			break;
		case "key":
			if (!ParseKey(words, out key)) break;
			Key(key);
			break;
		case "hold":
			if (!ParseKey(words, out key)) break;
			EnginePlayer.SetKey(key, true);
			break;
		case "release":
			if (!ParseKey(words, out key)) break;
			EnginePlayer.SetKey(key, false);
			break;
		case "screen":
			Scenes.PrintScreen();
			break;
		default:
			Console.WriteLine("unknown command: " + words[0] + " (frames N, click X Y, tap PATH, key NAME, hold NAME, release NAME, screen, quit)");
			break;
		}
		return true;
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n && !EnginePlayer.QuitRequested; i++) EnginePlayer.Step();
	}

	// X Y in pixels from the top left, as a person sees the screen; the engine counts from the bottom left.
	public static void Click(Vector2 topLeft)
	{
		Vector2 p = new Vector2(topLeft.x, HEIGHT - topLeft.y);
		EnginePlayer.SetMouse(p, true);
		Frames(1);
		EnginePlayer.SetMouse(p, false);
		Frames(1);
	}

	// A key down for one frame, then up for one.
	public static void Key(KeyCode key)
	{
		EnginePlayer.SetKey(key, true);
		Frames(1);
		EnginePlayer.SetKey(key, false);
		Frames(1);
	}

	static bool ParseKey(string[] words, out KeyCode key)
	{
		key = KeyCode.None;
		if (words.Length == 2 && Enum.TryParse(words[1], true, out key) && Enum.IsDefined(typeof(KeyCode), key)) return true;
		Console.WriteLine(words[0] + ": no key " + (words.Length > 1 ? words[1] : "") + " (give a KeyCode name, e.g. Space, LeftArrow, A)");
		return false;
	}
}
