using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Level map screen: one LevelSelectArea per level name, with packs other than City locked unless
/// the player owns the "levelPackOne" category.
/// </summary>
public class ScreenManagerLevelSelect : ScreenManagerBase {

	// Constants
	private const float ICON_WIDTH_AS_PERCENT							/// The width of the icons (%).
		= 4.325794F;
	private const string MAP_BUTTON_RESOURCE_LOCATION					/// The location of the map button resources.
		= "mapAreaAtlas_2";
	private const string MAP_RESOURCES_LOCATION							/// The location of the map resource
		= "makuheroCityMap";
	
	// Member Variables
	private GUIEd_Object levelIcon_Spaceport;							/// The spaceport level button.
	private GUIEd_Object levelIcon_ShoppingMall;						/// The shopping mall level button.
	private GUIEd_Object levelIcon_Scrapyard;							/// The scrapyard level button.
	private GUIEd_Object progressBarWidthObj;							/// The progress bar graphic.
	private LevelSelectArea[] levelAreas;								/// The level select areas.
	private float barwidth;												/// The bar width.
	private float barheight;											/// The bar height.
	private bool hasLevelPackOne;										/// Whether the player has level one
	private bool hasDoneDoubleFlash;									/// Whether we have already done the flash twice
	
	private TopBarManager topBarManager;								/// The top bar.
	private GUIObjectMover barMover;									/// The progress bar.
	private ButtonManager enterCodeButton;								/// The enter code button.
	private ButtonManager enterCodeDisabledButton;						/// The disabled enter code button.
	private GUIEd_Object map;											/// The map.
	private GUIEd_Object cityFlash;										/// The city flash.
	private GUIEd_Object progressPercentTextObj;						/// The progress as a percentage.
	private float flashDelay = FLASH_DELAY;
	private GameObject texturePackObject;
	private Texture2D mapTexture;
	private Texture2D texturePackImage;
	private bool isScreenActive;
	private bool refreshAreas;
	private const float FLASH_DELAY = 0.6f;
	
	#region Private Methods
	/// <summary>
	/// Initialise this instance.
	/// </summary>
	protected override void initialise()
	{
		// bar Component
		progressBarWidthObj = _screen.GetGUIObject("mapHolder/ProgressBar");

		// level icons
		levelIcon_Spaceport = _screen.GetGUIObject("mapHolder/LevelIcon_Spaceport");
		levelIcon_ShoppingMall = _screen.GetGUIObject("mapHolder/LevelIcon_ShoppingMall");
		levelIcon_Scrapyard = _screen.GetGUIObject("mapHolder/LevelIcon_Scrapyard");
		map = _screen.GetGUIObject("mapHolder/map");
		progressPercentTextObj = _screen.GetGUIObject("mapHolder/progressPercentage");
		
		enterCodeButton = new ButtonManager( _screen.GetGUIObject( "EnterCodeButton" ) );
		enterCodeDisabledButton = new ButtonManager( _screen.GetGUIObject( "EnterCodeDisabledButton" ) );
		cityFlash = _screen.GetGUIObject("CityButton_FLASH");
		
		// Get the levels from the level settings facade.
		List<string> _levelNames = Facades< LevelSettingsFacade >.Instance.getLevelNames();
		
		// Sized from the level settings list, so adding a level name adds an area without further
		// changes here.
		levelAreas = new LevelSelectArea[ _levelNames.Count ];
		
		topBarManager = new TopBarManager( _screen.GetGUIObject( "titleBar" ) );
		
		// Create the level buttons.
		for( int i = 0; i < levelAreas.Length; i++ )
			levelAreas[ i ] = new LevelSelectArea( _screen, _levelNames[ i ] );
		
		// Do the base screen initialisation.
		base.initialise();
	}

	/// <summary>
	/// Raises the show event.
	/// </summary>
	protected override void onShow()
	{
		// The areas and progress text are refreshed on the next updateScreen rather than here, and
		// isScreenActive stays false until that refresh has run.
		refreshAreas = true;
		isScreenActive = false;
		
		topBarManager.updateCurrency();
		
		// The enter code button and its disabled twin are mutually exclusive by sign-in state, and
		// both stay hidden in demo mode.
		enterCodeButton.isVisible = !GameFacade.IS_DEMO_MODE && Facades< BrainUserAccountFacade >.Instance.isSignedIn;
		enterCodeDisabledButton.isVisible = !GameFacade.IS_DEMO_MODE && !Facades< BrainUserAccountFacade >.Instance.isSignedIn;
		
		// Set up the map button atlas
		texturePackObject = Resources.Load(MAP_BUTTON_RESOURCE_LOCATION) as GameObject;
		// The atlas texture is attached here on every show and detached in onHide, so the image is
		// only referenced while the screen is visible.
		TexturePack texturePack = texturePackObject.GetComponent<TexturePack>();
		
		texturePackImage = Resources.Load("mapAreaAtlas_2_image") as Texture2D;
		texturePack.texture = texturePackImage;
		texturePack.Init();
		
		// Areas must be connected after texturePack.Init so they pick up the freshly assigned
		// texture.
		foreach (LevelSelectArea area in levelAreas) area.connectTextureReferences(texturePack);
		
		ScreenManagerBase.changeGUIObjectTexture(map, MAP_RESOURCES_LOCATION);

		#region // Get the level categories that this player has access to.
		string[] _availableCategories = Facades< PlayerDataFacade >.Instance.getLevelCategories( true );
		
		// Reset on every show so a lost or changed category list is respected; the first match
		// ends the search.
		hasLevelPackOne = false;
		
		/// Check to see if the player has access to the level pack one category.
		foreach( string _category in _availableCategories )
			if( _category == "levelPackOne" )
			{
				hasLevelPackOne = true;
				
				break;
			}
		#endregion
		#region // Refresh the levels.
		// Rearms the city flash: it plays once after 0.6 s, then once more 1 s later, and never
		// again until the next show.
		hasDoneDoubleFlash = false;
		flashDelay = FLASH_DELAY;
		#endregion
	}
	
	/// <summary>
	/// Reruns the full show path, including reloading the map atlas.
	/// </summary>
	private void OnRefresh()
	{
		onShow();
	}
	
	/// <summary>
	/// Raises the update screen event.
	/// </summary>
	protected override void updateScreen()
	{
		if (flashDelay > 0)
		{
			flashDelay -= Time.deltaTime;
			if (flashDelay <= 0)
			{
				cityFlash.OnPlayAnimation(1.0f);
				if (!hasDoneDoubleFlash)
				{
					// Only the first expiry rearms the timer; on the second expiry flashDelay
					// stays at or below zero, so the flash stops.
					flashDelay = 1.0f;
					hasDoneDoubleFlash = true;
				}
			}
		}
		
		if( refreshAreas )
		{
			refreshAreas = false;
			#region // Set the progress bar.
			
			float _gameProgress = Facades< PlayerDataFacade >.Instance.getGameProgressDecimal();
			// For example, a progress of 0.456 shows "45%", since FloorToInt rounds down. Without
			// level pack one a single space is shown instead of a percentage.
			progressPercentTextObj.textid = hasLevelPackOne 
				? string.Format("{0}%", Mathf.FloorToInt(_gameProgress * 100)) 
				: " ";
			progressPercentTextObj.PollTextProperties();
			
			#endregion
			#region // Set the games icons.
			
			// The progress bar and the three fixed level icons are always hidden; the
			// LevelSelectArea objects draw the map instead.
			progressBarWidthObj.isActive = false;
			levelIcon_Spaceport.isActive = false;
			levelIcon_ShoppingMall.isActive = false;
			levelIcon_Scrapyard.isActive = false;
			
			// In demo mode only City is refreshed and every other area is hidden; otherwise 1
			// marks an area open and -1 marks it locked.
			for( int i = 0; i < levelAreas.Length; i++ )
				if (GameFacade.IS_DEMO_MODE)
				{
					if (levelAreas[ i ].levelName == "City")
						levelAreas[ i ].refresh(1.0f);
					else
						levelAreas[ i ].isVisible = false;
				}
				else if (hasLevelPackOne || levelAreas[ i ].levelName == "City")
					levelAreas[ i ].refresh(1f);
				else
					levelAreas[ i ].refresh(-1f);
			#endregion
			
			isScreenActive = true;
		}
	}
	
	/// <summary>
	/// Sets the level.
	/// </summary>
	/// <param name="levelName">Level name.</param>
	/// <param name="edObject">Ed object.</param>
	/// <param name="gameProgress">Game progress.</param>
	private void setLevel(string levelName, GUIEd_Object edObject, float gameProgress, float barWidth )
	{
		LevelSetting _ls = Facades< LevelSettingsFacade >.Instance.getLevelSettings( levelName );
		
		// The icon is shown only while the level's unlock threshold is still ahead of the current
		// progress.
		bool _show = _ls.unlockedAtProgress > gameProgress;
										
		edObject.isActive = _show;
		
		if( _show )
		{	
			Vector3 _newObjectPosition = edObject._object.gameObject.transform.position;
			// Places the icon along the bar at its unlock fraction, shifted left by half the icon
			// width (percent × 0.01 × 0.5).
			_newObjectPosition.x = barWidth * (_ls.unlockedAtProgress - ICON_WIDTH_AS_PERCENT * 0.005f);
			edObject._object.gameObject.transform.position = _newObjectPosition;
		}
	}
	
	/// <summary>
	/// Raises the hide event.
	/// </summary>
	protected override void onHide()
	{
		// Skips the texture release when the screen was never initialised or shown, because
		// texturePackObject is only set in onShow.
		if (!isInitialised || !isVisible) return;
		Texture2D blackTexture = Resources.Load(BLACK_TEXTURE_RESOURCES_LOCATION) as Texture2D;
		ScreenManagerBase.changeGUIObjectTexture(map, blackTexture);
		
		// Areas are pointed at the black texture so they hold no reference to the released atlas
		// image.
		foreach (LevelSelectArea area in levelAreas) area.clearTextureReferneces(blackTexture);
		
		TexturePack texturePack = texturePackObject.GetComponent<TexturePack>();
		texturePack.texture = null;
		texturePackImage = null;
		texturePackObject = null;
		
		cityFlash.OnStopAnimation();
		
		base.onHide();
	}
	#endregion
	
	#region Button Events
	
	/// <summary>
	/// Called when the back button is pressed.
	/// </summary>
	public void OnBackButtonPressed()
	{
		OnNavigateButtonRelease();
		
		Facades< FlowFacade >.Instance.FollowLink("Back" );
	}

	/// <summary>
	/// Called when the sidekick button is pressed.
	/// </summary>
	public void OnSidekickButtonPressed()
	{
		OnNavigateButtonRelease();
		
		Facades< FlowFacade >.Instance.FollowLink("Sidekick" );
	}
	
	/// <summary>
	/// Shows the appropriate upgrade page when shop is pressed
	/// </summary>
	public void OnShopButtonPressed() 
	{
		OnNavigateButtonRelease();
		Facades< FlowFacade >.Instance.FollowLink("Shop" );
	}
	
	/// <summary>
	/// Raises the enter code button pressed event.
	/// </summary>
	public void onLockedEnterCodeButtonPressed() 
	{
	}
	/// <summary>
	/// Raises the locked level button pressed event for the relevant level console level 2.
	/// </summary>
	public void onLockedLevelButtonPressed()
	{
		// Locked levels lead to the level pack upgrade page when upgrades are enabled; otherwise
		// demo, web player and editor builds get a coming-soon pop-up, and other builds do
		// nothing.
		if (GameFacade.DO_ENABLE_UPGRADES)
		{
			ScreenManagerUpgradeScreen.Instance.setCurrentPage(UpgradePages.P_LEVEL_PACK_ONE);
			Facades<FlowFacade>.Instance.FollowLink("Upgrade");
		}
		else if (GameFacade.IS_DEMO_MODE || Application.isWebPlayer || Application.isEditor)
		{
			ScreenManagerQuestionPopUp.setNextPopUpType(QuestionPopUpType.COMING_SOON);
			Facades<FlowFacade>.Instance.FollowLink("QuestionPopUp");
		}
	}
	
	/// <summary>
	/// Raises the level button over event.
	/// </summary>
	public void OnLevelButtonOver()
	{
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_map_highlight");
	}
	
	/// <summary>
	/// Raises the enter code button pressed event.
	/// </summary>
	public void onEnterCodeButtonPressed() 
	{	
		if( GameFacade.IS_DEMO_MODE )
			return;
		
		Facades< FlowFacade >.Instance.FollowLink("Enter Code" );
	}
	
	/// <summary>
	/// Raises the level button pressed event for the relevant level.
	/// </summary>
	public void onCityButtonPressed()
	{
		onLevelButtonPressed( "City" );
		
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_select");
	}
	
	/// <summary>
	/// Raises the level button pressed event for the relevant level.
	/// </summary>
	public void onScrapyardButtonPressed()
	{
		// In demo mode only City can be entered; the other level buttons return early with no
		// sound.
		if( GameFacade.IS_DEMO_MODE )
			return;
		
		onLevelButtonPressed( "Scrapyard" );
		
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_select");
	}
	
	/// <summary>
	/// Raises the level button pressed event for the relevant level.
	/// </summary>
	public void onSpaceportPressed()
	{
		if( GameFacade.IS_DEMO_MODE )
			return;
		
		onLevelButtonPressed( "Spaceport" );
		
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_select");
	}
	
	/// <summary>
	/// Raises the level button pressed event for the relevant level.
	/// </summary>
	public void onShoppingMallButtonPressed()
	{
		if( GameFacade.IS_DEMO_MODE )
			return;
		
		onLevelButtonPressed( "ShoppingMall" );
		
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_select");
	}
	/// <summary>
	/// Raises the level button pressed event.
	/// </summary>
	/// <param name="levelName">Level name.</param>
	private void onLevelButtonPressed( string levelName )
	{
		Debug.Log( "Pressed Level Select Button: " + levelName );
		
		// The level name must be set before following the link so the wave select screen reads the
		// chosen level.
		Facades< GameFacade >.Instance.setLevelName( levelName );
		
		// Custom metrics - tracks how many times each level is played
		Facades<TrackingFacade>.Instance.LogCustomMetric(levelName);
		
		Facades< FlowFacade >.Instance.FollowLink("WaveSelect" );
	}
	
	#endregion
}
