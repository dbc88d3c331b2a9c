/*
 * Counts down to the next gameplay bonus upgrade. Each frame it prints the remaining time as
 * HH:MM:SS and follows the GamePlayBonus link once no time remains. The submit button instead sets
 * up the current level and goes to the building screen.
 */
using UnityEngine;

public class ScreenMangerGameplayBonusCountdown : ScreenManagerBase
{
	private const string PATH_TO_TIME_TEXT = "contentPanel/codePanelBG/timePanelBG/timeLbl";

	private GUIEd_Object timeTextObj;
	private TopBarManager topBarManager;

	protected override void initialise()
	{
		this.timeTextObj = _screen.GetGUIObject(PATH_TO_TIME_TEXT);
		this.topBarManager = new TopBarManager(_screen.GetGUIObject("titleBar"));

		base.initialise();
	}

	protected override void onShow()
	{
		topBarManager.updateCurrency();
	}

	protected override void updateScreen()
	{
		float seconds = Facades<PlayerIncentiveFacade>.Instance.getSecondsUntilNextUpgrade();

		if(seconds <= 0)
		{
			Facades<FlowFacade>.Instance.FollowLink("GamePlayBonus");
			return;
		}

		timeTextObj.textid = formatTime(seconds);
		timeTextObj.PollTextProperties();
	}

    private string formatTime(float totalSeconds)
    {
		if(totalSeconds <= 0)
		{
			return "00:00:00";
		}

        // For example, 3725 seconds gives hours 1, minutes 62 - 60 = 2 and seconds 5, printed as
        // 01:02:05.
        int hours = Mathf.FloorToInt(totalSeconds / 3600f);
        int minutes = Mathf.FloorToInt(totalSeconds / 60f) - (hours * 60);
        int seconds = (int)totalSeconds % 60;

        return hours.ToString("D2") +":" + minutes.ToString("D2") + ":" + seconds.ToString("D2");
    }

	private void OnSubmitPressed()
	{
		if( GUISounds.Instance != null )			
			GUISounds.Instance.PlaySound("gui_upgrade_question_window");
		
		Facades<AudioFacade>.Instance.fadeOutMusic(0.5f);
		PickupManager.Instance.setItemToDefault();
		
		// Passes "Level_" plus the current level name for the building screen to load.
		ScreenManagerBuildingScreen.setForLevelLoad("Level_" + Facades<GameFacade>.Instance.getCurrentLevelName());
		Facades<FlowFacade>.Instance.FollowLink("BuildingScreen");
	}
}
