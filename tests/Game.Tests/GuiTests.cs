using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// A screen's manager that notes, for every screen, when it is shown and hidden and what its
/// buttons send; its fade-in is left out, as these screens have none.
/// </summary>
public class ScreenProbe : ScreenManagerBase
{
	public static List<string> Calls = new List<string>();

	protected override void showFadeIn()
	{
	}

	protected override void onShow()
	{
		Calls.Add(name + " show");
	}

	protected override void onHide()
	{
		Calls.Add(name + " hide");
	}

	public void OnPress(GUIEd_Object button)
	{
		Calls.Add(name + "/" + button.name + " press");
	}

	public void OnRelease(GUIEd_Object button)
	{
		Calls.Add(name + "/" + button.name + " release");
	}
}

public class GuiTests
{
	// Back: High, a later button over Low, both in Panel; Side alone. Front: Cover, over both.
	private const string BACK = "<view name='Back' manager='ScreenProbe'>"
		+ "<object name='Panel' x='100' y='64' width='400' height='300'>"
		+ "<object name='Low' x='0' y='0' width='200' height='100' message='OnPress' release='OnRelease'/>"
		+ "<object name='High' x='20' y='10' width='100' height='50' message='OnPress' release='OnRelease'/></object>"
		+ "<object name='Side' x='600' y='400' width='100' height='100' message='OnPress'/>"
		+ "<object name='Label' x='700' y='20' width='200' height='40' textid='Hello'/>"
		+ "<object name='[BAKED]Title' x='700' y='100' width='200' height='40' textid='Baked'/></view>";
	private const string FRONT = "<view name='Front' manager='ScreenProbe'><object name='Cover' x='50' y='50' width='200' height='200' message='OnPress'/></view>";

	private static readonly Vector2 HIGH = new Vector2(150, 100);
	private static readonly Vector2 SIDE = new Vector2(650, 450);

	/// <summary>
	/// From the start the first screens show their text, and a tap on the main menu's play button
	/// reaches its handler, which moves the flow on to the next screen.
	/// </summary>
	[Fact]
	public void ScreensShowTheirTextAndTapsReachTheirHandlers()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			GUILayoutFacade layout = Facades<GUILayoutFacade>.Instance;
			Assert.Contains("CopyrightInfoScreen/copyLabel \"All names", layout.DescribeScreen());
			for(int i = 0; i < 1000 && Scenes.FindScreenPoint("IntroMenu/PlayButton") == null; i++)
			{
				game.Frames(1);
			}
			Assert.Contains("IntroMenu/titleBar/TitleLabel \"Main Menu\"", layout.DescribeScreen());
			Assert.Contains("IntroMenu/PlayButton \"Play\" [button]", layout.DescribeScreen());

			game.Tap("IntroMenu/PlayButton");

			Assert.Contains("Flow: IntroMenu -> GameMenu", game.Log);
			Assert.Contains("GameMenu/PlayButton \"Play\" [button]", layout.DescribeScreen());
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// Objects are found by their path below a screen or an object; their place is their offset
	/// from the parent's, scaled from the 1024x768 layout to the screen, and a move shifts it.
	/// </summary>
	[Fact]
	public void ObjectsAreFoundByPathAndPlacedInTheirParent()
	{
		using(GameHarness game = new GameHarness())
		{
			GUIEd_Screen back = Load(game, 1280, 720).GetDock("Back").MonoScreen;
			GUIEd_Object panel = back.GetGUIObject("Panel");
			GUIEd_Object high = back.GetGUIObject("Panel/High");

			Assert.Equal("High", high.name);
			Assert.Same(high, panel.GetGUIObject("High"));
			Assert.Null(back.GetGUIObject("High"));
			Assert.Null(back.GetGUIObject("Panel/Nothing"));
			Assert.Null(panel.GetGUIObject("Panel"));

			Assert.Equal(new Rect(150f, 69.375f, 125f, 46.875f), high._object.screenBounds);
			panel.transform.position = new Vector3(10f, 20f, 0f);
			Assert.Equal(new Rect(160f, 49.375f, 125f, 46.875f), high._object.screenBounds);
		}
	}

	/// <summary>
	/// A dock's activation shows its screen: its manager is told, and its buttons take presses
	/// until it is hidden again.
	/// </summary>
	[Fact]
	public void ActivatingADockShowsAndHidesItsScreen()
	{
		using(GameHarness game = new GameHarness())
		{
			GUIScreenDock back = Load(game).GetDock("Back");

			back.active = true;
			game.Click(SIDE);
			back.active = false;
			game.Click(SIDE);

			Assert.Equal(new[] { "Back show", "Back/Side press", "Back hide" }, ScreenProbe.Calls);
		}
	}

	/// <summary>
	/// A press goes to the topmost button that is shown and takes presses: the last screen shown,
	/// unless it takes none, then the later object; nothing under a modal screen. Its release is
	/// sent only when the press comes up over it.
	/// </summary>
	[Fact]
	public void PressGoesToTheTopmostActiveInteractiveButton()
	{
		using(GameHarness game = new GameHarness())
		{
			GUILayoutFacade layout = Load(game);
			GUIScreenDock back = layout.GetDock("Back");
			GUIScreenDock front = layout.GetDock("Front");
			GUIEd_Object high = back.MonoScreen.GetGUIObject("Panel/High");
			back.active = true;
			front.active = true;
			ScreenProbe.Calls.Clear();

			game.Click(HIGH);
			front.MonoScreen.modal = true;
			game.Click(SIDE);
			front.MonoScreen.modal = false;
			game.Click(SIDE);
			front.interactive = false;
			game.Click(HIGH);
			front.interactive = true;
			back.active = true;
			game.Click(HIGH);
			foreach(Action<bool> set in new Action<bool>[] { on => high.isVisible = on, on => high.isActive = on, on => high._object.interactive = on })
			{
				set(false);
				game.Click(HIGH);
				set(true);
			}
			EnginePlayer.SetMouse(new Vector2(HIGH.x, GameHarness.HEIGHT - HIGH.y), true);
			game.Frames(1);
			EnginePlayer.SetMouse(new Vector2(HIGH.x, GameHarness.HEIGHT - HIGH.y - 200), false);
			game.Frames(1);

			Assert.Equal(new[] { "Front/Cover press", "Back/Side press", "Back/High press", "Back/High release",
				"Back show", "Back/High press", "Back/High release",
				"Back/Low press", "Back/Low release", "Back/Low press", "Back/Low release", "Back/Low press", "Back/Low release",
				"Back/High press" }, ScreenProbe.Calls);
		}
	}

	/// <summary>
	/// A resize tweens from the size shown, whatever the screen's scale from the layout.
	/// </summary>
	[Fact]
	public void ResizeStartsFromTheShownSize()
	{
		using(GameHarness game = new GameHarness())
		{
			GUIEd_Object side = Load(game, 1280, 720).GetDock("Back").MonoScreen.GetGUIObject("Side");
			Rect shown = side._object.screenBounds;
			GUIObjectMover mover = new GUIObjectMover(side);

			mover.resize(1f, new Vector2(shown.width * 2, shown.height * 2));
			mover.update();

			Assert.Equal(shown.width, side._object.screenBounds.width, 3);
			Assert.Equal(shown.height, side._object.screenBounds.height, 3);
		}
	}

	/// <summary>
	/// A rebuilt label frees the mesh it had; a baked label draws its baked texture.
	/// </summary>
	[Fact]
	public void TextRebuildsFreeTheirMeshAndBakedTextDrawsItsBake()
	{
		using(GameHarness game = new GameHarness())
		{
			GUIEd_Screen back = Load(game).GetDock("Back").MonoScreen;
			GUIEd_Object label = back.GetGUIObject("Label");
			MeshFilter filter = label.transform.Find("text").GetComponent<MeshFilter>();
			Mesh mesh = filter.sharedMesh;
			label.textid = "Hello again";
			label.PollTextProperties();
			Assert.True(mesh == null, "the old mesh is kept");
			Assert.NotNull(filter.sharedMesh);

			Material font = label.transform.Find("text").GetComponent<MeshRenderer>().sharedMaterial;
			Material baked = back.GetGUIObject("[BAKED]Title").transform.Find("text").GetComponent<MeshRenderer>().sharedMaterial;
			Assert.Equal("Custom/VertexColorUnlit", baked.shader.name);
			Assert.NotNull(baked.mainTexture);
			Assert.NotSame(font.mainTexture, baked.mainTexture);
		}
	}

	/// <summary>
	/// The HUD's edge icon for an enemy behind the camera and to its right sits at the right edge,
	/// level with the view's middle.
	/// </summary>
	[Fact]
	public void EdgeIconPointsToAnEnemyBehindTheCamera()
	{
		using(GameHarness game = new GameHarness())
		{
			game.StartWave();
			game.Until(() => PrefabSpawner.FindGameObjectsWithTag("Enemy").Length > 0, 300, "an enemy");
			for(int i = 0; i < 60; i++)
			{
				Transform view = CameraFollowScript.CurrentCamera.transform;
				foreach(GameObject enemy in PrefabSpawner.FindGameObjectsWithTag("Enemy"))
				{
					enemy.transform.position = view.position - view.forward + view.right * 20;
				}
				game.Frames(1);
			}
			Vector2? icon = Scenes.FindScreenPoint("HUD/IconHenchman01");
			Assert.True(icon.HasValue, "no edge icon");
			Assert.True(icon.Value.x > GameHarness.WIDTH * 0.9f, "icon at " + icon);
			Assert.InRange(icon.Value.y, GameHarness.HEIGHT * 0.25f, GameHarness.HEIGHT * 0.75f);
		}
	}

	/// <summary>
	/// A Bluetooth pad's button goes down on the first character of its pair and up on the
	/// second (left: l, then m).
	/// </summary>
	[Fact]
	public void BluetoothPadPressesOnTheFirstCharacterAndReleasesOnTheSecond()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			UserInputFacade input = Facades<UserInputFacade>.Instance;
			game.Key(KeyCode.L);
			game.Frames(10);
			Assert.True(input.left);
			game.Key(KeyCode.M);
			Assert.False(input.left);
		}
	}

	/// <summary>
	/// A texture pack's map skips a line with no '=' or too few numbers and reads the others.
	/// </summary>
	[Fact]
	public void TexturePackSkipsMalformedMapLines()
	{
		using(GameHarness game = new GameHarness())
		{
			string resources = game.NewFolder();
			File.WriteAllText(Path.Combine(resources, "Brain.xml"), "<DeepThoughtRoot/>");
			File.WriteAllText(Path.Combine(resources, "Map.txt"), "# a header\nOne = 0 0 64 32\nTwo = 64 0 64\nThree = 128 0 64 32\n");
			game.Setup(resources, game.NewFolder());
			TexturePack pack = new GameObject("Pack").AddComponent<TexturePack>();
			pack.texture = new Texture2D(256, 256);
			pack.map = Resources.Load("Map", typeof(TextAsset)) as TextAsset;
			pack.originalSize = new Vector2(512f, 512f);

			Assert.True(pack.Init());
			Assert.Equal(new[] { "One", "Three" }, pack.GetNames());
			Assert.Equal(new Rect(64f, 0f, 32f, 16f), pack.GetRect("Three"));
		}
	}

	/// <summary>
	/// On the sidekick screen a quick swipe to the right low in the view, in the tracked area's
	/// lower part, moves to the next sidekick.
	/// </summary>
	[Fact]
	public void SidekickSwipeLowInTheViewIsTaken()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			game.Until(() => Scenes.FindScreenPoint("IntroMenu/PlayButton") != null, 600, "the intro menu");
			game.Tap("IntroMenu/PlayButton");
			game.Tap("GameMenu/SidekickButton");
			game.Frames(30);
			string before = NameShown(game);

			EnginePlayer.SetMouse(new Vector2(400, GameHarness.HEIGHT - 650), true);
			game.Frames(2);
			EnginePlayer.SetMouse(new Vector2(650, GameHarness.HEIGHT - 650), true);
			game.Frames(2);
			EnginePlayer.SetMouse(new Vector2(650, GameHarness.HEIGHT - 650), false);
			game.Frames(30);

			Assert.Contains("SideKickSelect/NameLabel", before);
			Assert.NotEqual(before, NameShown(game));
		}
	}

	private static string NameShown(GameHarness game)
	{
		return Array.Find(game.Shown.Split('\n'), line => line.Contains("SideKickSelect/NameLabel"));
	}

	/// <summary>
	/// The GUI alone, on the test's views and screen size, loaded.
	/// </summary>
	private static GUILayoutFacade Load(GameHarness game, int width = GameHarness.WIDTH, int height = GameHarness.HEIGHT)
	{
		string resources = game.NewFolder();
		string data = game.NewFolder();
		Directory.CreateDirectory(Path.Combine(resources, "Views"));
		File.WriteAllText(Path.Combine(resources, "Views", "Back.xml"), BACK);
		File.WriteAllText(Path.Combine(resources, "Views", "Front.xml"), FRONT);
		File.WriteAllText(Path.Combine(resources, "Brain.xml"), "<DeepThoughtRoot><tickRelays/><events/><GUILayoutFacade/>"
			+ "<GUIRenderFacade><guiCameras><guiCamStartDepth value='10'/><camera name='GUICamera'><depth value='0'/></camera></guiCameras></GUIRenderFacade>"
			+ "<resourceGroups boot='G'><group name='G'><view path='Views/Back'/><view path='Views/Front'/></group></resourceGroups></DeepThoughtRoot>");
		game.Setup(resources, data);
		EnginePlayer.Setup(width, height, 1f / 30, resources, data);
		new GameObject("DeepThought").AddComponent<DeepThoughtBehaviour>();
		game.Frames(5);
		Assert.True(DeepThoughtBehaviour.IsLoadFinished);
		ScreenProbe.Calls.Clear();
		return Facades<GUILayoutFacade>.Instance;
	}
}
