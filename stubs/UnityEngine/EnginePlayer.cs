// Stands in for the engine's player: the small driver that the host uses to set the engine up, feed it input and step its frames.
// It is the one part here that the engine itself does not have.
using System;
using System.IO;

namespace UnityEngine
{
	public static class EnginePlayer
	{
		internal static bool s_QuitRequested;

		// Screen size, the fixed frame step, where the text assets lie and where PlayerPrefs are kept.
		public static void Setup(int width, int height, float frameStep, string resourcesFolder, string saveFolder)
		{
			Screen.s_Width = width;
			Screen.s_Height = height;
			Time.s_FrameStep = frameStep;
			Resources.s_Folder = resourcesFolder;
			Application.s_SaveFolder = saveFolder;
			Directory.CreateDirectory(saveFolder);
			PlayerPrefs.LoadFile();
		}

		// Application.LoadLevel(name) destroys the scene and runs this to build the level.
		public static void RegisterLevel(string name, Action build)
		{
			if (!World.s_Levels.ContainsKey(name)) World.s_LevelNames.Add(name);
			World.s_Levels[name] = build;
		}

		// Resources.Load(path) gives this prefab.
		public static void RegisterPrefab(string path, GameObject prefab)
		{
			World.s_Prefabs[path] = prefab;
		}

		// A template outside the scene: it and the children put under it get no lifecycle calls; Instantiate makes live copies.
		public static GameObject CreatePrefab(string name)
		{
			World.s_MakingPrefab = true;
			try { return new GameObject(name); }
			finally { World.s_MakingPrefab = false; }
		}

		// One frame.
		public static void Step()
		{
			Time.s_FrameCount++;
			Time.s_DeltaTime = Time.s_FrameStep * Time.s_TimeScale;
			Time.s_Time += Time.s_DeltaTime;
			Time.s_Realtime += Time.s_FrameStep;
			Input.BeginFrame();
			World.Frame();
		}

		public static bool QuitRequested { get { return s_QuitRequested; } }

		// Mouse position in pixels from the bottom left, and whether button 0 is down.
		public static void SetMouse(Vector2 position, bool buttonDown)
		{
			Input.s_MousePosition = new Vector3(position.x, position.y, 0f);
			SetKey(KeyCode.Mouse0, buttonDown);
		}

		public static void SetKey(KeyCode key, bool down)
		{
			if (down) Input.s_Held.Add(key); else Input.s_Held.Remove(key);
		}

		// The text typed before the next frame.
		public static void SetInputString(string text)
		{
			Input.s_PendingString = text ?? "";
		}

		// A clean world: no objects, time, input, levels or prefabs.
		public static void Reset()
		{
			World.Clear();
			Input.Clear();
			Resources.Clear();
			Time.s_FrameCount = 0;
			Time.s_DeltaTime = 0f;
			Time.s_Time = 0f;
			Time.s_Realtime = 0f;
			Time.s_TimeScale = 1f;
			Time.s_FixedDeltaTime = 0.02f;
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			Physics.gravity = new Vector3(0f, -9.81f, 0f);
			Application.s_LoadedLevelName = "";
			Application.s_LoadedLevel = 0;
			Application.s_IsLoadingLevel = false;
			s_QuitRequested = false;
		}
	}
}
