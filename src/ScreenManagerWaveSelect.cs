/*
 * Wave selection screen with 20 buttons, each wrapped in a WaveButtonManager. onShow turns the
 * player's stored progress on the current level into a highest reachable wave, enables the buttons
 * up to it and fills icons on the active ones. Pressing a button sets the wave from the last two
 * digits of its name and follows the GamePlayBonus link.
 */
using UnityEngine;

public class ScreenManagerWaveSelect : ScreenManagerBase {
	
	private const int NUM_BUTTONS = 20;
	private WaveButtonManager[] waveButtons;
	private TopBarManager topBarManager;
	private GUIEd_Object buttonProgress;
	private GUIEd_Object buttonProgressLabel;
	private GUIObject buttonProgressFade;

	protected override void initialise () {
		waveButtons = new WaveButtonManager[NUM_BUTTONS];
		
		for (int i = 0; i < NUM_BUTTONS; i++)
			waveButtons[i] = new WaveButtonManager(_screen.GetGUIObject("Background/Button"+(i+1).ToString("D2")));
		
		topBarManager = new TopBarManager(_screen.GetGUIObject("titleBar"));
		buttonProgress = _screen.GetGUIObject("Background/ButtonProgress");
		buttonProgressFade = _screen.GetGUIObject("Background/ButtonProgress/Fade")._object;

		buttonProgressLabel = _screen.GetGUIObject("Background/ButtonProgress/Label");
		base.initialise ();
	}
	
	protected override void updateScreen () {
	}

	void OnRefresh () {

		onShow();
	}

	protected override void onShow () {

		topBarManager.updateCurrency();
				
		string levelName = Facades<GameFacade>.Instance.getCurrentLevelName();
		int levelNum = Facades<GameFacade>.Instance.getCurrentLevelNumber();
		LevelSetting aLevelSettings = Facades<LevelSettingsFacade>.Instance.getLevelSettings(levelName);
		float playerProgress = Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer(levelName,"progress").StatValue;
		float levelMaxWaveNum = Facades<LevelSettingsFacade>.Instance.getWaveByProgress(levelName, playerProgress);
		
		buttonProgress.isActive = false;
		buttonProgress.isVisible = false;

		for (int i = 0; i < NUM_BUTTONS; i++){
			// Per-wave statistics are keyed wave01 to wave20, matching the button numbering.
			Statistic aStatistic = Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer(levelName,"wave"+((i+1).ToString("D2")));
			WaveSettings aWaveSettings = aLevelSettings.getWaveSettings(i);
			
			// i is zero-based, so a max wave of 3 enables indices 0 to 3, which are Button01 to
			// Button04.
			waveButtons[i].enableDisable(levelMaxWaveNum >= i);
			
			if (waveButtons[i].buttonObject._object.active)
				waveButtons[i].setIcons(aStatistic,aWaveSettings,levelNum);
		}
	}

	
	public void OnButtonPress( UnityEngine.Object sender ){
		
		int buttonID = 1;
		// A name ending in 07 yields 7. If the last two characters are not a number, TryParse sets
		// buttonID to 0.
		int.TryParse( sender.name.Substring(sender.name.Length-2), out buttonID );
		
		Facades<GameFacade>.Instance.setWaveNumber(buttonID);
		// Turns off the sibling LevelSelect dock before leaving for the bonus screen.
		GUIScreenDock levelSelectDock = screenDock.getParent().getNeuron("LevelSelect") as GUIScreenDock;
		levelSelectDock.active = false;
		
		Facades<FlowFacade>.Instance.FollowLink("GamePlayBonus");
		
		if( GUISounds.Instance != null )
			GUISounds.Instance.PlaySound("gui_start_game");
		
	}
	
	public void OnBackPressed () {
        OnNavigateButtonRelease();
		Facades<FlowFacade>.Instance.FollowLink("Back");
	}

}
