// Stands in for the engine's static services: Time, Debug, Screen, Application and Random.
using System;

namespace UnityEngine
{
	public sealed class Time
	{
		internal static float s_DeltaTime;
		internal static float s_Time;
		internal static float s_Realtime;
		internal static int s_FrameCount;
		internal static float s_TimeScale = 1f;
		internal static float s_FixedDeltaTime = 0.02f;
		internal static float s_FrameStep = 1f / 30f;

		public static float deltaTime { get { return s_DeltaTime; } }
		public static float time { get { return s_Time; } }
		public static float realtimeSinceStartup { get { return s_Realtime; } }
		public static int frameCount { get { return s_FrameCount; } }
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Mathf.Max(0f, value); } }
		public static float fixedDeltaTime { get { return s_FixedDeltaTime; } set { s_FixedDeltaTime = value; } }
	}

	public sealed class Debug
	{
		/// <summary>
		/// Always false, whereas Unity gives true in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return false; } }

		public static void Log(object message) { Console.WriteLine("Log: " + message); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogError(object message, Object context) { LogError(message); }

		// An exception thrown by a script, on one line with the method it came from.
		public static void LogException(Exception exception)
		{
			string where = "";
			System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace(exception, false);
			for (int i = 0; i < st.FrameCount; i++)
			{
				System.Reflection.MethodBase m = st.GetFrame(i).GetMethod();
				if (m == null || m.DeclaringType == null) continue;
				string ns = m.DeclaringType.Namespace ?? "";
				if (ns == "System" || ns.StartsWith("System.")) continue;
				where = " (at " + m.DeclaringType.Name + "." + m.Name + ")";
				break;
			}
			Console.WriteLine("Error: " + exception.GetType().Name + ": " + exception.Message + where);
		}
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		/// <summary>
		/// These draw nothing; Unity shows the lines in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
		/// <summary>
		/// Unlike Unity, where this pauses the editor, the call does nothing.
		/// </summary>
		public static void Break() { }
	}

	public sealed class Screen
	{
		/// <summary>
		/// The screen size comes from these internal fields, 1024 by 768 unless changed, not from
		/// any window.
		/// </summary>
		internal static int s_Width = 1024;
		internal static int s_Height = 768;
		static int s_SleepTimeout = SleepTimeout.SystemSetting;
		static bool s_FullScreen;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static int sleepTimeout { get { return s_SleepTimeout; } set { s_SleepTimeout = value; } }
		public static bool fullScreen { get { return s_FullScreen; } set { s_FullScreen = value; } }
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public sealed class Application
	{
		internal static string s_LoadedLevelName = "";
		internal static int s_LoadedLevel;
		internal static bool s_IsLoadingLevel;
		internal static string s_SaveFolder = ".";
		static int s_TargetFrameRate = -1;

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isWebPlayer { get { return false; } }
		/// <summary>
		/// Always reports a Windows player, and isEditor is fixed false, whatever the host.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		public static int loadedLevel { get { return s_LoadedLevel; } }
		public static bool isLoadingLevel { get { return s_IsLoadingLevel; } }
		public static int levelCount { get { return World.s_LevelNames.Count; } }
		public static int targetFrameRate { get { return s_TargetFrameRate; } set { s_TargetFrameRate = value; } }
		public static string persistentDataPath { get { return s_SaveFolder; } }

		// Takes effect at the end of the frame.
		public static void LoadLevel(string name) { World.RequestLevel(name); }
		public static void LoadLevel(int index)
		{
			if (index < 0 || index >= World.s_LevelNames.Count)
			{
				Debug.LogError("Level '" + index + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			World.RequestLevel(World.s_LevelNames[index]);
		}

		/// <summary>
		/// Only logs the address; nothing is opened, unlike Unity, which opens it in a browser.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
		public static void Quit() { EnginePlayer.s_QuitRequested = true; }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		PS3 = 9,
		XBOX360 = 10,
		Android = 11,
		LinuxPlayer = 13,
		FlashPlayer = 15,
		MetroPlayerX86 = 18,
		MetroPlayerX64 = 19,
		MetroPlayerARM = 20,
		WP8Player = 21,
		BB10Player = 22
	}

	public sealed class Random
	{
		static System.Random s_Random = new System.Random();
		static int s_Seed;

		/// <summary>
		/// Seeding restarts a System.Random, so a given seed gives a different sequence from
		/// Unity's generator.
		/// </summary>
		public static int seed { get { return s_Seed; } set { s_Seed = value; s_Random = new System.Random(value); } }

		// Floats include both ends; ints exclude the maximum, as in the engine.
		public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }
		public static float value { get { return (float)s_Random.NextDouble(); } }

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do { v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); } while (v.sqrMagnitude > 1f);
				return v;
			}
		}
		public static Vector2 insideUnitCircle
		{
			get
			{
				Vector2 v;
				do { v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); } while (v.sqrMagnitude > 1f);
				return v;
			}
		}
		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 v;
				do { v = insideUnitSphere; } while (v.sqrMagnitude < 1E-06f);
				return v.normalized;
			}
		}
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}
}
