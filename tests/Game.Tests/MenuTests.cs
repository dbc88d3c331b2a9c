using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
	/// <summary>
	/// A press on a button with a link follows it: the screen left is hidden and the target shown.
	/// An overlay is shown over the current screen, which stays up, and going back from it hides
	/// only the overlay. A link the location lacks is logged and goes nowhere.
	/// </summary>
	[Fact]
	public void FlowFollowsLinksAndGoesBack()
	{
		using(GameHarness game = new GameHarness())
		{
			Load(game);
			FlowFacade flow = Facades<FlowFacade>.Instance;
			Facades<GUILayoutFacade>.Instance.GetDock("Home").active = true;
			ScreenProbe.Calls.Clear();

			game.Tap("Home/Go");
			Assert.Equal("Next", flow.CurrentLocation);
			Assert.Equal("Home", flow.PreviousLocation);
			flow.FollowLink("Ask");
			Assert.Equal("Pop", flow.CurrentLocation);
			game.Frames(1);
			flow.GoBack(string.Empty);
			Assert.Equal("Next", flow.CurrentLocation);
			Assert.Equal("Home", flow.PreviousLocation);
			Assert.Equal(new[] { "Home hide", "Next show", "Pop show", "Pop hide" }, ScreenProbe.Calls);

			flow.FollowLink("Nowhere");
			Assert.Equal("Next", flow.CurrentLocation);
			Assert.Equal("Home", flow.PreviousLocation);
			Assert.Contains("Error: Flow: no link \"Nowhere\" from Next", game.Log);
			Assert.Equal(4, ScreenProbe.Calls.Count);
		}
	}

	/// <summary>
	/// A string is found by its path; a missing one is warned of and its path shown instead, or
	/// nothing where the caller asks for that.
	/// </summary>
	[Fact]
	public void StringsAreFoundOrTheirPathShown()
	{
		using(GameHarness game = new GameHarness())
		{
			Load(game);
			LocalisationFacade localisation = Facades<LocalisationFacade>.Instance;

			Assert.Equal("Go on", localisation.GetString("Home/Go"));
			Assert.Equal("Go on", localisation.GetStringOrEmpty("Home/Go"));
			Assert.DoesNotContain("Warning:", game.Log);
			Assert.Equal("Home/Stay", localisation.GetString("Home/Stay"));
			Assert.Contains("Warning: LocalisationFacade: no string at [Home/Stay]", game.Log);
			Assert.Equal(string.Empty, localisation.GetStringOrEmpty("Home/Stay"));
		}
	}

	/// <summary>
	/// Game menu to level select: a locked level leads to the upgrades, not the wave select; with
	/// the level pack every level opens, and the wave select opens the waves the chosen level's
	/// progress has reached. Each screen's back button returns the way the player came.
	/// </summary>
	[Fact]
	public void LevelsOpenByPackAndWavesByProgress()
	{
		using(GameHarness game = new GameHarness())
		{
			FlowFacade flow = ToIntroMenu(game);
			game.Tap("IntroMenu/PlayButton");
			game.Tap("GameMenu/PlayButton");
			game.Frames(1);
			Assert.Contains("LevelSelect/CityButton [button]", game.Shown);
			Assert.DoesNotContain("LevelSelect/ScrapyardButton [button]", game.Shown);

			game.Tap("LevelSelect/ScrapyardButton_LOCKED");
			Assert.Equal("UpgradeScreen", flow.CurrentLocation);
			game.Tap("UpgradeScreen/BackButton");
			Assert.Equal("GameMenu", flow.CurrentLocation);

			Facades<PlayerDataFacade>.Instance.unlockLevelCategory("levelPackOne");
			Facades<StatisticsFacade>.Instance.modifyStat("City", "progress", 2);
			game.Tap("GameMenu/PlayButton");
			game.Frames(1);
			Assert.DoesNotContain("LevelSelect/ScrapyardButton_LOCKED", game.Shown);
			game.Tap("LevelSelect/CityButton");
			Assert.Equal("WaveSelect", flow.CurrentLocation);
			Assert.Contains("WaveSelect/Background/Button03 ", game.Shown);
			Assert.DoesNotContain("WaveSelect/Background/Button04", game.Shown);

			game.Tap("WaveSelect/BackButton");
			game.Tap("LevelSelect/ScrapyardButton");
			Assert.Equal("Scrapyard", Facades<GameFacade>.Instance.getCurrentLevelName());
			Assert.Contains("WaveSelect/Background/Button01 ", game.Shown);
			Assert.DoesNotContain("WaveSelect/Background/Button02", game.Shown);

			game.Tap("WaveSelect/BackButton");
			game.Tap("LevelSelect/BackButton");
			game.Tap("GameMenu/BackButton");
			Assert.Equal("IntroMenu", flow.CurrentLocation);
			foreach(string dock in new[] { "GameMenu", "LevelSelect", "WaveSelect", "UpgradeScreen" })
			{
				Assert.False(Facades<GUILayoutFacade>.Instance.GetDock(dock).active, dock + " still shown");
			}
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// Signed in, My Account: the sound button mutes through the audio facade and swaps for its
	/// twin, full screen toggles, the music button raises the music volume; the achievements
	/// screen pages its list with one pip a page, the current one lit, and stops at the ends; the
	/// high scores screen shows, and options still shows the sound off.
	/// </summary>
	[Fact]
	public void MyAccountMutesPagesAchievementsAndShowsHighScores()
	{
		using(GameHarness game = new GameHarness())
		{
			FlowFacade flow = ToIntroMenu(game);
			AudioFacade audio = Facades<AudioFacade>.Instance;
			game.Tap("IntroMenu/LegoLoginButton");
			game.Frames(5);
			game.Tap("IntroMenu/MyAccountButton");
			Assert.Equal("OptionsMenu", flow.CurrentLocation);

			game.Tap("OptionsMenu/mainPanel/SoundOnButton");
			Assert.True(audio.isMute);
			Assert.Contains("OptionsMenu/mainPanel/SoundOffButton \"Sound: Off\" [button]", game.Shown);
			Assert.DoesNotContain("SoundOnButton", game.Shown);
			game.Frames(25);
			Assert.Equal(0f, AudioListener.volume);
			bool fullScreen = Screen.fullScreen;
			game.Tap("OptionsMenu/titleBar/fullScreenBtn");
			Assert.NotEqual(fullScreen, Screen.fullScreen);
			game.Tap("OptionsMenu/titleBar/fullScreenBtn");
			Assert.Equal(fullScreen, Screen.fullScreen);
			float music = audio.musicVolume;
			game.Tap("OptionsMenu/mainPanel/MusicUpButton");
			Assert.Equal(music + 0.05f * AudioFacade.MUSIC_MASTER_MODIFIER, audio.musicVolume, 4);

			game.Tap("OptionsMenu/AchievementsButton");
			int pages = (Facades<AchievementsFacade>.Instance.AchievementLookup.Count + 3) / 4;
			Assert.InRange(pages, 2, 9);
			Assert.Contains("paginationBG/pageLbl \"1/" + pages + "\"", game.Shown);
			Assert.Contains("paginationBG/Pip0" + pages + "\n", game.Shown.Replace("\r", ""));
			Assert.DoesNotContain("paginationBG/Pip0" + (pages + 1), game.Shown);
			game.Tap("Achievements/RightButton");
			Assert.Contains("paginationBG/pageLbl \"2/" + pages + "\"", game.Shown);
			Assert.Contains("paginationBG/Pip02/Current", game.Shown);
			Assert.DoesNotContain("paginationBG/Pip01/Current", game.Shown);
			game.Tap("Achievements/LeftButton");
			game.Tap("Achievements/LeftButton");
			Assert.Contains("paginationBG/pageLbl \"1/" + pages + "\"", game.Shown);
			Assert.Contains("paginationBG/Pip01/Current", game.Shown);

			game.Tap("Achievements/HiScoresButton");
			Assert.Equal("HighscoresScreen", flow.CurrentLocation);
			game.Tap("HighscoresScreen/OptionsButton");
			Assert.Contains("OptionsMenu/mainPanel/SoundOffButton", game.Shown);
			game.Tap("OptionsMenu/mainPanel/SoundOffButton");
			Assert.False(audio.isMute);
			game.Tap("OptionsMenu/BackButton");
			Assert.Equal("IntroMenu", flow.CurrentLocation);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// Customise hero compares the armour or weapon in view with the one worn: the new value, the
	/// difference and an arrow up where it is better, down where worse. The sidekick chosen on its
	/// screen is the one the game menu then shows.
	/// </summary>
	[Fact]
	public void CustomiseHeroComparesAndTheSidekickChosenIsKept()
	{
		using(GameHarness game = new GameHarness())
		{
			FlowFacade flow = ToIntroMenu(game);
			game.Tap("IntroMenu/PlayButton");
			game.Tap("GameMenu/ShopButton");
			Assert.Equal("CustomiseHero", flow.CurrentLocation);
			game.Frames(20);
			game.Tap("CustomiseHero/RightButton");
			string screen = game.Shown;
			Assert.Contains("CustomiseHero/ItemStatsPanel/ArmourNameLabel \"Fire Guard\"", screen);
			Assert.Contains("CustomiseHero/ArmourBackground/MainArmourLabel \"13\"", screen);
			Assert.Contains("CustomiseHero/ArmourBackground/DiffArmourLabel \"1\"", screen);
			Assert.Contains("CustomiseHero/ArmourBackground/ArrowArmourUp", screen);
			Assert.DoesNotContain("ArrowArmourDown", screen);

			game.Frames(10);
			game.Tap("CustomiseHero/WeaponOneButton");
			game.Frames(20);
			game.Tap("CustomiseHero/RightButton");
			screen = game.Shown;
			Assert.Contains("CustomiseHero/ItemStatsPanel/ArmourNameLabel \"Grenade Launcher\"", screen);
			Assert.Contains("CustomiseHero/WeaponBackground/MainPowerLabel \"40\"", screen);
			Assert.Contains("CustomiseHero/WeaponBackground/DiffPowerLabel \"15\"", screen);
			Assert.Contains("CustomiseHero/WeaponBackground/ArrowPowerUp", screen);
			Assert.Contains("CustomiseHero/WeaponBackground/MainSpeedLabel \"8\"", screen);
			Assert.Contains("CustomiseHero/WeaponBackground/ArrowSpeedDown", screen);
			Assert.DoesNotContain("ArrowSpeedUp", screen);

			game.Tap("CustomiseHero/BackButton");
			game.Tap("GameMenu/SidekickButton");
			game.Frames(30);
			Assert.Contains("SideKickSelect/NameLabel \"Furno\"", game.Shown);
			game.Tap("SideKickSelect/RightButton");
			Assert.Contains("SideKickSelect/NameLabel \"Bulk\"", game.Shown);
			game.Tap("SideKickSelect/selectButton");
			Assert.Equal("LevelSelect", flow.CurrentLocation);
			game.Tap("LevelSelect/BackButton");
			Assert.Contains("GameMenu/backgroundPanel/innerPolyShape/wingmanNameLbl \"Bulk\"", game.Shown);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// Locked, on an armour of the armour pack, leads to the upgrade screen open at that pack's page.
	/// </summary>
	[Fact]
	public void LockedPackArmourOpensTheArmourPackPage()
	{
		using(GameHarness game = new GameHarness())
		{
			FlowFacade flow = ToIntroMenu(game);
			ToUpgradePages(game);
			game.Tap("IntroMenu/PlayButton");
			game.Tap("GameMenu/ShopButton");
			game.Frames(20);
			for(int i = 0; i < 5; i++)
			{
				game.Tap("CustomiseHero/RightButton");
				game.Frames(10);
			}
			Assert.Contains("CustomiseHero/ItemStatsPanel/ArmourNameLabel \"Pack Armour\"", game.Shown);
			game.Frames(10);
			game.Tap("CustomiseHero/LockedButton");
			Assert.Equal("UpgradeScreen", flow.CurrentLocation);
			Assert.Contains("UpgradeScreen/P_ARMOUR_PACK_ONE\n", game.Shown.Replace("\r", ""));
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// Each page of the upgrade screen has its product's title, not its id, and its price after its currency.
	/// </summary>
	[Fact]
	public void UpgradePagesShowTheirTitlesAndPrices()
	{
		using(GameHarness game = new GameHarness())
		{
			ToIntroMenu(game);
			ToUpgradePages(game);
			game.Tap("IntroMenu/PlayButton");
			game.Tap("GameMenu/PlayButton");
			game.Tap("LevelSelect/ScrapyardButton_LOCKED");
			Assert.Contains("UpgradeScreen/P_LEVEL_PACK_ONE/backdrop/panelTitle/priceLbl \"GBP 0.69\"", game.Shown);
			foreach(string page in new[] { "P_LEVEL_PACK_ONE/backdrop/panelTitle/titleLbl \"Level Pack\"", "P_COMBO_PACK_ONE/backdrop/panelTitle/titleLbl \"Combo Pack\"",
				"P_WEAPON_PACK_ONE/backdrop/panelTitle/titleLbl \"Weapon Pack\"", "P_ARMOUR_PACK_ONE/backdrop/panelTitle/titleLbl \"Armour Pack\"" })
			{
				Assert.Contains("UpgradeScreen/" + page, game.Shown);
				game.Tap("UpgradeScreen/RightButton");
			}
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// A level's area hidden and shown again shows its progress percentage again, not only its
	/// title; the achievements screen with no achievements shows one empty page.
	/// </summary>
	[Fact]
	public void AreaShownAgainShowsItsPercentAndNoAchievementsIsOneEmptyPage()
	{
		using(GameHarness game = new GameHarness())
		{
			ToIntroMenu(game);
			game.Tap("IntroMenu/PlayButton");
			game.Tap("GameMenu/PlayButton");
			game.Frames(1);
			Assert.Contains("LevelSelect/CityButton/percentComplete \"0%\"", game.Shown);
			LevelSelectArea city = new LevelSelectArea(Facades<GUILayoutFacade>.Instance.GetDock("LevelSelect").MonoScreen, "City");
			city.isVisible = false;
			Assert.DoesNotContain("LevelSelect/CityButton/percentComplete", game.Shown);
			city.isVisible = true;
			Assert.Contains("LevelSelect/CityButton/percentComplete \"0%\"", game.Shown);
			Assert.Contains("LevelSelect/CityButton/levelTitle", game.Shown);

			Facades<AchievementsFacade>.Instance.AchievementLookup.Clear();
			game.Tap("LevelSelect/BackButton");
			game.Tap("GameMenu/BackButton");
			game.Tap("IntroMenu/LegoLoginButton");
			game.Frames(5);
			game.Tap("IntroMenu/MyAccountButton");
			game.Tap("OptionsMenu/AchievementsButton");
			Assert.Contains("paginationBG/pageLbl \"1/0\"", game.Shown);
			game.Tap("Achievements/RightButton");
			Assert.Contains("paginationBG/pageLbl \"1/0\"", game.Shown);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// The game menu and customise hero screens first show (and initialise) before their 3D
	/// stages are in, and show on them once they are.
	/// </summary>
	[Fact]
	public void MenuScreensInitialiseBeforeTheirStagesAreIn()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Setup(GameHarness.ResourcesFolder, game.NewFolder());
			Scenes.BuildBoot();
			GameObject gameMenu = ((GameMenu)Object.FindObjectOfType(typeof(GameMenu))).gameObject;
			GameObject customiseHero = ((ArmourViewManager)Object.FindObjectOfType(typeof(ArmourViewManager))).transform.parent.gameObject;
			gameMenu.SetActive(false);
			customiseHero.SetActive(false);
			game.Until(() => Scenes.FindScreenPoint("IntroMenu/PlayButton") != null && game.Log.Contains("BuildingScreen -> IntroMenu"), 1000, "the intro menu");
			game.Tap("IntroMenu/PlayButton");
			game.Frames(5);
			gameMenu.SetActive(true);
			game.Frames(5);
			Assert.Contains("GameMenu/backgroundPanel/innerPolyShape/wingmanNameLbl \"Furno\"", game.Shown);

			game.Tap("GameMenu/ShopButton");
			game.Frames(5);
			customiseHero.SetActive(true);
			game.Frames(20);
			game.Tap("CustomiseHero/RightButton");
			Assert.Contains("CustomiseHero/ItemStatsPanel/ArmourNameLabel \"Fire Guard\"", game.Shown);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// The question popup shows its title and body the first time it shows (the equip question
	/// after a buy), and an accepted ally request turns it into the success message.
	/// </summary>
	[Fact]
	public void QuestionPopUpShowsItsTextFirstTimeAndAfterAnAllyRequest()
	{
		using(GameHarness game = new GameHarness())
		{
			FlowFacade flow = ToIntroMenu(game);
			GameFacade.DO_ENABLE_INVITES = true;
			game.Tap("IntroMenu/LegoLoginButton");
			game.Frames(5);
			Facades<PlayerDataFacade>.Instance.changeCurrency(10000);
			game.Tap("IntroMenu/PlayButton");
			game.Tap("GameMenu/ShopButton");
			game.Frames(20);
			game.Tap("CustomiseHero/RightButton");
			game.Frames(10);
			game.Tap("CustomiseHero/BuyButton");
			game.Frames(1);
			Assert.Equal("QuestionPopUp", flow.CurrentLocation);
			Assert.Contains("innerPanelTitleBar/TitleLabel \"Equip\"", game.Shown);
			Assert.Contains("labelOnly/Label \"Do you want to equip it now?\"", game.Shown);
			game.Tap("QuestionPopUp/RefuseButton");

			game.Tap("CustomiseHero/BackButton");
			game.Tap("GameMenu/SidekickButton");
			game.Frames(30);
			game.Tap("SideKickSelect/inviteButton");
			game.Frames(1);
			Assert.Contains("labelAndInput/Label \"Enter your friend's sidekick code.\"", game.Shown);
			game.Tap("QuestionPopUp/AcceptButton");
			Assert.Contains("innerPanelTitleBar/TitleLabel \"Sidekick\"", game.Shown);
			Assert.Contains("labelOnly/Label \"Your friend has joined as a sidekick.\"", game.Shown);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// A win on the infinite wave, after a lost round left its hints, leads away with the win
	/// message and a hero to give it.
	/// </summary>
	[Fact]
	public void InfiniteWaveWinLeadsAwayWithTheWinMessage()
	{
		using(GameHarness game = new GameHarness())
		{
			ToIntroMenu(game);
			game.TapToWaveOne();
			game.Tap("GameplayBonusScreen/NextBonusButton");
			game.ContinueWhenLoaded();
			Assert.True(ScreenManagerLeadAwayScreen.Instance.gameEnded(false));
			// The wave manager as the infinite wave's end leaves it, for the end of the level only.
			EnemyWaveManager waves = EnemyWaveManager.Instance;
			waves.currentWaveIdx = waves.waves.Length - 1;
			Facades<GameFacade>.Instance.endLevel(false);
			waves.currentWaveIdx = 0;
			game.Frames(2);
			Assert.Equal("LeadAwayScreen", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.Contains("Congratulations! The City Streets has been cleared of brains!", game.Shown);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// Boots and waits on the intro menu until its first sign-in check has come back to it.
	/// </summary>
	private static FlowFacade ToIntroMenu(GameHarness game)
	{
		game.Boot();
		FlowFacade flow = Facades<FlowFacade>.Instance;
		for(int i = 0; i < 1000 && !(Scenes.FindScreenPoint("IntroMenu/PlayButton") != null && game.Log.Contains("BuildingScreen -> IntroMenu")); i++)
		{
			game.Frames(1);
		}
		Assert.Equal("IntroMenu", flow.CurrentLocation);
		return flow;
	}

	/// <summary>
	/// Runs frames until the upgrade screen has made its pages (its product data comes 15 seconds
	/// after it loads).
	/// </summary>
	private static void ToUpgradePages(GameHarness game)
	{
		for(int i = 0; i < 600 && !ScreenManagerUpgradeScreen.Instance.HasGotProductData; i++)
		{
			game.Frames(1);
		}
		Assert.True(ScreenManagerUpgradeScreen.Instance.HasGotProductData);
	}

	/// <summary>
	/// The GUI, the strings and the flow alone, on three screens of the test's: Home, whose button
	/// links to Next, and the overlay Pop.
	/// </summary>
	private static void Load(GameHarness game)
	{
		string resources = game.NewFolder();
		Directory.CreateDirectory(Path.Combine(resources, "Views"));
		Directory.CreateDirectory(Path.Combine(resources, "Strings"));
		File.WriteAllText(Path.Combine(resources, "Views", "Home.xml"), "<view name='Home' manager='ScreenProbe'><object name='Go' x='0' y='0' width='200' height='100' link='Go'/></view>");
		File.WriteAllText(Path.Combine(resources, "Views", "Next.xml"), "<view name='Next' manager='ScreenProbe'/>");
		File.WriteAllText(Path.Combine(resources, "Views", "Pop.xml"), "<view name='Pop' manager='ScreenProbe' overlay='true'/>");
		File.WriteAllText(Path.Combine(resources, "Strings", "English.xml"), "<strings><s path='Home/Go'>Go on</s></strings>");
		File.WriteAllText(Path.Combine(resources, "Flow.xml"), "<flow start='Home'><location name='Home'><link name='Go' to='Next'/></location>"
			+ "<location name='Next'><link name='Ask' to='Pop'/></location><location name='Pop'/></flow>");
		File.WriteAllText(Path.Combine(resources, "Brain.xml"), "<DeepThoughtRoot><tickRelays/><events/><GUILayoutFacade/><LocalisationFacade/><FlowFacade/>"
			+ "<resourceGroups boot='G'><group name='G'><view path='Views/Home'/><view path='Views/Next'/><view path='Views/Pop'/></group></resourceGroups></DeepThoughtRoot>");
		game.Setup(resources, game.NewFolder());
		new GameObject("DeepThought").AddComponent<DeepThoughtBehaviour>();
		game.Frames(5);
		Assert.True(DeepThoughtBehaviour.IsLoadFinished);
	}
}
