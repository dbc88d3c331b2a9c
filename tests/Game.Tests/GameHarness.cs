using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine and the game keep their state in statics, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the game as the host does: the engine set up, the boot scene built, frames stepped and the
/// GUI tapped. Each test makes its own, in a using; it captures the game's log and, on Dispose,
/// leaves a clean world, the game's statics as they were at start and no temp folders.
/// </summary>
public sealed class GameHarness : IDisposable
{
	public const int WIDTH = 1024;
	public const int HEIGHT = 768;
	public const int FRAME_LIMIT = 3000;

	public static readonly string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");

	// Each mutable static of the game, with its value before any game code ran.
	private static readonly List<KeyValuePair<FieldInfo, object>> s_statics = new List<KeyValuePair<FieldInfo, object>>();
	private static readonly List<Type> s_types = new List<Type>();

	private TextWriter _console;
	private StringWriter _log = new StringWriter();
	private List<string> _folders = new List<string>();

	static GameHarness()
	{
		foreach(Type type in typeof(DeepThoughtBehaviour).Assembly.GetTypes())
		{
			if(type.ContainsGenericParameters)
			{
				continue;
			}
			s_types.Add(type);
			RuntimeHelpers.RunClassConstructor(type.TypeHandle);
			foreach(FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if(!field.IsLiteral && !field.IsInitOnly)
				{
					s_statics.Add(new KeyValuePair<FieldInfo, object>(field, Copy(field.GetValue(null))));
				}
			}
		}
	}

	public GameHarness()
	{
		_console = Console.Out;
		Console.SetOut(_log);
	}

	/// <summary>
	/// The game's log so far (Debug.Log lines, "Error: ..." for errors and exceptions).
	/// </summary>
	public string Log
	{
		get { return _log.ToString(); }
	}

	/// <summary>
	/// The log's error lines (errors and exceptions).
	/// </summary>
	public string[] Errors
	{
		get { return Array.FindAll(Log.Split('\n'), line => line.StartsWith("Error:")); }
	}

	/// <summary>
	/// A fresh empty folder, removed on Dispose.
	/// </summary>
	public string NewFolder()
	{
		string folder = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(folder);
		_folders.Add(folder);
		return folder;
	}

	/// <summary>
	/// A clean world and statics, and the engine set up as the host does, with the levels the host
	/// registers. Boot does this; a test of its own scene calls it directly.
	/// </summary>
	public void Setup(string resourcesFolder, string dataFolder)
	{
		Clear();
		EnginePlayer.Setup(WIDTH, HEIGHT, 1f / 30, resourcesFolder, dataFolder);
		// The same chances each run, whichever tests ran before.
		UnityEngine.Random.seed = 1;
		Scenes.RegisterLevels();
	}

	/// <summary>
	/// Starts the game on the save folder (a fresh one when null; the same one again is the next
	/// run of the same player) and runs frames until the boot has loaded.
	/// </summary>
	public void Boot(string dataFolder = null)
	{
		Assert.True(File.Exists(Path.Combine(ResourcesFolder, "Brain.xml")), "Resources not copied to " + ResourcesFolder);
		Setup(ResourcesFolder, dataFolder ?? NewFolder());
		Scenes.BuildBoot();
		for(int i = 0; i < FRAME_LIMIT && !DeepThoughtBehaviour.IsLoadFinished; i++)
		{
			Frames(1);
		}
		Assert.True(DeepThoughtBehaviour.IsLoadFinished, "boot not loaded in " + FRAME_LIMIT + " frames; log:\n" + Log);
	}

	public void Frames(int n)
	{
		Program.Frames(n);
	}

	/// <summary>
	/// Presses the mouse at a pixel (origin top left, as the host's "click") for a frame, then
	/// lets it go for a frame.
	/// </summary>
	public void Click(Vector2 topLeft)
	{
		Program.Click(topLeft);
	}

	/// <summary>
	/// Clicks the centre of the on-screen GUI object at "Dock/Object/Child", as the host's "tap".
	/// </summary>
	public void Tap(string path)
	{
		Vector2? point = Scenes.FindScreenPoint(path);
		Assert.True(point.HasValue, "tap: no object " + path);
		Click(point.Value);
	}

	/// <summary>
	/// From the intro menu, by the buttons, to City's wave 01, which leads to the bonus screen.
	/// </summary>
	public void TapToWaveOne()
	{
		Tap("IntroMenu/PlayButton");
		Tap("GameMenu/PlayButton");
		Tap("LevelSelect/CityButton");
		Tap("WaveSelect/Background/Button01");
	}

	/// <summary>
	/// Runs frames until the building screen's Continue shows (the scene it loads is in), then taps it.
	/// </summary>
	public void ContinueWhenLoaded()
	{
		Until(() => Scenes.FindScreenPoint("BuildingScreen/ContinueButton") != null, 600, "the building screen's Continue");
		Tap("BuildingScreen/ContinueButton");
	}

	/// <summary>
	/// Boots on a fresh save and taps from the intro menu to City wave 01, the bonus declined, until
	/// the HUD is up.
	/// </summary>
	public void StartWave()
	{
		Boot();
		Until(() => Scenes.FindScreenPoint("IntroMenu/PlayButton") != null, 600, "the intro menu");
		TapToWaveOne();
		Tap("GameplayBonusScreen/NextBonusButton");
		ContinueWhenLoaded();
		Assert.Equal("HUD", Facades<FlowFacade>.Instance.CurrentLocation);
	}

	/// <summary>
	/// Runs frames until done holds, at most the given number, and fails the test if it never does.
	/// </summary>
	public void Until(Func<bool> done, int frames = FRAME_LIMIT, string what = "the wait")
	{
		for(int i = 0; i < frames && !done(); i++)
		{
			Frames(1);
		}
		Assert.True(done(), "waited " + frames + " frames for " + what);
	}

	/// <summary>
	/// Each active screen and its visible objects with their text, as the host's "screen" prints them.
	/// </summary>
	public string Shown
	{
		get { return Facades<GUILayoutFacade>.Instance.DescribeScreen(); }
	}

	/// <summary>
	/// Presses a key for a frame, then lets it go for a frame.
	/// </summary>
	public void Key(KeyCode key)
	{
		Program.Key(key);
	}

	public void Dispose()
	{
		Clear();
		Console.SetOut(_console);
		foreach(string folder in _folders)
		{
			try
			{
				Directory.Delete(folder, true);
			}
			catch(IOException)
			{
			}
		}
	}

	/// <summary>
	/// No objects, no facades (every Facades&lt;T&gt; of a game type is emptied) and each other static
	/// of the game back to its first value.
	/// </summary>
	private static void Clear()
	{
		EnginePlayer.Reset();
		foreach(Type type in s_types)
		{
			if(!type.IsValueType)
			{
				typeof(Facades<>).MakeGenericType(type).GetMethod("Register").Invoke(null, new object[] { null });
			}
		}
		foreach(KeyValuePair<FieldInfo, object> field in s_statics)
		{
			field.Key.SetValue(null, Copy(field.Value));
		}
	}

	/// <summary>
	/// Arrays are copied, since the game changes them in place.
	/// </summary>
	private static object Copy(object value)
	{
		Array array = value as Array;
		return array == null ? value : array.Clone();
	}
}
