/*
 * Shows the player's current gameplay bonus in the left panel and the next one in the right panel,
 * with a live countdown to the next upgrade. onShow first upgrades the incentive when its level is
 * 0 or the countdown has ended. It then fills each panel's title, level, description and icon from
 * PlayerIncentiveFacade. updateScreen refreshes the countdown each frame and reruns onShow when it
 * expires. Either button records a tracking metric, saves incentive data and continues to the
 * building screen: taking the bonus uses it, while choosing to wait may start the timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenMangerGameplayBonusScreen : ScreenManagerBase
{
	#region Consts
	private const string PANEL_BACKGROUND_RESOURCES_LOCATION = "gameplayBonusBG";

	/// <summary>
	/// The left panel holds the current bonus and the right panel the next one. Each prefix is
	/// joined with the shared *_PATH suffixes below.
	/// </summary>
	private const string CURRENT_BONUS_GUI_OBJECT_NAME = "leftPanel/";
	private const string NEXT_BONUS_GUI_OBJECT_NAME = "rightPanel/";

	private const string TITLE_PATH = "innerPanel/innerTitleBar/bonusTitleLbl";
	private const string NUMBER_PATH = "innerPanel/innerTitleBar/bonusNumber";
	private const string TIME_PATH = "picturePanelBorder/bonusTimeBG/bonusTimeLbl";
	private const string DESCRIPTION_PATH = "bonusDescriptionBG/bonusDescriptionLbl";
	private const string ICON_PATH = "picturePanelBorder/bonusIcon";
	#endregion

	#region members
	/// <summary>
	/// Maps the part of an incentive name before the first underscore to an icon texture name.
	/// Weapon and NoveltyWeapon share one icon, and a prefix not listed here throws
	/// KeyNotFoundException in onShow.
	/// </summary>
	private Dictionary<string,string> bounusKeyToTextureName = new Dictionary<string, string>()
	{
		{"HealthPickup", 	"healthBonus"},
		{"SpeedPickup", 	"speedBonus"},
		{"PowerPickup", 	"weaponPowerBonus"},
		{"Strike", 			"airstrikeBonus"},
		{"TurretGun", 		"turretBonus"},
		{"AutoFirePickup", 	"autofireBonus"},
		{"TeamAssemble", 	"teamBonus"},
		{"Armour", 			"armourBonus"},
		{"Weapon", 			"weaponBonus"},
		{"NoveltyWeapon", 	"weaponBonus"},
		{"GrabSomeCash", 	"gamepointBonus"},
		{"PointsMultiplier","x2Bonus"},
		{"DamageMultiplier","damageBonus"},
		{"NoValidIncentive","mysteryBonus"}
	};

	private GUIEd_Object rightPanelBackgroundObj;
	private GUIEd_Object leftPanelBackgroundObj;
	private GUIEd_Object currentBonusTitleTextObj;
	private GUIEd_Object currentBonusNumberTextObj;
	private GUIEd_Object currentBonusTimeTextObj;
	private GUIEd_Object currentBonusDescriptionTextObj;

	private GUIEd_Object nextBonusTitleTextObj;
	private GUIEd_Object nextBonusNumberTextObj;
	private GUIEd_Object nextBonusTimeTextObj;
	private GUIEd_Object nextBonusDescriptionTextObj;
	private GUIEd_Object nextBonusTimeLabelObj;
	
	private GUIObject leftPanelBounusIcon;
	private GUIObject rightPanelBounusIcon;

	private TopBarManager topBarManager;
	#endregion

	protected override void initialise()
	{
		currentBonusTitleTextObj = 			_screen.GetGUIObject(CURRENT_BONUS_GUI_OBJECT_NAME + TITLE_PATH);
		currentBonusNumberTextObj = 		_screen.GetGUIObject(CURRENT_BONUS_GUI_OBJECT_NAME + NUMBER_PATH);
		currentBonusTimeTextObj = 			_screen.GetGUIObject(CURRENT_BONUS_GUI_OBJECT_NAME + TIME_PATH);
		currentBonusDescriptionTextObj = 	_screen.GetGUIObject(CURRENT_BONUS_GUI_OBJECT_NAME + DESCRIPTION_PATH);

		nextBonusTitleTextObj = 		_screen.GetGUIObject(NEXT_BONUS_GUI_OBJECT_NAME + TITLE_PATH);
		nextBonusNumberTextObj = 		_screen.GetGUIObject(NEXT_BONUS_GUI_OBJECT_NAME + NUMBER_PATH);
		nextBonusTimeTextObj = 			_screen.GetGUIObject(NEXT_BONUS_GUI_OBJECT_NAME + TIME_PATH);
		nextBonusDescriptionTextObj = 	_screen.GetGUIObject(NEXT_BONUS_GUI_OBJECT_NAME + DESCRIPTION_PATH);
		// Uses the same path as nextBonusTimeTextObj. onShow and updateScreen write the countdown
		// through this field.
		nextBonusTimeLabelObj = _screen.GetGUIObject(NEXT_BONUS_GUI_OBJECT_NAME + TIME_PATH);
		
		leftPanelBounusIcon = 	_screen.GetGUIObject(CURRENT_BONUS_GUI_OBJECT_NAME + ICON_PATH)._object;
		rightPanelBounusIcon = 	_screen.GetGUIObject(NEXT_BONUS_GUI_OBJECT_NAME + ICON_PATH)._object;		
	
		rightPanelBackgroundObj = _screen.GetGUIObject(NEXT_BONUS_GUI_OBJECT_NAME + "picturePanelBorder/bonusImg");
		leftPanelBackgroundObj = _screen.GetGUIObject(CURRENT_BONUS_GUI_OBJECT_NAME + "picturePanelBorder/bonusImg");

		topBarManager = new TopBarManager(_screen.GetGUIObject("titleBar"));

		base.initialise();
	}
	
	protected override void onShow()
	{
		// The upgrade runs before any facade value is read, so both panels show the state after
		// the upgrade.
		if(	Facades<PlayerIncentiveFacade>.Instance.IncentiveLevel == 0 || 
			Facades<PlayerIncentiveFacade>.Instance.getSecondsUntilNextUpgrade() <= 0)
		{
			Facades<PlayerIncentiveFacade>.Instance.upgradeIncentive();
		}

		string currentIncentiveTitle = Facades<PlayerIncentiveFacade>.Instance.LocalisedIncentiveName;
		
		currentBonusTitleTextObj.textid = currentIncentiveTitle;
		currentBonusTitleTextObj.PollTextProperties();
		// The level is printed out of a fixed 9, e.g. [3/9].
		currentBonusNumberTextObj.textid = "[" + Facades<PlayerIncentiveFacade>.Instance.IncentiveLevel + "/9]";
		currentBonusNumberTextObj.PollTextProperties();
		currentBonusDescriptionTextObj.textid = Facades<PlayerIncentiveFacade>.Instance.LocalisedIncentiveDescription;
		currentBonusDescriptionTextObj.PollTextProperties();
		// For example, a name of HealthPickup_2 splits to HealthPickup and looks up healthBonus.
		// That name is also set on the returned texture.
		Texture2D icon = getBonusIconImageAsset(bounusKeyToTextureName[Facades<PlayerIncentiveFacade>.Instance.IncentiveName.Split( '_' )[0]]);
		icon.name = bounusKeyToTextureName[Facades<PlayerIncentiveFacade>.Instance.IncentiveName.Split( '_' )[0]];
		changeGUIObjectTexture(leftPanelBounusIcon, icon);
		string nextIncentiveTitle = Facades<PlayerIncentiveFacade>.Instance.LocalisedNextIncentiveName;
		
		nextBonusTitleTextObj.textid = nextIncentiveTitle;
		nextBonusTitleTextObj.PollTextProperties();
		nextBonusNumberTextObj.textid = "[" + Facades<PlayerIncentiveFacade>.Instance.NextIncentiveLevel + "/9]";
		nextBonusNumberTextObj.PollTextProperties();
		nextBonusDescriptionTextObj.textid = Facades<PlayerIncentiveFacade>.Instance.LocalisedNextIncentiveDescription;
		nextBonusDescriptionTextObj.PollTextProperties();
		icon = getBonusIconImageAsset(bounusKeyToTextureName[Facades<PlayerIncentiveFacade>.Instance.NextIncentiveName.Split( '_' )[0]]);
		icon.name = bounusKeyToTextureName[Facades<PlayerIncentiveFacade>.Instance.NextIncentiveName.Split( '_' )[0]];
		changeGUIObjectTexture(rightPanelBounusIcon, icon);
		
		// Both panels share one background texture loaded from Resources.
		Texture2D panelBackgroundTexture = Resources.Load(PANEL_BACKGROUND_RESOURCES_LOCATION) as Texture2D;
		changeGUIObjectTexture(leftPanelBackgroundObj, panelBackgroundTexture);
		changeGUIObjectTexture(rightPanelBackgroundObj, panelBackgroundTexture);
		
		topBarManager.updateCurrency();
		// Fills the countdown at once so it is correct before the first updateScreen.
		nextBonusTimeLabelObj.textid = formatTime(Facades<PlayerIncentiveFacade>.Instance.getSecondsUntilNextUpgrade());
		nextBonusTimeLabelObj.PollTextProperties();
	}

	protected override void onHide()
	{
		// Replaces all four textures with the black texture before hiding, and onShow loads them
		// again.
		Texture2D blackTexture = Resources.Load(BLACK_TEXTURE_RESOURCES_LOCATION) as Texture2D;
		changeGUIObjectTexture(rightPanelBounusIcon, blackTexture);
		changeGUIObjectTexture(leftPanelBounusIcon, blackTexture);
		changeGUIObjectTexture(leftPanelBackgroundObj, blackTexture);
		changeGUIObjectTexture(rightPanelBackgroundObj, blackTexture);
		base.onHide();
	}

	void OnRefresh()
	{
		onShow();
	}

	/// <summary>
	/// Linear search of the preloaded bonus icons by name. Returns null when none matches.
	/// </summary>
	private Texture2D getBonusIconImageAsset(string imageName)
	{
		foreach(Texture2D current in ResourceLoader.Instance.gameplayBonusIcons)
		{
			if(current.name == imageName)
			{
				return current;
			}
		}
		return null;
	}

	protected override void updateScreen()
	{
		nextBonusTimeLabelObj.textid = formatTime(Facades<PlayerIncentiveFacade>.Instance.getSecondsUntilNextUpgrade());
		nextBonusTimeLabelObj.PollTextProperties();

		// When the countdown ends, onShow takes its upgradeIncentive branch and both panels are
		// refilled.
		if(Facades<PlayerIncentiveFacade>.Instance.getSecondsUntilNextUpgrade() <= 0)
		{
			onShow();
		}

		// Debug builds only, and both the 4 and 2 keys must be released in the same frame.
		if( Debug.isDebugBuild && Input.GetKeyUp(KeyCode.Alpha4) && Input.GetKeyUp(KeyCode.Alpha2) )
		{
			Facades<PlayerIncentiveFacade>.Instance.cheat();
		}
	}

	private void OnIncentivePressed()
	{
		if( GUISounds.Instance != null )			
			GUISounds.Instance.PlaySound("gui_upgrade_question_window");
		
		Facades<TrackingFacade>.Instance.setMetricData("incentive", Facades<PlayerIncentiveFacade>.Instance.IncentiveName);
		Facades<TrackingFacade>.Instance.LogCustomMetric("IncentiveTaken");

		// Uses up the current bonus, then saves before leaving the screen.
		Facades<PlayerIncentiveFacade>.Instance.useIncentive();
		Facades<PlayerIncentiveFacade>.Instance.saveIncentiveData();
		
		navigate();
	}
	
	private void OnNextIncentivePressed()
	{
		if( GUISounds.Instance != null )			
			GUISounds.Instance.PlaySound("gui_upgrade_question_window");
		
		Facades<TrackingFacade>.Instance.setMetricData("incentive", Facades<PlayerIncentiveFacade>.Instance.NextIncentiveName);
		Facades<TrackingFacade>.Instance.LogCustomMetric("IncentiveWait");
		
		// startTimer runs only while the remaining time still equals the full
		// SECONDS_BETWEEN_UPGRADES, so a countdown already under way is not restarted.
		if(Facades<PlayerIncentiveFacade>.Instance.getSecondsUntilNextUpgrade() == PlayerIncentiveFacade.SECONDS_BETWEEN_UPGRADES)
		{
			Facades<PlayerIncentiveFacade>.Instance.startTimer();
		}
		
		Facades<PlayerIncentiveFacade>.Instance.saveIncentiveData();
		
		navigate();
	}
	
	/// <summary>
	/// Shared exit for both buttons: fades the music out over 0.5 seconds, resets pickups and loads
	/// the current level through the building screen.
	/// </summary>
	private void navigate()
	{
		Facades<AudioFacade>.Instance.fadeOutMusic(0.5f);
		PickupManager.Instance.setItemToDefault();
		
		ScreenManagerBuildingScreen.setForLevelLoad("Level_" + Facades<GameFacade>.Instance.getCurrentLevelName());
		Facades<FlowFacade>.Instance.FollowLink("BuildingScreen");
	}
	
	private string formatTime(float totalSeconds)
    {
		if(totalSeconds <= 0)
		{
			return "00:00:00";
		}

        // Every part is floored, so 59.9 seconds gives hours 0, minutes 0 and seconds 59, printed
        // as 00:00:59.
        int hours = Mathf.FloorToInt(totalSeconds / 3600f);
        int minutes = Mathf.FloorToInt(totalSeconds / 60f) - (hours * 60);
        int seconds = (int)totalSeconds % 60;

        return hours.ToString("D2") +":" + minutes.ToString("D2") + ":" + seconds.ToString("D2");
    }
}
