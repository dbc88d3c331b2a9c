using System.Collections.Generic;
using System.IO;
using DeepThought;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's progress through the facades, as the screens and the end of a wave use them.
/// </summary>
public class ProgressTests
{
	[Fact]
	public void CurrencyIsEarnedSpentAndRefusedWhenShort()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			PlayerDataFacade player = Facades<PlayerDataFacade>.Instance;

			Assert.True(player.changeCurrency(50));
			Assert.True(player.changeCurrency(-30));
			Assert.False(player.changeCurrency(-21));
			Assert.Equal(20, player.getCurrency());
			Assert.True(player.changeCurrency(-20));
			Assert.Equal(0, player.getCurrency());

			// An incentive's multiplier scales earnings, never prices.
			player.setCurrencyMultiplier(2f);
			Assert.True(player.changeCurrency(5));
			Assert.True(player.changeCurrency(-4));
			Assert.Equal(6, player.getCurrency());
		}
	}

	/// <summary>
	/// As the customise screen's buy and equip buttons do.
	/// </summary>
	[Fact]
	public void ArmourIsBoughtAndEquipped()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			PlayerDataFacade player = Facades<PlayerDataFacade>.Instance;
			ArmourDefinition armour = Facades<ArmourFacade>.Instance.GetArmour("Armour_01");
			Assert.Equal("Armour_05", player.currentArmour);
			Assert.False(armour.IsOwned);

			player.changeCurrency(59);
			Assert.False(buy("Armour_01"));
			Assert.False(armour.IsOwned);
			player.changeCurrency(1);
			Assert.True(buy("Armour_01"));
			player.currentArmour = "Armour_01";

			Assert.True(armour.IsOwned);
			Assert.True(Facades<ArmourFacade>.Instance.GetArmour("Armour_05").IsOwned);
			Assert.Equal(0, player.getCurrency());
			Assert.Equal(60, player.coreXP);
			Assert.Equal("Armour_01", player.currentArmour);
			// A name with no armour (an old save's) gives the last owned one equipped.
			player.currentArmour = "Armour_99";
			Assert.Equal("Armour_01", player.currentArmour);
		}
	}

	/// <summary>
	/// The bonus screen's "Looking Good" armour is worn in the next wave and shown on the game menu,
	/// over the player's own armour, which the shop still shows equipped and the save keeps.
	/// </summary>
	[Fact]
	public void BonusArmourIsWornForTheWaveAndTheOwnIsKept()
	{
		using(GameHarness game = new GameHarness())
		{
			string folder = game.NewFolder();
			game.Boot(folder);
			game.Until(() => Scenes.FindScreenPoint("IntroMenu/PlayButton") != null, 1000, "the intro menu");
			// Two waits passed, as the bonus screen upgrades after each: level 2, an armour not owned.
			Facades<PlayerIncentiveFacade>.Instance.upgradeIncentive();
			Facades<PlayerIncentiveFacade>.Instance.upgradeIncentive();
			game.TapToWaveOne();
			Assert.Contains("leftPanel/innerPanel/innerTitleBar/bonusTitleLbl \"Looking Good\"", game.Shown);
			string armour = Facades<PlayerIncentiveFacade>.Instance.IncentiveName;
			game.Tap("GameplayBonusScreen/CurrentBonusButton");
			game.ContinueWhenLoaded();
			Assert.Equal(armour + "(Clone)", PlayerController.Instance.name);

			game.Tap("HUD/PauseButton");
			game.Tap("PauseMenu/Background/MenuButton");
			game.ContinueWhenLoaded();
			game.Frames(5);
			Assert.NotNull(GameObject.Find(armour + "_HD(Clone)"));
			game.Tap("GameMenu/ShopButton");
			game.Frames(20);
			Assert.Contains("CustomiseHero/ItemStatsPanel/ArmourNameLabel \"Standard Suit\"", game.Shown);
			Assert.Contains("CustomiseHero/EquippedImage", game.Shown);
			Facades<BrainUserAccountFacade>.Instance.SaveGame();

			game.Boot(folder);
			Assert.Equal("Armour_05", Facades<PlayerDataFacade>.Instance.currentArmour);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// The bonus ladder's fifth step, "Bundle of Fun", lends a novelty weapon for the wave; the
	/// bonus screen shows it beside the next step, double points.
	/// </summary>
	[Fact]
	public void FifthBonusLendsANoveltyWeapon()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot(game.NewFolder());
			game.Until(() => Scenes.FindScreenPoint("IntroMenu/PlayButton") != null, 1000, "the intro menu");
			for(int i = 0; i < 5; i++)
			{
				Facades<PlayerIncentiveFacade>.Instance.upgradeIncentive();
			}
			game.TapToWaveOne();
			Assert.Contains("bonusTitleLbl \"Bundle of Fun\"", game.Shown);
			Assert.Contains("bonusTitleLbl \"Double points\"", game.Shown);
			game.Tap("GameplayBonusScreen/CurrentBonusButton");
			game.ContinueWhenLoaded();
			Assert.StartsWith("NoveltyWeapon_", PlayerController.Instance.GetComponentInChildren<Weapon>().name);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// On the HUD, a completed achievement reaches GameFacade, which lists it for the wave and
	/// shows the notification.
	/// </summary>
	[Fact]
	public void AchievementIsCompletedByItsStatisticAndReachesGameFacade()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			bool loaded = false;
			GameObject.Find("DeepThought").GetComponent<DeepThoughtBehaviour>().loadResourceGroup("GameScreens", () => loaded = true);
			for(int i = 0; i < 100 && !loaded; i++)
			{
				game.Frames(1);
			}
			Facades<FlowFacade>.Instance.CurrentLocation = "HUD";
			GameFacade gameFacade = Facades<GameFacade>.Instance;
			AchievementsFacade achievements = Facades<AchievementsFacade>.Instance;
			gameFacade.setLevelName("City");

			gameFacade.pickupCollected();

			Assert.True(achievements.GetAchievementByKey("Global.FirstPickup").HasCompleted);
			Assert.Equal(new[] { "FirstPickup" }, names(gameFacade.getAchievementsCompletedThisWave()));
			Assert.True(Facades<GUILayoutFacade>.Instance.GetDock("NotificationPopUp").active);
			Assert.Equal(0.02f, achievements.GetAchievementByKey("Global.PickupCollector").Progress);

			// Only once; a level's achievements by that level's statistics.
			gameFacade.pickupCollected();
			winWave("City", 1, 1);
			Assert.Equal(new[] { "FirstPickup", "CityFirstWave" }, names(gameFacade.getAchievementsCompletedThisWave()));
		}
	}

	/// <summary>
	/// Each wave opens at its level's progress; each level at the game's (waves won of all waves).
	/// </summary>
	[Fact]
	public void LevelsAndWavesUnlockByProgress()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			PlayerDataFacade player = Facades<PlayerDataFacade>.Instance;
			LevelSettingsFacade levels = Facades<LevelSettingsFacade>.Instance;
			Assert.False(player.getIsWaveLocked(1, "City"));
			Assert.True(player.getIsWaveLocked(2, "City"));
			Assert.True(levels.getIsLevelLocked("Scrapyard", player.getGameProgressDecimal()));

			winWave("City", 1, 1);
			Assert.False(player.getIsWaveLocked(2, "City"));
			Assert.True(player.getIsWaveLocked(3, "City"));

			for(int wave = 2; wave <= 8; wave++)
			{
				winWave("City", wave, 1);
			}
			Assert.Equal(0.1f, player.getGameProgressDecimal());
			Assert.False(levels.getIsLevelLocked("Scrapyard", player.getGameProgressDecimal()));
			Assert.True(levels.getIsLevelLocked("Spaceport", player.getGameProgressDecimal()));

			// A lost replay sets the wave's rank, as endLevel does, but the wave keeps its best.
			Facades<StatisticsFacade>.Instance.modifyStat("City", "wave08", -1);
			Assert.False(levels.getIsLevelLocked("Scrapyard", player.getGameProgressDecimal()));
		}
	}

	/// <summary>
	/// Saved as the end of a wave saves; the next run on the same folder loads it all back.
	/// </summary>
	[Fact]
	public void ProgressIsSavedAndLoadedOnTheNextRun()
	{
		using(GameHarness game = new GameHarness())
		{
			string folder = game.NewFolder();
			game.Boot(folder);
			Facades<PlayerDataFacade>.Instance.changeCurrency(200);
			buy("Armour_01");
			Facades<PlayerDataFacade>.Instance.currentArmour = "Armour_01";
			winWave("City", 1, 2);
			Facades<BrainUserAccountFacade>.Instance.SaveGame();

			game.Boot(folder);

			PlayerDataFacade player = Facades<PlayerDataFacade>.Instance;
			Assert.Equal(140, player.getCurrency());
			Assert.Equal(60, player.coreXP);
			Assert.True(Facades<ArmourFacade>.Instance.GetArmour("Armour_01").IsOwned);
			Assert.Equal("Armour_01", player.currentArmour);
			player.currentArmour = "Armour_99";
			Assert.Equal("Armour_01", player.currentArmour);
			Assert.Equal(1f, Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer("City", "progress").StatValue);
			Assert.Equal(2f, Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer("City", "wave01").StatValue);
			Assert.Equal(1f / 80, player.getGameProgressDecimal());
			Assert.False(player.getIsWaveLocked(2, "City"));
			Assert.True(Facades<AchievementsFacade>.Instance.GetAchievementByKey("City.CityFirstWave").HasCompleted);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// The options' mute and volumes are saved with the game and back on the next run.
	/// </summary>
	[Fact]
	public void AudioSettingsAreSavedAndLoadedOnTheNextRun()
	{
		using(GameHarness game = new GameHarness())
		{
			string folder = game.NewFolder();
			game.Boot(folder);
			AudioFacade audio = Facades<AudioFacade>.Instance;
			audio.isMute = true;
			audio.musicVolume = 0.8f;
			audio.sfxVolume = 0.2f;
			Facades<BrainUserAccountFacade>.Instance.SaveGame();

			game.Boot(folder);

			audio = Facades<AudioFacade>.Instance;
			Assert.True(audio.isMute);
			Assert.Equal(0.8f * AudioFacade.MUSIC_MASTER_MODIFIER, audio.musicVolume, 4);
			Assert.Equal(0.2f, audio.sfxVolume, 4);
		}
	}

	/// <summary>
	/// The menu music, set louder while it plays, keeps the master modifier; the bonus screen's
	/// fade-out then lowers it over half a second instead of cutting it (the level's load ends it).
	/// </summary>
	[Fact]
	public void MenuMusicTakesTheVolumeAndFadesOut()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			game.Until(() => Scenes.FindScreenPoint("IntroMenu/PlayButton") != null, 1000, "the intro menu");
			AudioListener listener = (AudioListener)Object.FindObjectOfType(typeof(AudioListener));
			AudioSource music = listener.transform.Find("MusicSource").GetComponent<AudioSource>();
			Assert.Equal("menuMusic", music.clip.name);
			Facades<AudioFacade>.Instance.musicVolume = 0.8f;
			Assert.Equal(0.8f * AudioFacade.MUSIC_MASTER_MODIFIER, music.volume, 4);

			game.TapToWaveOne();
			game.Tap("GameplayBonusScreen/NextBonusButton");
			Assert.NotNull(music.clip);
			Assert.InRange(music.volume, 0.1f, 0.8f * AudioFacade.MUSIC_MASTER_MODIFIER);
		}
	}

	/// <summary>
	/// A pooled sound asked for after the audio facade started without a listener plays once one
	/// is there.
	/// </summary>
	[Fact]
	public void PooledSoundPlaysOnceAListenerIsThere()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Setup(GameHarness.ResourcesFolder, game.NewFolder());
			Neuron root = Neuron.generate("<DeepThoughtRoot><AudioFacade/></DeepThoughtRoot>");
			root.broadcast(Extensions.CreateNode(Neuron.INITIALISE_STRING, null, null, string.Empty), null);
			new GameObject("Main Camera").AddComponent<AudioListener>();
			AudioClip hit = Resources.Load("hit", typeof(AudioClip)) as AudioClip;

			Facades<AudioFacade>.Instance.playSFXFromPool(new[] { new AudioAndVolume { soundEffect = hit } }, Vector3.one);

			AudioSource slot = (AudioSource)System.Array.Find(Object.FindObjectsOfType(typeof(AudioSource)), s => ((AudioSource)s).clip == hit);
			Assert.True(slot.isPlaying);
			Assert.Equal(Vector3.one, slot.transform.position);
		}
	}

	/// <summary>
	/// Play time counts on through each save, and a player with play time saved is no longer new.
	/// </summary>
	[Fact]
	public void PlayTimeIsKeptThroughEachSave()
	{
		using(GameHarness game = new GameHarness())
		{
			string folder = game.NewFolder();
			game.Boot(folder);
			game.Frames(60);
			PlayerDataFacade player = Facades<PlayerDataFacade>.Instance;
			int played = player.LifetimePlayTime;
			Assert.True(played > 0);
			Facades<BrainUserAccountFacade>.Instance.SaveGame();
			Assert.Equal(played, player.LifetimePlayTime);

			game.Boot(folder);
			game.Frames(600);
			player = Facades<PlayerDataFacade>.Instance;
			Assert.False(player.IsFirstTimePlayingGame);
			Facades<BrainUserAccountFacade>.Instance.SaveGame();
			Assert.Equal(played + (int)Time.realtimeSinceStartup, player.LifetimePlayTime);
			Assert.False(player.IsFirstTimePlayingGame);
		}
	}

	/// <summary>
	/// Armour set as not owned drops only that armour; the rest stay as they were.
	/// </summary>
	[Fact]
	public void ArmourSetNotOwnedLeavesTheOthers()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			ArmourFacade armours = Facades<ArmourFacade>.Instance;
			armours.GetArmour("Armour_01").IsOwned = true;

			armours.GetArmour("Armour_01").IsOwned = false;

			Assert.False(armours.GetArmour("Armour_01").IsOwned);
			Assert.False(armours.GetArmour("Armour_02").IsOwned);
			Assert.True(armours.GetArmour("Armour_05").IsOwned);
		}
	}

	/// <summary>
	/// The bonus items join the items once, with the Strike count the facade's data already holds.
	/// </summary>
	[Fact]
	public void BonusItemsJoinWithASavedStrikeCount()
	{
		using(new GameHarness())
		{
			ExpendableItemFacade items = (ExpendableItemFacade)Neuron.generate("<ExpendableItemFacade><Strike value='1'/></ExpendableItemFacade>");

			items.addBounusExpendableItems();
			items.addBounusExpendableItems();

			Assert.Equal(7, items.getItems().Count);
			Assert.Equal(1, items.getItems().Find(item => item.GetName() == "Strike").numberOwned);
		}
	}

	/// <summary>
	/// An account's saved progress, taken in place of the local one, replaces each value: no
	/// statistic is added to, no later purchase or achievement kept.
	/// </summary>
	[Fact]
	public void ServerDataReplacesTheLocalProgress()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			PlayerDataFacade player = Facades<PlayerDataFacade>.Instance;
			player.changeCurrency(100);
			winWave("City", 1, 1);
			Facades<BrainUserAccountFacade>.Instance.SaveGame();
			Neuron serverData = Neuron.generate("<data/>");
			foreach(Neuron branch in player.getNeuron("persistantData"))
			{
				serverData.add(branch.toXml(), null);
			}

			buy("Armour_01");
			for(int wave = 2; wave <= 10; wave++)
			{
				winWave("City", wave, 1);
			}
			Assert.True(Facades<AchievementsFacade>.Instance.GetAchievementByKey("City.CityHalfway").HasCompleted);
			Facades<SaveDataFacade>.Instance.LoadFromServerData(serverData);

			Assert.Equal(100, player.getCurrency());
			Assert.False(Facades<ArmourFacade>.Instance.GetArmour("Armour_01").IsOwned);
			Assert.Equal(1f, Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer("City", "progress").StatValue);
			Assert.Equal(0f, Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer("City", "wave02").StatValue);
			Assert.True(Facades<AchievementsFacade>.Instance.GetAchievementByKey("City.CityFirstWave").HasCompleted);
			Assert.False(Facades<AchievementsFacade>.Instance.GetAchievementByKey("City.CityHalfway").HasCompleted);
		}
	}

	/// <summary>
	/// A value kept through EncryptedNeuronHandler is saved encrypted, back on the next run, and a
	/// load puts it back in place of a changed one.
	/// </summary>
	[Fact]
	public void EncryptedValuesSurviveTheRoundTrip()
	{
		using(GameHarness game = new GameHarness())
		{
			string folder = game.NewFolder();
			game.Boot(folder);
			Neuron settings = Facades<PlayerDataFacade>.Instance.getNeuron("persistantData/settings");
			new EncryptedNeuronHandler((EncryptedNeuron)settings.add("<EncryptedNeuron name='AES' data=''/>", null)).safeString = "SecretHero";
			Facades<BrainUserAccountFacade>.Instance.SaveGame();
			Assert.DoesNotContain("SecretHero", File.ReadAllText(Path.Combine(folder, "prefs.txt")));

			game.Boot(folder);

			settings = Facades<PlayerDataFacade>.Instance.getNeuron("persistantData/settings");
			EncryptedNeuronHandler handler = new EncryptedNeuronHandler((EncryptedNeuron)settings.getNeuron("AES"));
			Assert.Equal("SecretHero", handler.safeString);
			handler.safeString = "Changed";
			Facades<BrainUserAccountFacade>.Instance.LoadGame();
			Assert.Equal("SecretHero", handler.safeString);
		}
	}

	/// <summary>
	/// The customise screen's buy: paid for, owned, and its experience gained.
	/// </summary>
	private static bool buy(string armourName)
	{
		ArmourDefinition armour = Facades<ArmourFacade>.Instance.GetArmour(armourName);
		if(!Facades<PlayerDataFacade>.Instance.changeCurrency(-armour.CurrencyValue))
		{
			return false;
		}
		armour.IsOwned = true;
		Facades<PlayerDataFacade>.Instance.gainExperience(armour.ExperienceValue);
		return true;
	}

	/// <summary>
	/// The statistics endLevel sets for a won wave: its rank and the level's progress.
	/// </summary>
	private static void winWave(string level, int wave, int rank)
	{
		Facades<StatisticsFacade>.Instance.modifyStat(level, "wave" + wave.ToString("D2"), rank);
		Facades<StatisticsFacade>.Instance.modifyStat(level, "progress", Facades<LevelSettingsFacade>.Instance.getWaveSettings(level, wave - 1).completionValue);
	}

	private static string[] names(List<Achievement> achievements)
	{
		return achievements.ConvertAll(a => a.achievementName).ToArray();
	}
}
