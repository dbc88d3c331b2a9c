using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The account jobs from the intro menu, through the account service's stand-in: sign-in, the
/// cloud save and its progress choice, codes, the incentives and the web upgrade promotion.
/// </summary>
public class AccountTests
{
	/// <summary>
	/// The menu's sign-in button signs the local player in; the menu then offers the account's
	/// buttons instead.
	/// </summary>
	[Fact]
	public void SignInFromTheIntroMenuChangesItsButtons()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			ToIntroMenu(game);
			Assert.True(Shown("IntroMenu/LegoLoginButton"));
			Assert.True(Shown("IntroMenu/EnterCodeDisabledButton"));
			Assert.False(Shown("IntroMenu/MyAccountButton"));

			SignIn(game);
			Assert.True(Facades<BrainUserAccountFacade>.Instance.isSignedIn);
			Assert.Equal("Player", Facades<BrainUserAccountFacade>.Instance.playerName);
			Assert.False(Shown("IntroMenu/LegoLoginButton"));
			Assert.True(Shown("IntroMenu/EnterCodeButton"));
			Assert.True(Shown("IntroMenu/MyAccountButton"));
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// A first sign-in finds the account empty, uploads the local save and goes on as signed in;
	/// the next run's sign-in finds that save on the account.
	/// </summary>
	[Fact]
	public void FirstSignInUploadsTheLocalSaveToTheEmptyAccount()
	{
		using(GameHarness game = new GameHarness())
		{
			string folder = game.NewFolder();
			game.Boot(folder);
			ToIntroMenu(game);
			SignIn(game);
			Assert.Contains("LEGO ID 'Player' has no save data, saving local save to LEGO ID", game.Log);
			Assert.DoesNotContain("Something went wrong when loading", game.Log);
			Assert.True(Shown("IntroMenu/MyAccountButton"));

			game.Boot(folder);
			ToIntroMenu(game);
			game.Tap("IntroMenu/LegoLoginButton");
			game.Frames(5);
			Assert.Contains("SaveDataIsEmpty: False", game.Log);
		}
	}

	/// <summary>
	/// Saved to the account in one run, then signed in again on the same save folder: the same
	/// progress and points load the account's save (the ally chosen then comes back); other points
	/// ask which progress to keep, and the player's 1 (local) and 1 (yes) keep the local side.
	/// </summary>
	[Fact]
	public void CloudSaveLoadsBackAndTheChosenProgressIsKept()
	{
		using(GameHarness game = new GameHarness())
		{
			string folder = game.NewFolder();
			game.Boot(folder);
			ToIntroMenu(game);
			SignIn(game);
			PlayerDataFacade player = Facades<PlayerDataFacade>.Instance;
			player.currentAllyName = "Rocka";
			Facades<BrainUserAccountFacade>.Instance.SaveGame();
			game.Frames(2);
			int points = player.getCurrency();

			game.Boot(folder);
			ToIntroMenu(game);
			player = Facades<PlayerDataFacade>.Instance;
			player.currentAllyName = "Bulk";
			SignIn(game);
			Assert.Contains("Identical save data progress", game.Log);
			Assert.Equal("Rocka", player.currentAllyName);

			game.Boot(folder);
			ToIntroMenu(game);
			player = Facades<PlayerDataFacade>.Instance;
			player.changeCurrency(7);
			game.Tap("IntroMenu/LegoLoginButton");
			game.Frames(5);
			Assert.Contains("points [" + (points + 7) + "], account progress [0%] points [" + points + "]", game.Log);
			game.Key(KeyCode.Alpha1);
			game.Key(KeyCode.Alpha1);
			game.Frames(5);
			Assert.Contains("Select Local Save Game", game.Log);
			Assert.Equal(points + 7, player.getCurrency());
			Assert.Equal("IntroMenu", Facades<FlowFacade>.Instance.CurrentLocation);
		}
	}

	/// <summary>
	/// The progress choice waits for the player: 2 picks the account's progress, NO asks again,
	/// then 2 and YES load the account's points, which the menu shows.
	/// </summary>
	[Fact]
	public void PlayerKeepsTheAccountsProgressAfterAnsweringNo()
	{
		using(GameHarness game = new GameHarness())
		{
			string folder = game.NewFolder();
			game.Boot(folder);
			ToIntroMenu(game);
			SignIn(game);
			Facades<BrainUserAccountFacade>.Instance.SaveGame();
			game.Frames(2);
			int points = Facades<PlayerDataFacade>.Instance.getCurrency();

			game.Boot(folder);
			ToIntroMenu(game);
			Facades<PlayerDataFacade>.Instance.changeCurrency(7);
			game.Tap("IntroMenu/LegoLoginButton");
			game.Frames(30);
			Assert.Equal("BuildingScreen", Facades<FlowFacade>.Instance.CurrentLocation);

			game.Key(KeyCode.Alpha2);
			game.Key(KeyCode.Alpha2);
			Assert.Equal(2, game.Log.Split("Dialog [QuestionPopUp.WhichProgressTitle]").Length - 1);
			game.Key(KeyCode.Alpha2);
			game.Key(KeyCode.Alpha1);
			game.Frames(5);
			Assert.Equal("IntroMenu", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.Equal(points.ToString(), Text("IntroMenu/titleBar/PointsLabel"));
			Assert.Equal(points, Facades<PlayerDataFacade>.Instance.getCurrency());
		}
	}

	/// <summary>
	/// The enter-code screen sends the code in its field; the stand-in refuses it and the failure
	/// pop-up shows, whose OK goes back to the code screen.
	/// </summary>
	[Fact]
	public void CodeRefusedShowsTheFailurePopUp()
	{
		using(GameHarness game = new GameHarness())
		{
			ToEnterCode(game);
			game.Tap("EnterCodeScreen/SubmitButton");
			game.Frames(5);
			Assert.Contains("Code [TYPE YOUR CODE HERE] refused", game.Log);
			Assert.Equal("That code was not accepted.", Text("QuestionPopUp/contentPanel/labelOnly/Label"));

			game.Tap("QuestionPopUp/OkButton");
			Assert.Equal("EnterCodeScreen", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.False(Shown("QuestionPopUp/OkButton"));
		}
	}

	/// <summary>
	/// A refused code's success is dropped: the account's save loading later, as an automatic
	/// sign-in brings it, neither asks which progress to keep nor runs it.
	/// </summary>
	[Fact]
	public void RefusedCodeRunsNoSuccessOnALaterLoad()
	{
		using(GameHarness game = new GameHarness())
		{
			ToEnterCode(game);
			bool succeeded = false;
			Facades<BrainUserAccountFacade>.Instance.RedeemCode("NOTACODE", () => succeeded = true);
			game.Frames(2);
			Assert.Contains("Code [NOTACODE] refused", game.Log);

			Facades<UserAccountFacade>.Instance.LoadState();
			game.Frames(2);
			game.Key(KeyCode.Alpha1);
			game.Key(KeyCode.Alpha1);
			Assert.Contains("SaveDataIsEmpty: False", game.Log);
			Assert.DoesNotContain("WhichProgressTitle", game.Log);
			Assert.False(succeeded);
		}
	}

	/// <summary>
	/// Focusing the field clears its hint, so nothing typed sends an empty code, not the hint;
	/// it is refused as malformed and the failure pop-up shows.
	/// </summary>
	[Fact]
	public void EmptyCodeIsRefusedAsMalformed()
	{
		using(GameHarness game = new GameHarness())
		{
			ToEnterCode(game);
			GUI.FocusControl("CodeEntryInputField");
			game.Frames(2);
			game.Tap("EnterCodeScreen/SubmitButton");
			game.Frames(5);

			Assert.Contains("Code [] refused [-1001]", game.Log);
			Assert.Equal("That code was not accepted.", Text("QuestionPopUp/contentPanel/labelOnly/Label"));
		}
	}

	/// <summary>
	/// The intro menu badges what the player has not tried: upgrade and sign-in at first, enter
	/// code once signed in, until its button is pressed.
	/// </summary>
	[Fact]
	public void IntroMenuBadgesTheButtonsNotYetPressed()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			ToIntroMenu(game);
			Assert.Equal("True True False", Badges());

			SignIn(game);
			Assert.Equal("True True True", Badges());

			game.Tap("IntroMenu/EnterCodeButton");
			game.Tap("EnterCodeScreen/BackButton");
			game.Tap("GameMenu/BackButton");
			Assert.Equal("IntroMenu", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.Equal("True True False", Badges());
		}
	}

	/// <summary>
	/// A new player's first wave offers the first bonus and the next, four hours off; choosing to
	/// wait starts the timer, so the next wave shows the countdown.
	/// </summary>
	[Fact]
	public void FirstWaveOffersABonusAndWaitingStartsTheTimer()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			ToIntroMenu(game);
			game.TapToWaveOne();
			Assert.Equal("GameplayBonusScreen", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.Equal("[1/9]", Text("GameplayBonusScreen/leftPanel/innerPanel/innerTitleBar/bonusNumber"));
			Assert.Equal("[2/9]", Text("GameplayBonusScreen/rightPanel/innerPanel/innerTitleBar/bonusNumber"));
			Assert.Equal("04:00:00", Text("GameplayBonusScreen/rightPanel/picturePanelBorder/bonusTimeBG/bonusTimeLbl"));

			game.Tap("GameplayBonusScreen/NextBonusButton");
			Assert.Equal("BuildingScreen", Facades<FlowFacade>.Instance.CurrentLocation);
			float seconds = Facades<PlayerIncentiveFacade>.Instance.getSecondsUntilNextUpgrade();
			Assert.True(seconds > 14000 && seconds < PlayerIncentiveFacade.SECONDS_BETWEEN_UPGRADES, "timer at " + seconds);
			Assert.Empty(game.Errors);
		}
	}

	/// <summary>
	/// In the demo build the intro menu's upgrade button leads to the web upgrade promotion, and
	/// sign-in is off.
	/// </summary>
	[Fact]
	public void DemoUpgradeButtonShowsTheWebPromotion()
	{
		using(GameHarness game = new GameHarness())
		{
			game.Boot();
			GameFacade.IS_DEMO_MODE = true;
			ToIntroMenu(game);
			Assert.True(Shown("IntroMenu/LegoLoginDisabledButton"));
			Assert.False(Shown("IntroMenu/UpgradeButton"));

			game.Tap("IntroMenu/UpgradeDisabledButton");
			Assert.Equal("WebUpgradePromo", Facades<FlowFacade>.Instance.CurrentLocation);
			Assert.True(Shown("WebUpgradePromo/backgroundPanel/playMoreLbl"));
			game.Tap("WebUpgradePromo/BackButton");
			Assert.Equal("IntroMenu", Facades<FlowFacade>.Instance.CurrentLocation);
		}
	}

	/// <summary>
	/// Frames until the intro menu is up and its first sign-in check has been answered.
	/// </summary>
	private static void ToIntroMenu(GameHarness game)
	{
		for(int i = 0; i < GameHarness.FRAME_LIMIT && Facades<FlowFacade>.Instance.CurrentLocation != "IntroMenu"; i++)
		{
			game.Frames(1);
		}
		game.Frames(5);
		Assert.Equal("IntroMenu", Facades<FlowFacade>.Instance.CurrentLocation);
	}

	private static void SignIn(GameHarness game)
	{
		game.Tap("IntroMenu/LegoLoginButton");
		game.Frames(5);
		Assert.Equal("IntroMenu", Facades<FlowFacade>.Instance.CurrentLocation);
	}

	private static void ToEnterCode(GameHarness game)
	{
		game.Boot();
		ToIntroMenu(game);
		SignIn(game);
		game.Tap("IntroMenu/EnterCodeButton");
		Assert.Equal("EnterCodeScreen", Facades<FlowFacade>.Instance.CurrentLocation);
	}

	private static bool Shown(string path)
	{
		return Scenes.FindScreenPoint(path) != null;
	}

	/// <summary>
	/// The shown text of an object on a shown screen, as the host's screen prints it.
	/// </summary>
	private static string Text(string path)
	{
		string screen = Facades<GUILayoutFacade>.Instance.DescribeScreen();
		int at = screen.IndexOf("  " + path + " \"");
		Assert.True(at >= 0, path + " not shown:\n" + screen);
		int start = at + path.Length + 4;
		return screen.Substring(start, screen.IndexOf('"', start) - start);
	}

	/// <summary>
	/// Whether the intro menu's upgrade, sign-in (or my account) and enter-code badges show.
	/// </summary>
	private static string Badges()
	{
		return Shown("IncentivePopUp/incentive_1") + " " + Shown("IncentivePopUp/incentive_2") + " " + Shown("IncentivePopUp/incentive_3");
	}
}
