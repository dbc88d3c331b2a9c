/*
 * Runs a hero-customisation screen where the player browses, buys and equips armour or a weapon
 * for one of two slots, with 3D previews drawn into render textures that are shown in GUI panels.
 * initialise binds GUI objects and builds the display managers, and onShow sets up the cameras and
 * textures, then enters armour mode. The browse, buy and equip handlers act on ArmourViewManager's
 * current selection, then redraw through setArmourTextFields or setWeaponTextFields, both of which
 * end in setButtons. The isArmourSelect flag picks the mode each handler acts on, and
 * buttonPressDelay, counted down in updateScreen, throttles presses. updateScreen also retries a
 * deferred show and animates the XP bar.
 */
using UnityEngine;

public class ScreenManagerCustomiseHero : ScreenManagerBase {

	#region Constants
	/// <summary>
	/// Resource name given to changeGUIObjectTexture for the red price bar when the screen is
	/// shown; onHide swaps a black texture back in.
	/// </summary>
	private const string RED_SHOP_BAR_RESOURCES_LOCATION = "redShopBar";
	/// <summary>
	/// Seconds during which guarded handlers ignore further presses; updateScreen subtracts
	/// Time.deltaTime each frame, so at 60 fps this is about 18 frames.
	/// </summary>
	private const float BUTTON_PRESS_DELAY = 0.3f;
	/// <summary>
	/// Seconds the XP bar takes to grow from empty (ratio 0) to full (ratio 1).
	/// </summary>
	private const float XP_BOX_TIME_TO_COMPLETELY_FILL = 1.5f;
	#endregion

	#region Static Variables
	/// <summary>
	/// Static, so it persists across shows and instances; onShow creates it once at the render
	/// panel's size and afterwards only releases and resizes it.
	/// </summary>
	private static RenderTexture renderTexture;
	/// <summary>
	/// Target texture for TestFireManager's camera, shown in the weapon display panel; created and
	/// resized like renderTexture.
	/// </summary>
	private static RenderTexture weaponPreviewRenderTexture;
	#endregion

	#region Inspector Variables
	public GameObject customiseHeroPrefab;
	#endregion

	#region Member Variables

	/// <summary>
	/// Parent object of ArmourViewManager.Instance, found lazily in initialise or onShow; stays
	/// null until that manager exists.
	/// </summary>
	private GameObject customiseHeroInstance;
	
	//visibility elements
	private GUIEd_Object weaponBackgroundVisibilityObj;
	private GUIEd_Object armourBackgroundVisibilityObj;
	private GUIEd_Object armourIconVisibilityObj;
	private GUIEd_Object powerIconVisibilityObj;
	private GUIEd_Object speedIconVisibilityObj;
	private GUIEd_Object lvlTextVisibilityObj;
	private GUIEd_Object weaponFiringSpeedStatIcon;
	private GUIEd_Object weaponPowerStatIcon;

	private GUIEd_Object playerLevelTextObj;
	/// <summary>
	/// Shown in armour mode and hidden in weapon mode; it is looked up with the same path as
	/// playerLevelTextObj.
	/// </summary>
	private GUIEd_Object playerLevelVisibilityObj;
	private GUIEd_Object playerRankTextObj;
	private GUIEd_Object currencyValueTextObj;

	private GUIEd_Object itemNameTextObj;
	private GUIEd_Object numberTextObj;

	//panel objects
	private GUIObject renderPanelObj;
	private GUIObject weaponPreviewPanel;

	/// <summary>
	/// Lights under the hero instance; refetched each time they are switched, so newly added child
	/// lights are included.
	/// </summary>
	private Light[] lightSources;

	/// <summary>
	/// Copied from TestFireManager.Instance in onShow and pointed at weaponPreviewRenderTexture.
	/// </summary>
	private Camera testFireCamera;
	private Camera customiseHeroCamera;
	#endregion

	#region UI Elements
	private GUIEd_Object redShopBar;
	private GUIEd_Object xpBarElement;

	//buttons
	private ButtonManager leftButton;
	private ButtonManager rightButton;

	private ButtonManager buyButtonManager;
	private ButtonManager equipButtonManager;
	private ButtonManager lockedButtonManager;
	/// <summary>
	/// Image driven like a button; setButtons shows it when the viewed item is already equipped.
	/// </summary>
	private ButtonManager equippedButtonlikeImageMeanager;
	private ButtonManager tooMuchButtonlikeImageManager;

	private ButtonManager armourButtonManager;
	private ButtonManager weaponOneButtonManager;
	private ButtonManager weaponTwoButtonManager;

	private ButtonManager enterCodeButtonManager;
	private ButtonManager enterCodeDisabledButtonManager;
	private ButtonManager playButton;

	//comparison changes
	private ComparisonManager weaponPower;
	private ComparisonManager weaponSpeed;

	private ComparisonManager armourArmour;
	private ComparisonManager armourPower;
	private ComparisonManager armourSpeed;

	/// <summary>
	/// Shown in weapon mode only; charStatsPanel is its armour-mode counterpart.
	/// </summary>
	private VisibilityGroup weaponDisplayPanel;
	private VisibilityGroup charStatsPanel;
	private ArmourResistanceDisplayManager armourResistanceDisplayManager;
	private WeaponEffectDisplayManager weaponEffectDisplayManager;
	private RankIconManager rankIconManager;
	private PromotionalPanelManager promotionalPanelManager;
	#endregion

	#region UI Stuff
	/// <summary>
	/// Set when onShow runs before ArmourViewManager exists; updateScreen polls for the manager and
	/// calls onShow again.
	/// </summary>
	private bool doDelayShow = false;
	/// <summary>
	/// Mode flag: true routes left, right, buy, equip and locked presses to armour, false to the
	/// current weapon slot.
	/// </summary>
	private bool isArmourSelect = false;
	private Vector3 lastDragAngle;

	/// <summary>
	/// Seconds left before guarded handlers accept another press; zero or below means ready.
	/// </summary>
	private float buttonPressDelay = 0;
	/// <summary>
	/// Animated fill of the XP bar in the range 0..1, multiplied by xpBarHeight to get the drawn
	/// height.
	/// </summary>
	private float xpBarHeightRatio = 0;
	/// <summary>
	/// Full bar height read from the layout in initialise, before anything rescales the bar.
	/// </summary>
	private float xpBarHeight;
	/// <summary>
	/// Level whose rank, level text and base stats are displayed; it can lag behind coreLevel while
	/// updateScreen animates level-ups one at a time.
	/// </summary>
	private int displayLevel;
	#endregion
	#region Audio Variables

	public AudioAndVolume swipeAudio;

	#endregion
	private TopBarManager topBarManager;

	#region Screen Management
	/// <summary>
	/// Looks up every GUI object by path and wraps it in its manager; this must run before any
	/// handler, since they all use these fields. The preview camera and lights are switched off
	/// here and only switched on in onShow. base.initialise() is called last.
	/// </summary>
	protected override void initialise() {

		weaponBackgroundVisibilityObj = _screen.GetGUIObject("WeaponBackground");
		armourBackgroundVisibilityObj = _screen.GetGUIObject("ArmourBackground");

		buyButtonManager = new ButtonManager(_screen.GetGUIObject("BuyButton"));
		equipButtonManager = new ButtonManager(_screen.GetGUIObject("EquipButton"));
		equippedButtonlikeImageMeanager = new ButtonManager(_screen.GetGUIObject("EquippedImage"));
		tooMuchButtonlikeImageManager = new ButtonManager(_screen.GetGUIObject("TooExpensiveImage"));

		armourButtonManager = new ButtonManager(_screen.GetGUIObject("ArmourButton"));
		weaponOneButtonManager = new ButtonManager(_screen.GetGUIObject("WeaponOneButton"));
		weaponTwoButtonManager = new ButtonManager(_screen.GetGUIObject("WeaponTwoButton"));

		enterCodeButtonManager = new ButtonManager(_screen.GetGUIObject("EnterCodeButton"));
		enterCodeDisabledButtonManager = new ButtonManager(_screen.GetGUIObject("EnterCodeDisabledButton"));
		playButton = new ButtonManager(_screen.GetGUIObject("playButton"));

		leftButton = new ButtonManager(_screen.GetGUIObject("LeftButton"));
		rightButton = new ButtonManager(_screen.GetGUIObject("RightButton"));

		renderPanelObj = _screen.GetGUIObject("RenderPanel")._object;
		weaponPreviewPanel = _screen.GetGUIObject("WeaponDisplayPanel")._object;

		lockedButtonManager = new ButtonManager(_screen.GetGUIObject("LockedButton"));
		promotionalPanelManager = new PromotionalPanelManager(_screen.GetGUIObject("UpgradePromotionalPanel"));
		redShopBar = _screen.GetGUIObject("UpgradePromotionalPanel/RedStarPriceTag");

		weaponFiringSpeedStatIcon = _screen.GetGUIObject("WeaponBackground/bulletStatIcon");
		weaponPowerStatIcon = _screen.GetGUIObject("WeaponBackground/explosionStatIcon");

		armourIconVisibilityObj = _screen.GetGUIObject("ArmourBackground/defenseStatIcon");
		powerIconVisibilityObj = _screen.GetGUIObject("ArmourBackground/attackStatIcon");
		speedIconVisibilityObj = _screen.GetGUIObject("ArmourBackground/speedStatIcon");

		lvlTextVisibilityObj = _screen.GetGUIObject("charStatsPanel/bigHDevice/lvl");
		playerLevelTextObj = _screen.GetGUIObject("charStatsPanel/bigHDevice/LevelLabel");

		playerLevelVisibilityObj = _screen.GetGUIObject("charStatsPanel/bigHDevice/LevelLabel");
		playerRankTextObj = _screen.GetGUIObject("RankLabel");
		currencyValueTextObj = _screen.GetGUIObject("ItemStatsPanel/ArmourCostLabel");

		numberTextObj = _screen.GetGUIObject("NumberLabel");
		itemNameTextObj = _screen.GetGUIObject("ItemStatsPanel/ArmourNameLabel");

		charStatsPanel = new VisibilityGroup(_screen.GetGUIObject("charStatsPanel"));
		weaponDisplayPanel = new VisibilityGroup(_screen.GetGUIObject("WeaponDisplayPanel"));

		topBarManager = new TopBarManager(_screen.GetGUIObject("titleBar"));

		xpBarElement = _screen.GetGUIObject("charStatsPanel/bigHDevice/xpBar");
		// Captured before OnArmourPressed or updateScreen change the height, so later fills scale
		// against the layout's full size.
		xpBarHeight = xpBarElement.height;

		armourResistanceDisplayManager = new ArmourResistanceDisplayManager(_screen.GetGUIObject("ArmourBackground/ShieldHolder"));
		weaponEffectDisplayManager = new WeaponEffectDisplayManager(_screen.GetGUIObject("ArmourBackground/EffectHolder"));
		rankIconManager = new RankIconManager(_screen.GetGUIObject("playerRankShield"));

		// ArmourViewManager may not exist yet at this point; onShow repeats this lookup and init
		// if it is still missing.
		if(customiseHeroInstance == null && ArmourViewManager.Instance != null) {
			customiseHeroInstance = ArmourViewManager.Instance.gameObject.transform.parent.gameObject;
			ArmourViewManager.Instance.init();
		}

		// Camera and lights stay off until onShow enables them, so the 3D stage is not drawn while
		// the screen is hidden.
		if(customiseHeroInstance != null) {
			customiseHeroCamera = customiseHeroInstance.transform.Find("CameraTether/Camera").gameObject.GetComponent<Camera>();
			customiseHeroCamera.enabled = false;

			lightSources = customiseHeroInstance.GetComponentsInChildren<Light>();
			foreach(Light l in lightSources) {
				l.enabled = false;
			}
		}

		// Each ComparisonManager is built from a main label, a difference label, and up and down
		// arrows; the set-text methods later feed it setValues(equipped value, viewed value).
		weaponPower = new ComparisonManager(
			_screen.GetGUIObject("WeaponBackground/MainPowerLabel"),
			_screen.GetGUIObject("WeaponBackground/DiffPowerLabel"),
			_screen.GetGUIObject("WeaponBackground/ArrowPowerUp"),
			_screen.GetGUIObject("WeaponBackground/ArrowPowerDown"),
			false
		);

		weaponSpeed = new ComparisonManager(
			_screen.GetGUIObject("WeaponBackground/MainSpeedLabel"),
			_screen.GetGUIObject("WeaponBackground/DiffSpeedLabel"),
			_screen.GetGUIObject("WeaponBackground/ArrowSpeedUp"),
			_screen.GetGUIObject("WeaponBackground/ArrowSpeedDown"),
			false
		);

		armourArmour = new ComparisonManager(
			_screen.GetGUIObject("ArmourBackground/MainArmourLabel"),
			_screen.GetGUIObject("ArmourBackground/DiffArmourLabel"),
			_screen.GetGUIObject("ArmourBackground/ArrowArmourUp"),
			_screen.GetGUIObject("ArmourBackground/ArrowArmourDown"),
			false
		);

		armourPower = new ComparisonManager(
			_screen.GetGUIObject("ArmourBackground/MainPowerLabel"),
			_screen.GetGUIObject("ArmourBackground/DiffPowerLabel"),
			_screen.GetGUIObject("ArmourBackground/ArrowPowerUp"),
			_screen.GetGUIObject("ArmourBackground/ArrowPowerDown"),
			false
		);

		armourSpeed = new ComparisonManager(
			_screen.GetGUIObject("ArmourBackground/MainSpeedLabel"),
			_screen.GetGUIObject("ArmourBackground/DiffSpeedLabel"),
			_screen.GetGUIObject("ArmourBackground/ArrowSpeedUp"),
			_screen.GetGUIObject("ArmourBackground/ArrowSpeedDown"),
			false
		);

		base.initialise();
	}

	#endregion
	#region Button Aquisition System

	#region Left Right Buttons
	/// <summary>
	/// Ignored while the press delay runs or before ArmourViewManager exists. It moves the
	/// selection one step in the active mode, redraws the labels and restarts the delay.
	/// </summary>
	public void OnRightPressed() {

		if(buttonPressDelay > 0) {
			return;
		}

		if(ArmourViewManager.Instance == null) {
			return;
		}

		// The swipe sound is optional: a missing clip is silently skipped, and a missing audio
		// facade only logs a warning, so navigation still happens.
		if((swipeAudio != null) && (swipeAudio.soundEffect != null)) {
			if(Facades<AudioFacade>.Instance == null) {
				Debug.LogWarning("ScreenManagerCustomiseHero: Audio Facade was null. Connot play swipe sfx.");
			} else {
				Facades<AudioFacade>.Instance.playSFX(swipeAudio, null);
			}
		}

		// In weapon mode the test-fire preview is refreshed before the labels, so the preview
		// matches the newly selected weapon.
		if(isArmourSelect == true) {
			ArmourViewManager.Instance.moveArmourRight();
			setArmourTextFields(ArmourViewManager.Instance.CurrentArmourIndex);
		} else {
			ArmourViewManager.Instance.moveWeaponRight();	
			TestFireManager.Instance.refreshWeapon();
			setWeaponTextFields(ArmourViewManager.Instance.CurrentWeaponIndex);
		}

		buttonPressDelay = BUTTON_PRESS_DELAY;
	}

	/// <summary>
	/// Mirror of OnRightPressed that steps the selection left.
	/// </summary>
	public void OnLeftPressed() {

		if(buttonPressDelay > 0) {
			return;
		}

		if(ArmourViewManager.Instance == null) {
			return;
		}

		if((swipeAudio != null) && (swipeAudio.soundEffect != null)) {
			if(Facades<AudioFacade>.Instance == null) {
				Debug.LogWarning("ScreenManagerCustomiseHero: Audio Facade was null. Connot play swipe sfx.");
			} else {
				Facades<AudioFacade>.Instance.playSFX(swipeAudio, null);
			}
		}

		if(isArmourSelect == true) {
			ArmourViewManager.Instance.moveArmourLeft();
			setArmourTextFields(ArmourViewManager.Instance.CurrentArmourIndex);
		} else {
			ArmourViewManager.Instance.moveWeaponLeft();
			TestFireManager.Instance.refreshWeapon();
			setWeaponTextFields(ArmourViewManager.Instance.CurrentWeaponIndex);
		}

		buttonPressDelay = BUTTON_PRESS_DELAY;
	}

	#endregion

	#region Buy Button
	/// <summary>
	/// Charges the price by passing its negative to changeCurrency, and only when that returns true
	/// does it grant the item, redraw the labels and open the equip question popup. The delay
	/// restarts even when the purchase is refused.
	/// </summary>
	public void OnBuyPressed() {
		if(buttonPressDelay > 0) {
			return;
		}

		if(isArmourSelect == true) {
			ArmourDefinition armour = Facades<ArmourFacade>.Instance.GetArmour(ArmourViewManager.Instance.CurrentArmourName);
			// The labels are redrawn before experience is granted, so they still use the old
			// displayLevel. If gainExperience raises coreLevel, updateScreen sees displayLevel
			// below it and animates the level-up.
			if(Facades<PlayerDataFacade>.Instance.changeCurrency(-armour.CurrencyValue)) {
				armour.IsOwned = true;
				setArmourTextFields(ArmourViewManager.Instance.CurrentArmourIndex);
				Facades<PlayerDataFacade>.Instance.gainExperience(armour.ExperienceValue);

				// The popup type is set before the link is followed, so it is already in place
				// when the popup screen opens.
				ScreenManagerQuestionPopUp.setNextPopUpType(QuestionPopUpType.DO_YOU_WANT_TO_EQUIP);
				Facades<FlowFacade>.Instance.FollowLink("QuestionPopUp");
			}
		} else {
			WeaponDefinition weapon = Facades<WeaponFacade>.Instance.GetWeapon(ArmourViewManager.Instance.CurrentWeaponName);
			if(Facades<PlayerDataFacade>.Instance.changeCurrency(-weapon.currencyValue)) {
				// Weapons are marked available on purchase and, unlike armour, grant no
				// experience.
				weapon.IsAvailible = true;
				setWeaponTextFields(ArmourViewManager.Instance.CurrentWeaponIndex);

				ScreenManagerQuestionPopUp.setNextPopUpType(QuestionPopUpType.DO_YOU_WANT_TO_EQUIP);
				Facades<FlowFacade>.Instance.FollowLink("QuestionPopUp");
			}
		}
		buttonPressDelay = BUTTON_PRESS_DELAY;
	}
	#endregion

	#region Equip Button

	/// <summary>
	/// Armour is equipped through the single currentArmour property, a weapon through setWeapon for
	/// CurrentWeaponSlot. The redraw that follows makes isEquipped true, so setButtons shows the
	/// Equipped image.
	/// </summary>
	public void OnEquipPressed() {
		if(buttonPressDelay > 0) {
			return;
		}

		if(isArmourSelect == true) {
			Facades<PlayerDataFacade>.Instance.currentArmour = ArmourViewManager.Instance.CurrentArmourName;
			setArmourTextFields(ArmourViewManager.Instance.CurrentArmourIndex);
		} else {
			Debug.Log("CustomizeHeroScreen: Equipping weapon [" + ArmourViewManager.Instance.CurrentWeaponName + "]");
			Facades<PlayerDataFacade>.Instance.setWeapon(
				ArmourViewManager.Instance.CurrentWeaponSlot,
				ArmourViewManager.Instance.CurrentWeaponName
			);
			Debug.Log("CustomizeHeroScreen: Setting text for weapon [" + ArmourViewManager.Instance.CurrentWeaponName + "]");
			setWeaponTextFields(ArmourViewManager.Instance.CurrentWeaponIndex);
		}

		buttonPressDelay = BUTTON_PRESS_DELAY;
	}

	#endregion

	#endregion
	#region Update Functions
	/// <summary>
	/// Redraws the weapon view: counter, localised name, price, rank, power and speed compared with
	/// the weapon in the current slot, effect icons, action buttons, promo panel and arrow buttons.
	/// The index is treated as one-based: left is enabled above 1 and right below numWeapons.
	/// </summary>
	private void setWeaponTextFields(int currentWeaponIndex) {
		WeaponDefinition weapon = Facades<WeaponFacade>.Instance.GetWeapon(ArmourViewManager.Instance.CurrentWeaponName);

		//update label of current weapon
		numberTextObj.textid = string.Format("[{0:D2}/{1:D2}]", currentWeaponIndex, Facades<WeaponFacade>.Instance.numWeapons);
		numberTextObj.PollTextProperties();

		string itemnameRef = "Weapons/" + weapon.weaponName;
		itemNameTextObj.textid = Facades<LocalisationFacade>.Instance.GetString(itemnameRef);
		itemNameTextObj.PollTextProperties();

		currencyValueTextObj.textid = weapon.currencyValue.ToString();
		currencyValueTextObj.PollTextProperties();

		// Resets displayLevel to the player's real level, so the weapon view never shows an
		// in-progress level.
		displayLevel = Facades<PlayerDataFacade>.Instance.coreLevel;
		rankIconManager.displayRankIconForLevel(displayLevel);

		string rank = Facades<LocalisationFacade>.Instance.GetString(string.Format("Rank/{0}", Facades<PlayerDataFacade>.Instance.getRankKeyForLevel(displayLevel)));
		playerRankTextObj.textid = rank;
		playerRankTextObj.PollTextProperties();

		// Baseline for the comparison is the weapon equipped in the slot being edited, not the
		// other slot.
		WeaponDefinition currentWeapon = Facades<WeaponFacade>.Instance.GetWeapon(Facades<PlayerDataFacade>.Instance.getWeapon(ArmourViewManager.Instance.CurrentWeaponSlot));

		// Speed is 10 divided by rateOfFire, with a rate of 0 mapped to 200 to avoid dividing by
		// zero; for example a rate of 2 gives 5. The (int) casts below drop any fraction.
		float currentRateOfFire = (currentWeapon.rateOfFire == 0) ? 200 : 10 / currentWeapon.rateOfFire;
		float newRateOfFire = (weapon.rateOfFire == 0) ? 200 : 10 / weapon.rateOfFire;

		weaponPower.setValues((int) (currentWeapon.primaryDamage), (int) (weapon.primaryDamage));
		weaponSpeed.setValues((int) (currentRateOfFire), (int) (newRateOfFire));

		weaponEffectDisplayManager.displayWeaponEffects(weapon.rangedAttack);

		topBarManager.updateCurrency();

		int playerCurrency = Facades<PlayerDataFacade>.Instance.getCurrency();

		// A price of 0 forces available, affordable and owned to true, so an unequipped free
		// weapon always gets the Equip button.
		bool isFreeItem = (weapon.currencyValue == 0);
		// Raw availability for the promo panel, unaffected by the free-item rule.
		bool weaponIsAvailible = ArmourViewManager.Instance.IsCurrentWeaponAvalible;

		// Availability comes from ArmourViewManager, while ownership comes from the weapon
		// definition's IsAvailible flag.
		setButtons(
			(isFreeItem == true) ? true : ArmourViewManager.Instance.IsCurrentWeaponAvalible,
			(isFreeItem == true) ? true : (playerCurrency >= weapon.currencyValue),
			weapon.weaponName == currentWeapon.weaponName,
			(isFreeItem == true) ? true : weapon.IsAvailible
		);

		promotionalPanelManager.setProperties(weaponIsAvailible, weapon.weaponCategoryName);

		// With index 1 the left arrow is disabled, and with index equal to numWeapons the right
		// arrow is disabled.
		leftButton.enableDisable(currentWeaponIndex > 1);
		rightButton.enableDisable(currentWeaponIndex < Facades<WeaponFacade>.Instance.numWeapons);
	}

	/// <summary>
	/// Redraws the armour view using displayLevel rather than coreLevel for the level text, rank
	/// and base stats, so it can show the intermediate levels that updateScreen steps through.
	/// updateScreen calls it after each step.
	/// </summary>
	private void setArmourTextFields(int currentArmourIndex) {
		ArmourDefinition armour = Facades<ArmourFacade>.Instance.GetArmour(ArmourViewManager.Instance.CurrentArmourName);

		//update label of current armour
		numberTextObj.textid = "[" + currentArmourIndex.ToString("D2") + "/" + Facades<ArmourFacade>.Instance.NumArmours + "]";
		numberTextObj.PollTextProperties();

		string itemnameRef = "Armours/" + armour.armourName;
		itemNameTextObj.textid = Facades<LocalisationFacade>.Instance.GetString(itemnameRef);
		itemNameTextObj.PollTextProperties();

		currencyValueTextObj.textid = armour.CurrencyValue.ToString();
		currencyValueTextObj.PollTextProperties();

		topBarManager.updateCurrency();

		playerLevelTextObj.textid = displayLevel.ToString();
		playerLevelTextObj.PollTextProperties();
		
		string rank = Facades<LocalisationFacade>.Instance.GetString("Rank/" + Facades<PlayerDataFacade>.Instance.getRankKeyForLevel(displayLevel));
		playerRankTextObj.textid = rank;
		playerRankTextObj.PollTextProperties();

		ArmourDefinition currentArmour = Facades<ArmourFacade>.Instance.GetArmour(Facades<PlayerDataFacade>.Instance.currentArmour);
		
		// Both sides of each comparison add the same base stat at displayLevel. For example, base
		// armour 20 with the equipped armour's armourValue 5 and the viewed one's 8 gives
		// setValues(25, 28).
		int currentArmourValue = Facades<PlayerDataFacade>.Instance.getArmourAtLevel(displayLevel);
		int currentSpeedValue = Facades<PlayerDataFacade>.Instance.getSpeedAtLevel(displayLevel);
		int currentPowerValue = Facades<PlayerDataFacade>.Instance.getPowerAtLevel(displayLevel);

		armourArmour.setValues(currentArmourValue + currentArmour.armourValue, currentArmourValue + armour.armourValue);
		armourPower.setValues(currentPowerValue + currentArmour.powerValue, currentPowerValue + armour.powerValue);
		armourSpeed.setValues(currentSpeedValue + currentArmour.speedValue, currentSpeedValue + armour.speedValue);

		armourResistanceDisplayManager.displayArmourResistances(armour.defenseProperties.specialResistances);

		bool armourIsAvailible = ArmourViewManager.Instance.IsCurrentArmourAvalible;

		// Armour has no free-item rule; ownership comes straight from IsOwned.
		setButtons(
			armourIsAvailible,
			(Facades<PlayerDataFacade>.Instance.getCurrency() >= armour.CurrencyValue),
			armour.armourName == currentArmour.armourName,
			armour.IsOwned
		);

		promotionalPanelManager.setProperties(armourIsAvailible, armour.armourCategory);

		leftButton.enableDisable(currentArmourIndex > 1);
		rightButton.enableDisable(currentArmourIndex < Facades<ArmourFacade>.Instance.NumArmours);
	}

	/// <summary>
	/// Hides all five action controls, then shows exactly one by priority: Equipped, Locked, Equip,
	/// Too Expensive, Buy. For example, an owned, available item the player cannot afford shows
	/// Equip, because ownership is checked before price, and an equipped item shows Equipped even
	/// when it is locked.
	/// </summary>
	private void setButtons(bool isAvalible, bool isAffordable, bool isEquipped, bool isOwned) {
		buyButtonManager.enableDisable(false);
		equipButtonManager.enableDisable(false);
		lockedButtonManager.enableDisable(false);
		equippedButtonlikeImageMeanager.enableDisable(false);
		tooMuchButtonlikeImageManager.enableDisable(false);

		if(isEquipped) {
			equippedButtonlikeImageMeanager.enableDisable(true);
			return;
		}

		if(!isAvalible) {
			lockedButtonManager.enableDisable(true);
			return;
		}

		if(isOwned) {
			equipButtonManager.enableDisable(true);
			return;
		}

		if(!isAffordable) {
			tooMuchButtonlikeImageManager.enableDisable(true);
			return;
		}

		buyButtonManager.enableDisable(true);
	}
	#endregion

	#region Screen stuffs
	/// <summary>
	/// Resizes both static textures to their panels' current screen bounds; the (int) casts drop
	/// fractional pixels. Each camera's ResetAspect runs after Create, so its aspect follows the
	/// new size. Textures that were never created are left alone.
	/// </summary>
	private void OnRefresh() {
		Rect bounds = renderPanelObj.screenBounds;
		if(renderTexture != null) {
			renderTexture.Release();
			renderTexture.width = (int) bounds.width;
			renderTexture.height = (int) bounds.height;
			renderTexture.Create();
		
			//this method of updating the camera needs to happen after the texture has been updated
			if(customiseHeroCamera != null) {
				customiseHeroCamera.ResetAspect();
			}
		}

		bounds = weaponPreviewPanel.screenBounds;
		if(weaponPreviewRenderTexture != null) {
			weaponPreviewRenderTexture.Release();
			weaponPreviewRenderTexture.width =  (int)bounds.width;
			weaponPreviewRenderTexture.height = (int)bounds.height;
			weaponPreviewRenderTexture.Create();

			//this method of updating the camera needs to happen after the texture has been updated
			if(TestFireManager.Instance.testFireCamera) {
				TestFireManager.Instance.testFireCamera.ResetAspect();
			}
		}
	
	}

	/// <summary>
	/// If ArmourViewManager is missing it sets doDelayShow and returns before touching textures.
	/// Otherwise it activates the hero hierarchy, sizes both render textures, wires both cameras
	/// and panels, enters armour mode and sets the code buttons. It ends by starting the press
	/// delay.
	/// </summary>
	protected override void onShow() {

		if(customiseHeroInstance == null) {
			if(ArmourViewManager.Instance == null) {
				//retry next time
				doDelayShow = true;
				return;
			}

			customiseHeroInstance = ArmourViewManager.Instance.gameObject.transform.parent.gameObject;
			ArmourViewManager.Instance.init();
		}

		doDelayShow = false;

		customiseHeroInstance.SetActiveRecursively(true);
		
		ScreenManagerBase.changeGUIObjectTexture(redShopBar, ScreenManagerCustomiseHero.RED_SHOP_BAR_RESOURCES_LOCATION);
	
		Rect bounds = renderPanelObj.screenBounds;
		// Unity only allows a RenderTexture's size to change while it is released, hence Release,
		// then resize, then Create on later shows.
		if(renderTexture == null) {
			renderTexture = new RenderTexture((int) bounds.width, (int) bounds.height, 1);
			renderTexture.name = "CustomiseHeroRenderTexture";
		} else {
			renderTexture.Release();
			renderTexture.width = (int) bounds.width;
			renderTexture.height = (int) bounds.height;
			renderTexture.Create();
		}


		if(customiseHeroCamera == null) {
			customiseHeroCamera = customiseHeroInstance.transform.Find("CameraTether/Camera").gameObject.GetComponent<Camera>();
		}
		// targetTexture makes the camera draw into the texture rather than the screen; ResetAspect
		// then matches the camera's aspect to that texture.
		customiseHeroCamera.enabled = true;
		customiseHeroCamera.targetTexture = renderTexture;
		customiseHeroCamera.ResetAspect();

		//enable light sources
		lightSources = customiseHeroInstance.GetComponentsInChildren<Light>();
		foreach(Light l in lightSources) {
			l.enabled = true;
		}

		// The same texture is given to the panel's image asset and to its mono object before
		// CheckForImageData runs.
		renderPanelObj.SetImageAsset(renderTexture);
		renderPanelObj.monoObject.image = renderTexture;
		renderPanelObj.CheckForImageData();

		bounds = weaponPreviewPanel.screenBounds;
        if (weaponPreviewRenderTexture == null)
        {
            weaponPreviewRenderTexture = new RenderTexture((int)bounds.width, (int)bounds.height, 1);
			weaponPreviewRenderTexture.name = "WeaponPreviewRenderTexture";
        }
		else 
		{
            weaponPreviewRenderTexture.Release();
			weaponPreviewRenderTexture.width = (int)bounds.width;
			weaponPreviewRenderTexture.height = (int)bounds.height;
			weaponPreviewRenderTexture.Create();
		
			//this method of updating the camera needs to happen after the texture has been updated
			TestFireManager.Instance.testFireCamera.ResetAspect();
		}
		
		// The test-fire camera is re-read on every show and re-targeted, whether the texture was
		// just created or resized.
		testFireCamera = TestFireManager.Instance.testFireCamera;

		testFireCamera.targetTexture = weaponPreviewRenderTexture;
		testFireCamera.ResetAspect(); 
		weaponPreviewPanel.SetImageAsset(weaponPreviewRenderTexture);
        weaponPreviewPanel.monoObject.image = weaponPreviewRenderTexture;
        weaponPreviewPanel.CheckForImageData();

		// Armour is the default mode on every show; this call also redraws the labels and sets the
		// XP bar.
		OnArmourPressed();


		rankIconManager.displayRankIconForLevel(Facades<PlayerDataFacade>.Instance.coreLevel);

		// At most one code button shows, depending on sign-in state; in demo mode both are hidden.
		enterCodeButtonManager.enableDisable(!GameFacade.IS_DEMO_MODE && Facades<BrainUserAccountFacade>.Instance.isSignedIn);
		enterCodeDisabledButtonManager.enableDisable(!GameFacade.IS_DEMO_MODE && !Facades<BrainUserAccountFacade>.Instance.isSignedIn);
		playButton.enableDisable(true);


		buttonPressDelay = BUTTON_PRESS_DELAY;
	}

	/// <summary>
	/// Runs its teardown only when the screen is initialised and visible. It blacks out the price
	/// bar, stops test-fire viewing, clears the armour stage, turns off lights and camera, and
	/// saves. The static render textures are kept for the next show.
	/// </summary>
	protected override void onHide() {

		if(!isInitialised || !isVisible) {
			return;
		}

		Texture2D bgBlackTexture = Resources.Load(BLACK_TEXTURE_RESOURCES_LOCATION) as Texture2D;
		changeGUIObjectTexture(redShopBar, bgBlackTexture);

		if(TestFireManager.Instance != null) {
			TestFireManager.Instance.IsBeingViewed = false;
		}
		if(customiseHeroInstance != null) {
			ArmourViewManager.Instance.clearAllArmours();
			//disable light sources
			lightSources = customiseHeroInstance.GetComponentsInChildren<Light>();
			foreach(Light l in lightSources) {
				l.enabled = false;
			}
		}
 
		if(customiseHeroCamera != null) {
			customiseHeroCamera.enabled = false;
		}
		
		// The game is saved on every hide that passes the guard, which persists purchases and
		// equips made here.
		Facades<BrainUserAccountFacade>.Instance.SaveGame();
	}

	#endregion
		
	#region Switching Functions

	#region Switch Weapon Slots
	/// <summary>
	/// Enters weapon mode for slot 0 on display row 1; its own button is disabled to mark the
	/// selection. changeSlot must come before refreshWeapon and setWeaponTextFields, because both
	/// read the current slot.
	/// </summary>
	public void OnWeaponOnePressed() {
		if(buttonPressDelay > 0) {
			return;
		}

		if(Debug.isDebugBuild) {
			Debug.Log("Weapon One Pressed");
		}
		armourButtonManager.enableDisable(true);
		weaponOneButtonManager.enableDisable(false);
		weaponTwoButtonManager.enableDisable(true);

		weaponPressed();

		if(ArmourViewManager.Instance != null) {
			ArmourViewManager.Instance.changeSlot(0);
			ArmourViewManager.Instance.setDisplayRow(1);
		}

		TestFireManager.Instance.refreshWeapon();
		setWeaponTextFields(ArmourViewManager.Instance.CurrentWeaponIndex);

		buttonPressDelay = BUTTON_PRESS_DELAY;
	}

	/// <summary>
	/// In demo mode it shows the coming-soon popup and returns without starting the delay;
	/// otherwise it only starts the delay and logs in debug builds.
	/// </summary>
	public void OnEnterCodeDisabledPressed() {
		if(buttonPressDelay > 0) {
			return;
		}

		if(GameFacade.IS_DEMO_MODE) {
			ScreenManagerQuestionPopUp.setNextPopUpType(QuestionPopUpType.COMING_SOON);
			Facades<FlowFacade>.Instance.FollowLink("QuestionPopUp");
			return;
		}

		buttonPressDelay = BUTTON_PRESS_DELAY;

		if(Debug.isDebugBuild) {
			Debug.Log("Deploy Login Window. ( Not yet implimented )");
		}
	}

	/// <summary>
	/// Mirror of OnWeaponOnePressed for slot 1 on display row 2.
	/// </summary>
	public void OnWeaponTwoPressed() {
		if(buttonPressDelay > 0) {
			return;
		}

		if(Debug.isDebugBuild) {
			Debug.Log("Weapon Two Pressed");
		}
		armourButtonManager.enableDisable(true);
		weaponOneButtonManager.enableDisable(true);
		weaponTwoButtonManager.enableDisable(false);

		weaponPressed();

		if(ArmourViewManager.Instance != null) {
			ArmourViewManager.Instance.changeSlot(1);
			ArmourViewManager.Instance.setDisplayRow(2);
		}

		TestFireManager.Instance.refreshWeapon();
		setWeaponTextFields(ArmourViewManager.Instance.CurrentWeaponIndex);

		buttonPressDelay = BUTTON_PRESS_DELAY;
	}
	#endregion

	#region Switch Types

	/// <summary>
	/// Switches the visible widgets to weapon mode and turns on test-fire viewing. It does not
	/// redraw the labels; callers do that after choosing a slot.
	/// </summary>
	private void weaponPressed() {
		isArmourSelect = false;

		armourBackgroundVisibilityObj.isVisible = false;
		armourArmour.enableDisable(false);
		armourPower.enableDisable(false);
		armourSpeed.enableDisable(false);

		playerLevelVisibilityObj.isVisible = false;
		charStatsPanel.isVisible = false;
		weaponDisplayPanel.isVisible = true;

		weaponFiringSpeedStatIcon.isVisible = true;
		weaponPowerStatIcon.isVisible = true;

		armourIconVisibilityObj.isVisible = false;
		powerIconVisibilityObj.isVisible = false;
		speedIconVisibilityObj.isVisible = false;
		lvlTextVisibilityObj.isVisible = false;

		armourResistanceDisplayManager.hide();

		armourButtonManager.enableDisable(true);

		weaponBackgroundVisibilityObj.isVisible = true;
		weaponPower.enableDisable(true);
		weaponSpeed.enableDisable(true);

		//change the 3d stage
		if(ArmourViewManager.Instance != null) {
			ArmourViewManager.Instance.refreshArmours();
		}

		if(TestFireManager.Instance != null) {
			TestFireManager.Instance.IsBeingViewed = true;
		}
	}

	/// <summary>
	/// Unlike most handlers it has no press-delay check, so it runs whenever called, including from
	/// onShow. It switches to armour mode, resets displayLevel, redraws the labels and sets the XP
	/// bar.
	/// </summary>
	public void OnArmourPressed() {
		if(Debug.isDebugBuild) {
			Debug.Log("Armour Pressed");
		}

		isArmourSelect = true;

		armourButtonManager.enableDisable(false);

		weaponBackgroundVisibilityObj.isVisible = false;

		weaponFiringSpeedStatIcon.isVisible = false;
		weaponPowerStatIcon.isVisible = false;

		weaponPower.enableDisable(false);
		weaponSpeed.enableDisable(false);

		playerLevelVisibilityObj.isVisible = true;
		charStatsPanel.isVisible = true;

		weaponEffectDisplayManager.hide();
		weaponDisplayPanel.isVisible = false;

		armourIconVisibilityObj.isVisible = true;
		powerIconVisibilityObj.isVisible = true;
		speedIconVisibilityObj.isVisible = true;
		lvlTextVisibilityObj.isVisible = true;

		//slot control
		armourButtonManager.enableDisable(false);
		weaponOneButtonManager.enableDisable(true);
		weaponTwoButtonManager.enableDisable(true);

		armourBackgroundVisibilityObj.isVisible = true;
		armourArmour.enableDisable(true);
		armourPower.enableDisable(true);
		armourSpeed.enableDisable(true);

		//seperate out the displayRank to display currentRank
		displayLevel = Facades<PlayerDataFacade>.Instance.coreLevel;
		rankIconManager.displayRankIconForLevel(displayLevel);

		//change the 3d stage
		if(TestFireManager.Instance != null) {
			TestFireManager.Instance.IsBeingViewed = false;
		}

		// Row 0 is the armour row; the weapon slots use rows 1 and 2.
		ArmourViewManager.Instance.refreshArmours();
		ArmourViewManager.Instance.setDisplayRow(0);
		setArmourTextFields(ArmourViewManager.Instance.CurrentArmourIndex);

		// The bar is sized directly from progress; for example, progress 0.4 with a full height of
		// 200 gives 80.
		xpBarElement.height = Facades<PlayerDataFacade>.Instance.getProgressToNextExperienceLevelAsDecimal() * xpBarHeight;

		buttonPressDelay = BUTTON_PRESS_DELAY;
	}
	#endregion

	/// <summary>
	/// Before leaving through the "Locked" link, it opens the upgrade screen on the armour or
	/// weapon pack that matches the current mode.
	/// </summary>
	public void OnLockedPressed() {
		if(buttonPressDelay > 0) {
			return;
		}

		//set the upgrade page to the correct selection
		ScreenManagerUpgradeScreen.Instance.setCurrentPage(isArmourSelect ? UpgradePages.P_ARMOUR_PACK_ONE : UpgradePages.P_WEAPON_PACK_ONE);

		//navigate away to the link
		Facades<FlowFacade>.Instance.FollowLink("Locked");

		buttonPressDelay = BUTTON_PRESS_DELAY;
	}

	/// <summary>
	/// Has no press-delay check; it calls the base release handler, then follows the "Back" link.
	/// </summary>
	public void OnBackPressed() {
		OnBackButtonRelease();

		Facades<FlowFacade>.Instance.FollowLink("Back");
	}

	public void OnPlayPressed(){
		OnNavigateButtonRelease();
		Facades<FlowFacade>.Instance.FollowLink("Play");
	}
	#endregion

	#region Update

	/// <summary>
	/// Per-frame work: retry a deferred show, count down the press delay, route directional input
	/// through the same guarded handlers, and animate the XP bar in armour mode.
	/// </summary>
	protected override void updateScreen() {

		// Returns after the retry check, so while the show is pending the delay does not count
		// down and no input is handled.
		if(doDelayShow == true) {
			if(ArmourViewManager.Instance != null) {
				doDelayShow = false;
				onShow();
			}
			return;
		}

		// The delay may end slightly below zero; handlers only test for greater than zero, so that
		// is harmless.
		if(buttonPressDelay > 0) {
			buttonPressDelay -= Time.deltaTime;
		}

		if(Facades<UserInputFacade>.Instance != null) {
            if(Facades<UserInputFacade>.Instance.leftPressed){
				OnLeftPressed();
			}

            if(Facades<UserInputFacade>.Instance.rightPressed){
                OnRightPressed();
            }
		}

		// When displayLevel has caught up, the ratio rises only until it reaches the current
		// progress, overshooting by at most one frame's step; for example, progress 0.3 from 0
		// takes about 0.45 seconds.
		if(isArmourSelect == true) {
			if(displayLevel >= Facades<PlayerDataFacade>.Instance.coreLevel) {
				if(xpBarHeightRatio < Facades<PlayerDataFacade>.Instance.getProgressToNextExperienceLevelAsDecimal()) {
					// XP bar fill: the ratio rises by deltaTime divided by this constant, so a full
					// bar takes 1.5 seconds. Clamp01 keeps the ratio within 0..1 even after a long
					// frame.
					xpBarHeightRatio = Mathf.Clamp01(xpBarHeightRatio + (Time.deltaTime / XP_BOX_TIME_TO_COMPLETELY_FILL));
					xpBarElement.height = xpBarHeightRatio * xpBarHeight;
					xpBarElement.PollImageProperties();
				}

				return;
			}

			// Catch-up phase while displayLevel is below coreLevel: the bar fills completely, then
			// displayLevel rises by one and the ratio returns to 0. The rank and armour labels are
			// then redrawn for that level, so two gained levels take about 3 seconds before the
			// final partial fill.
			xpBarHeightRatio = Mathf.Clamp01(xpBarHeightRatio + (Time.deltaTime / XP_BOX_TIME_TO_COMPLETELY_FILL));
			if(xpBarHeightRatio >= 1.0f) {
				displayLevel++;
				xpBarHeightRatio = 0.0f;

				rankIconManager.displayRankIconForLevel(displayLevel);
				setArmourTextFields(ArmourViewManager.Instance.CurrentArmourIndex);
			}
			xpBarElement.height = xpBarHeightRatio * xpBarHeight;
			xpBarElement.PollImageProperties();
		}
	}

	#endregion
}
