using UnityEngine;

// The menu screens' part of the boot scene, built in code: the 3D stages that the game menu, customise hero and
// sidekick screens show their models on, the prefabs those screens load, and the screens' inspector wiring.
public static class MenuScene
{
	// Each stage stands apart, below the levels and the test fire range.
	static readonly Vector3 GAME_MENU_PLACE = new Vector3(100f, -100f, 0f);
	static readonly Vector3 CUSTOMISE_HERO_PLACE = new Vector3(200f, -100f, 0f);
	static readonly Vector3 SIDEKICK_SELECT_PLACE = new Vector3(300f, -100f, 0f);

	static GameObject shadowPrefab;

	// What the boot scene holds for the menus.
	public static void Build()
	{
		// The blob shadow put under each model the menus show.
		shadowPrefab = EnginePlayer.CreatePrefab("Shadow");
		shadowPrefab.AddComponent<ShadowFollow>();

		// The HUD's faces pick their armour's portrait; the level select sets the map atlas's texture itself.
		TexturePackPrefab("heroPortraits", Resources.Load("heroPortraits_image", typeof(Texture2D)) as Texture2D, new Vector2(512f, 256f));
		TexturePackPrefab("mapAreaAtlas_2", null, new Vector2(1024f, 1024f));

		// The interface sounds, by clip name; they last across scenes.
		GameObject sounds = new GameObject("GUISounds");
		sounds.AddComponent<AudioSource>();
		string[] clipNames = { "gui_back", "gui_map_highlight", "gui_navigate", "gui_select", "gui_sound_off", "gui_sound_on", "gui_start_game", "gui_upgrade_question_window", "hud_pick_up", "hud_use_item" };
		sounds.AddComponent<GUISounds>().audioClips = System.Array.ConvertAll(clipNames, name => Resources.Load(name, typeof(AudioClip)) as AudioClip);

		BuildStages();
		new GameObject("MenuScreenWiring").AddComponent<ScreenWiring>();
	}

	// The stages, which a level load destroys and the menu scene holds again.
	public static void BuildStages()
	{
		// The game menu: the hero at the stage's place, the sidekick at PositionTwo.
		// The menus' music, started once the copyright screen has gone.
		new GameObject("SceneMusic").AddComponent<SceneMusicStarter>().sceneMusic = Resources.Load("menuMusic", typeof(AudioClip)) as AudioClip;

		GameObject gameMenu = new GameObject("GameMenu");
		gameMenu.transform.position = GAME_MENU_PLACE;
		gameMenu.AddComponent<GameMenu>();
		StageCamera(gameMenu.transform, "Camera", new Vector3(0.6f, 1.2f, 5f));
		StageLight(gameMenu.transform);
		Child(gameMenu.transform, "PositionTwo", new Vector3(1.5f, 0f, -0.5f));

		// The customise hero stage: the armour row, with the rows of the two weapon slots below it,
		// each row brought up to the camera when shown.
		GameObject customiseHero = new GameObject("CustomiseHero");
		customiseHero.transform.position = CUSTOMISE_HERO_PLACE;
		Transform tether = Child(customiseHero.transform, "CameraTether", Vector3.zero);
		StageCamera(tether, "Camera", new Vector3(0f, 1.2f, 6f));
		StageLight(customiseHero.transform);
		Transform views = Child(customiseHero.transform, "ArmourViewManager", Vector3.zero);
		ArmourViewManager armourView = views.gameObject.AddComponent<ArmourViewManager>();
		armourView.cameraTetherObject = tether.gameObject;
		armourView.shadowPrefab = shadowPrefab;
		armourView.armourPositions = Row(views, "ArmourPosition", 0f);
		armourView.weaponOnePositions = Row(views, "WeaponOnePosition", -5f);
		armourView.weaponTwoPositions = Row(views, "WeaponTwoPosition", -10f);

		// The sidekick select: five places, the chosen one in the middle.
		GameObject sidekickSelect = new GameObject("SidekickSelect");
		sidekickSelect.transform.position = SIDEKICK_SELECT_PLACE;
		sidekickSelect.AddComponent<SidekickSelect>();
		StageCamera(Child(sidekickSelect.transform, "CameraTether", Vector3.zero), "Camera", new Vector3(0f, 1.2f, 6f));
		StageLight(sidekickSelect.transform);
		string[] places = { "PositionZero", "PositionOne", "PositionTwo", "PositionThree", "PositionFour" };
		for (int i = 0; i < places.Length; i++)
			Child(sidekickSelect.transform, places[i], new Vector3((i - 2) * 2f, 0f, 0f));
	}

	// A prefab with a TexturePack, at its path, its entries from the map of the same name.
	static void TexturePackPrefab(string path, Texture2D texture, Vector2 originalSize)
	{
		GameObject prefab = EnginePlayer.CreatePrefab(path);
		TexturePack texturePack = prefab.AddComponent<TexturePack>();
		texturePack.texture = texture;
		texturePack.map = Resources.Load("TexturePacks/" + path, typeof(TextAsset)) as TextAsset;
		texturePack.originalSize = originalSize;
		EnginePlayer.RegisterPrefab(path, prefab);
	}

	static Transform Child(Transform parent, string name, Vector3 localPosition)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent;
		child.transform.localPosition = localPosition;
		child.transform.localRotation = Quaternion.identity;
		return child.transform;
	}

	// Five places along x at the row's height, facing the camera.
	static Transform[] Row(Transform parent, string name, float height)
	{
		Transform[] row = new Transform[5];
		for (int i = 0; i < row.Length; i++)
			row[i] = Child(parent, name + i, new Vector3((i - 2) * 2f, height, 0f));
		return row;
	}

	// Off until its screen shows; it looks back at the stage's place from in front of the models.
	static void StageCamera(Transform parent, string name, Vector3 localPosition)
	{
		Transform camera = Child(parent, name, localPosition);
		camera.LookAt(parent.position + new Vector3(0f, 1f, 0f));
		camera.gameObject.AddComponent<Camera>().enabled = false;
	}

	static void StageLight(Transform parent)
	{
		Child(parent, "Light", new Vector3(0f, 5f, 5f)).gameObject.AddComponent<Light>();
	}

	// Sets the fields that the screens' managers take from the inspector, once the GUI has built them:
	// the building screen's scene loader beside it, with its spinner, and the shadow and swipe sound
	// of the game menu, customise hero and sidekick screens.
	class ScreenWiring : MonoBehaviour
	{
		ScreenManagerBuildingScreen buildingScreen;
		ScreenManagerGameMenu gameMenu;
		ScreenManagerCustomiseHero customiseHero;
		ScreenManagerSideKickSelect sidekickSelect;

		void Update()
		{
			if (buildingScreen == null && (buildingScreen = FindObjectOfType(typeof(ScreenManagerBuildingScreen)) as ScreenManagerBuildingScreen) != null)
			{
				SceneLoader sceneLoader = buildingScreen.gameObject.AddComponent<SceneLoader>();
				sceneLoader.loadingSpinner = buildingScreen.transform.Find("LoadingSpinner").GetComponent<GUIEd_Object>();
				buildingScreen.sceneLoader = sceneLoader;
			}
			if (gameMenu == null && (gameMenu = FindObjectOfType(typeof(ScreenManagerGameMenu)) as ScreenManagerGameMenu) != null)
				gameMenu.shadowPrefab = shadowPrefab;
			if (customiseHero == null && (customiseHero = FindObjectOfType(typeof(ScreenManagerCustomiseHero)) as ScreenManagerCustomiseHero) != null)
				customiseHero.swipeAudio = SwipeAudio();
			if (sidekickSelect == null && (sidekickSelect = FindObjectOfType(typeof(ScreenManagerSideKickSelect)) as ScreenManagerSideKickSelect) != null)
			{
				sidekickSelect.shadowPrefab = shadowPrefab;
				sidekickSelect.swipeAudio = SwipeAudio();
			}
			if (buildingScreen != null && gameMenu != null && customiseHero != null && sidekickSelect != null)
				Destroy(gameObject);
		}

		static AudioAndVolume SwipeAudio()
		{
			AudioAndVolume swipe = new AudioAndVolume();
			swipe.soundEffect = Resources.Load("Audio/swipe", typeof(AudioClip)) as AudioClip;
			return swipe;
		}
	}
}
