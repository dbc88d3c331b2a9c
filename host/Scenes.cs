using UnityEngine;

// The scenes the engine's player would load, built in code: the boot scene and, by name, each level.
public static class Scenes
{
	// The first scene: what it holds when the game starts.
	public static void BuildBoot()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioListener>();

		// Builds the brain, loads the resource groups and ticks the tree.
		GameObject brain = new GameObject("DeepThought");
		brain.AddComponent<DeepThoughtBehaviour>();
	}

	// Each level name the game loads, with the builder of its objects.
	public static void RegisterLevels()
	{
	}

	// TODO(GUI): the screen point (pixels, origin top left) at the centre of the on-screen GUI object at PATH
	// ("Dock/Object/Child"), or null when there is none.
	public static Vector2? FindScreenPoint(string path)
	{
		return null;
	}

	// TODO(GUI): prints each active screen and its visible objects with their text.
	public static void PrintScreen()
	{
	}
}
