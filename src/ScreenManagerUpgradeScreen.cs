/*
 * Drives an in-app upgrade shop with one GUI page per upgrade pack. initialise caches the purchase
 * and restore buttons and starts a coroutine. After 15 seconds the coroutine walks the
 * UpgradePages enum names, builds a page for each handled pack through setScreen, and unlocks any
 * pack whose PlayerPrefs entry under its enum name is "True". Built pages go into pageObjs and
 * their image animators into panelsToSwap, which updateScreen ticks every frame. unlockContent
 * grants game content and records the pack in upgradesOwned. setButtons reads upgradesOwned
 * together with currentPageIdx to show either the live or the disabled purchase button.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class ScreenManagerUpgradeScreen : ScreenManagerBase
{
	#region Consts
	private const float CONNECTION_TIMEOUT = 7f;

	/// <summary>
	/// Points shown on each page's badge by setScreen and paid by completedPurchase: 300 for each
	/// single pack and 1000 for the combo pack.
	/// </summary>
	public const int POINTS_FOR_INDIVIDUAL_PACKS = 300;
	public const int POINTS_FOR_MULTI_PACK = 1000;
	#endregion

	#region members
	private static ScreenManagerUpgradeScreen _instance;

	/// <summary>
	/// Image resource names for the single-image packs. The level pack is absent because setScreen
	/// gives it the levelPackImages slideshow instead, and any other page falls back to an empty
	/// location.
	/// </summary>
	private static Dictionary<UpgradePages, string> panelResourceLoactions = new Dictionary<UpgradePages, string>()
	{
		{ UpgradePages.P_ARMOUR_PACK_ONE, 		"armourPackImg" },
		{ UpgradePages.P_WEAPON_PACK_ONE, 		"weaponsPackImg" },
		{ UpgradePages.P_COMBO_PACK_ONE, 		"allInOnePackImg" },
	};
	

	private static string[] levelPackImages = new string[]
	{
		"levelPack_01",
		"levelPack_02",
		"levelPack_03",
	};

	/// <summary>
	/// Index of the visible page. It is used as an index into pageObjs and also, cast to
	/// UpgradePages, as that page's enum value, so page order must follow the enum's numeric order.
	/// </summary>
	private int currentPageIdx = 0;
	/// <summary>
	/// Packs unlocked so far. unlockContent adds each page at most once, and setButtons reads the
	/// list to decide whether a purchase is still needed.
	/// </summary>
	private List<UpgradePages> upgradesOwned = new List<UpgradePages>();
	private List<PanelSwapper> panelsToSwap = new List<PanelSwapper>();
	private List<GUIEd_Object> pageObjs = new List<GUIEd_Object>();
	private GUIEd_Object purchaseButton = null;
	private GUIEd_Object disabledPurchaseButton = null;
	private GUIEd_Object disabledPurchaseButtonLabel = null;
	private GUIEd_Object restoreButton = null;
	/// <summary>
	/// Product ids that setScreen has already built, so a second call for the same id returns
	/// without touching the GUI.
	/// </summary>
	private List<string> _productIDs = new List<string>();

	public static ScreenManagerUpgradeScreen Instance
	{
		get
		{
			return _instance;
		}
	}
    #endregion

    #region Variables
	/// <summary>
	/// Stays false until populateProductInfo has built every page, which is at least 15 seconds
	/// after initialise.
	/// </summary>
	private bool hasGotProductData = false;

	public bool HasGotProductData
	{
		get
		{
			return hasGotProductData;
		}
	}

    #endregion

    #region Inherited

	protected override void initialise()
	{
		_instance = this;

		purchaseButton = _screen.GetGUIObject("PurchaseButton");
		disabledPurchaseButton = _screen.GetGUIObject("PurchaseButtonDisabled");
		disabledPurchaseButtonLabel = _screen.GetGUIObject("PurchaseButtonDisabled/btnLbl");
		restoreButton = _screen.GetGUIObject("RestoreButton");

		StartCoroutine(fetchProductInfo());
	}

	/// <summary>
	/// Waits 15 seconds of scaled game time before building pages. Until then pageObjs and
	/// panelsToSwap are empty.
	/// </summary>
	private IEnumerator fetchProductInfo()
	{
		yield return new WaitForSeconds(15);

		populateProductInfo();
		
	}

	/// <summary>
	/// Enum.GetNames returns names in value order, so pages are appended in the order of their
	/// UpgradePages values. Names without a case, such as P_BREAKOUT_VILLAINS, get no page but can
	/// still be unlocked from PlayerPrefs.
	/// </summary>
	private void populateProductInfo()
	{
		foreach(string upgradePageEnumVal in System.Enum.GetNames(typeof(UpgradePages)))
		{
			UpgradePages upgradePageEnum = (UpgradePages)(int)System.Enum.Parse(typeof(UpgradePages), upgradePageEnumVal);

			switch(upgradePageEnum)
			{
				case UpgradePages.P_COMBO_PACK_ONE:
					// The enum name doubles as product id and title. The combo page passes no
					// description because setScreen fills its three rows itself.
					setScreen(upgradePageEnumVal, upgradePageEnumVal, string.Empty, "1.38", "GBP");
					break;
				case UpgradePages.P_ARMOUR_PACK_ONE:
					setScreen(upgradePageEnumVal, upgradePageEnumVal, Facades<LocalisationFacade>.Instance.GetString("Upgrade/Page04Upgrade3"), "0.69", "GBP");
					break;
				case UpgradePages.P_WEAPON_PACK_ONE:
					setScreen(upgradePageEnumVal, upgradePageEnumVal, Facades<LocalisationFacade>.Instance.GetString("Upgrade/Page04Upgrade1"), "0.69", "GBP");
					break;
				case UpgradePages.P_LEVEL_PACK_ONE:
					setScreen(upgradePageEnumVal, upgradePageEnumVal, Facades<LocalisationFacade>.Instance.GetString("Upgrade/Page04Upgrade2"), "0.69", "GBP");
					break;
			}

			// if the user has an iap token containing the product id, unlock its contents
			if(PlayerPrefs.HasKey(upgradePageEnumVal) && PlayerPrefs.GetString(upgradePageEnumVal) == "True")
			{
				unlockContent(upgradePageEnumVal);
			}
		}

		hasGotProductData = true;
	}

	/// <summary>
	/// Fills the GUI page whose name is productIdentifier. That id must also be an UpgradePages
	/// name, since Enum.Parse throws ArgumentException otherwise.
	/// </summary>
	private void setScreen(string productIdentifier, string title, string description, string price, string currencyCode = "")
	{
		if( _productIDs.Contains(productIdentifier) )
		{
			return;
		}
		_productIDs.Add(productIdentifier);
		Debug.Log("UpgradeScreen: Product found! " + 
			"ID [" + productIdentifier + "], " +
			"Title [" + title + "], " + 
			"Description [" + description + "], " + 
			"Currency Code [" + currencyCode + "], " + 
			"Price [" + price + "]"
			);

		// The price gets the currency code as a prefix only when one was given, e.g. "GBP 0.69"
		// rather than just "0.69".
		bool hasCurrencyCode = !string.IsNullOrEmpty(currencyCode);
		
		GUIEd_Object pageObj = _screen.GetGUIObject(productIdentifier);
		
		GUIEd_Object titleObj = pageObj.GetGUIObject("backdrop/panelTitle/titleLbl");
		GUIEd_Object pointsObj = pageObj.GetGUIObject("backdrop/mainPanel/bonusPointsCircle/pointLbl");
		GUIEd_Object buttonObj = pageObj.GetGUIObject("backdrop/panelTitle/priceLbl");

		titleObj.textid = title;

		UpgradePages upgradePageEnum = (UpgradePages)(int)System.Enum.Parse(typeof(UpgradePages), productIdentifier);

		// Each page gets its own swapper keyed by its enum value. updatePages passes
		// currentPageIdx to every swapper's refresh when the page changes.
		PanelSwapper panelSwapper = new PanelSwapper();
		panelSwapper.panelSwapperId = (int)upgradePageEnum;
		panelSwapper.blankResourceLocation = BLACK_TEXTURE_RESOURCES_LOCATION;
		
		// The level pack cycles levelPackImages across two looper panels, while the other packs
		// swap a single packImg panel to their one image.
		if(upgradePageEnum != UpgradePages.P_LEVEL_PACK_ONE)
		{
			panelSwapper.panel = pageObj.GetGUIObject("backdrop/mainPanel/packImg");
			panelSwapper.resourceLocation = panelResourceLoactions.ContainsKey(upgradePageEnum) ? panelResourceLoactions[upgradePageEnum] : string.Empty;
		}
		else
		{
			panelSwapper.panel = pageObj.GetGUIObject("backdrop/mainPanel/packImg/imageLooperOne");
			panelSwapper.secondaryPanel = pageObj.GetGUIObject("backdrop/mainPanel/packImg/imageLooperTwo");
			panelSwapper.slideshowResourceLocations = levelPackImages;
		}

		panelsToSwap.Add(panelSwapper);
		
		switch(upgradePageEnum)
		{
			case UpgradePages.P_COMBO_PACK_ONE:
			
				GUIEd_Object combo1Amount = pageObj.GetGUIObject( "backdrop/mainPanel/packImg/combo1_Amount" );
				GUIEd_Object combo1Desc = pageObj.GetGUIObject( "backdrop/mainPanel/packImg/combo1_Desc" );
				GUIEd_Object combo2Amount = pageObj.GetGUIObject( "backdrop/mainPanel/packImg/combo2_Amount" );
				GUIEd_Object combo2Desc = pageObj.GetGUIObject( "backdrop/mainPanel/packImg/combo2_Desc" );
				GUIEd_Object combo3Amount = pageObj.GetGUIObject( "backdrop/mainPanel/packImg/combo3_Amount" );
				GUIEd_Object combo3Desc = pageObj.GetGUIObject( "backdrop/mainPanel/packImg/combo3_Desc" );

				// Rows show the weapon and armour counts of category index 2, the same categories
				// unlockContent opens for this pack. The middle row is fixed at 3.
				combo1Amount.textid = Facades<WeaponFacade>.Instance.getNumWeaponsInCategory( Weapon.WEAPON_CATEGORY_STRINGS[2]).ToString();
				combo2Amount.textid = "3";
				combo3Amount.textid = Facades<ArmourFacade>.Instance.getNumArmoursInCategory( Armour.ARMOUR_CATEGORY_STRINGS[2] ).ToString();

				combo1Amount.PollTextProperties();
				combo2Amount.PollTextProperties();
				combo3Amount.PollTextProperties();

				combo1Desc.textid = Facades<LocalisationFacade>.Instance.GetString("Upgrade/Page04Upgrade1");
				combo2Desc.textid = Facades<LocalisationFacade>.Instance.GetString("Upgrade/Page04Upgrade2");
				combo3Desc.textid = Facades<LocalisationFacade>.Instance.GetString("Upgrade/Page04Upgrade3");

				combo1Desc.PollTextProperties();
				combo2Desc.PollTextProperties();
				combo3Desc.PollTextProperties();

				// The localised title's "[X]" placeholder receives the price, e.g. "GBP 1.38".
				buttonObj.textid = Facades<LocalisationFacade>.Instance.GetString("Upgrade/Page04Title").Replace("[X]", (hasCurrencyCode) ? currencyCode+" "+price :  price);
				pointsObj.textid = POINTS_FOR_MULTI_PACK.ToString();
				
				break;

			default:
				GUIEd_Object upgradeName = pageObj.GetGUIObject( "backdrop/mainPanel/packImg/upgradeName" );
				upgradeName.textid = description;
				upgradeName.PollTextProperties();

				buttonObj.textid = (hasCurrencyCode) ? currencyCode+" "+price :  price;
				pointsObj.textid = POINTS_FOR_INDIVIDUAL_PACKS.ToString();
				break;
		}

		pointsObj.PollTextProperties();
		buttonObj.PollTextProperties();
		titleObj.PollTextProperties();

		// Added last, so a page becomes navigable only once fully set up. Its position here must
		// match its enum value for setButtons.
		pageObjs.Add(pageObj);
	}

	/// <summary>
	/// Ticks every registered swapper each frame so the pack images keep animating. Nothing runs
	/// before the coroutine has built pages.
	/// </summary>
	protected override void updateScreen()
	{
		if(panelsToSwap == null || panelsToSwap.Count == 0)
		{
			return;
		}

		foreach( PanelSwapper panelSwapper in panelsToSwap )
		{
			panelSwapper.update();
		}
	}

	protected override void onShow()
	{
		updatePages();

		disabledPurchaseButtonLabel.textid = Facades<LocalisationFacade>.Instance.GetString("Achievement/Completed");
	}

	/// <summary>
	/// Picks which purchase button to show for the current page. The restore button is hidden on
	/// every call.
	/// </summary>
	private void setButtons()
	{
		restoreButton.isActive = false;

		UpgradePages upgradePage = (UpgradePages)currentPageIdx;
		bool purchaseRequired = !upgradesOwned.Contains(upgradePage);

		// Owning the combo pack counts as owning each single pack it contains.
		if(upgradePage == UpgradePages.P_ARMOUR_PACK_ONE || upgradePage == UpgradePages.P_LEVEL_PACK_ONE || upgradePage == UpgradePages.P_WEAPON_PACK_ONE)
		{
			if( upgradesOwned.Contains(UpgradePages.P_COMBO_PACK_ONE)  )
			{
				purchaseRequired = false;
			}
		}

		// Owning the armour, level and weapon packs together counts as owning the combo. For
		// example, owning ARMOUR and WEAPON still requires the combo purchase, and adding LEVEL
		// hides it.
		if( upgradePage == UpgradePages.P_COMBO_PACK_ONE )
		{
			if( upgradesOwned.Contains(UpgradePages.P_ARMOUR_PACK_ONE) && 
				upgradesOwned.Contains(UpgradePages.P_LEVEL_PACK_ONE)  && 
				upgradesOwned.Contains(UpgradePages.P_WEAPON_PACK_ONE)
				)
			{
				purchaseRequired = false;
			}
		}

		purchaseButton.isActive = purchaseRequired;
		disabledPurchaseButton.isActive = !purchaseRequired;
	}

	void OnRefresh()
	{
		onShow();
	}
	#endregion

	public void setCurrentPage(UpgradePages upgradePage)
	{
		currentPageIdx = (int)upgradePage;
	}

	public void setCurrentPage(int currentPageIdx)
	{
		this.currentPageIdx = currentPageIdx;
	}

	public void OnRightPressed()
	{
		// Wraps forward: with 4 pages, index 3 becomes 0.
		currentPageIdx = (currentPageIdx + 1) % pageObjs.Count;
		updatePages();
	}

	public void OnLeftPressed()
	{
		// Wraps backward: index 0 becomes the last page.
		currentPageIdx = (currentPageIdx == 0) ? pageObjs.Count - 1 : currentPageIdx - 1;
		updatePages();
	}

	/// <summary>
	/// Only the page at currentPageIdx is active. The swappers and buttons are refreshed afterwards
	/// so they match the new index.
	/// </summary>
	private void updatePages()
	{
		for(int i=0;i<pageObjs.Count;i ++)
		{
			pageObjs[i].isActive = (i == currentPageIdx);
		}

		foreach( PanelSwapper panelSwapper in panelsToSwap )
		{
			panelSwapper.refresh(currentPageIdx);
		}

		setButtons();
	}

	public void OnBackPressed()
	{
		Facades<FlowFacade>.Instance.FollowLink("Back");
	}

	public void OnPerchasePressed()
	{
		UpgradePages upgradePage = (UpgradePages)currentPageIdx;
	}

	public void OnRestorePressed()
	{
	}

	/// <summary>
	/// Unlocks first, then pays the pack's bonus points and fades the screen in. productIdentifier
	/// must be an UpgradePages name.
	/// </summary>
	private void completedPurchase(string productIdentifier)
	{
		unlockContent(productIdentifier);

		UpgradePages upgradePageEnum = (UpgradePages)(int)System.Enum.Parse(typeof(UpgradePages), productIdentifier);

		switch(upgradePageEnum)
		{
			case UpgradePages.P_COMBO_PACK_ONE:
				Debug.Log("UpgradeScreen: Gifting player ["+POINTS_FOR_MULTI_PACK+"] points.");
				Facades<PlayerDataFacade>.Instance.changeCurrency(POINTS_FOR_MULTI_PACK);
				break;
			default:
			
				Debug.Log("UpgradeScreen: Gifting player ["+POINTS_FOR_INDIVIDUAL_PACKS+"] points.");
				Facades<PlayerDataFacade>.Instance.changeCurrency(POINTS_FOR_INDIVIDUAL_PACKS);
				break;
		}
		Debug.Log("UpgradeScreen: Purchase complete.");

		showFadeIn();
	}

	/// <summary>
	/// Unlocks each id in array order. Every entry must be an UpgradePages name.
	/// </summary>
	private void unlockContent(string[] productIds)
	{
		foreach(string productId in productIds)
		{
			unlockContent(productId);
		}
	}

	/// <summary>
	/// Grants content per pack, where the combo grants what the armour, weapon and level packs
	/// grant together. A name that is not an UpgradePages value throws in Enum.Parse.
	/// </summary>
	private void unlockContent(string productId)
	{
		Debug.Log("UpgradeScreen: Unlocking content for product ID [" + productId + "]");

		UpgradePages page = (UpgradePages)(int)System.Enum.Parse(typeof(UpgradePages), productId);

		switch(page)
		{
			// this tapped comboo pack gifts armour, weapons and levels
			case UpgradePages.P_COMBO_PACK_ONE:
				Facades<PlayerDataFacade>.Instance.unlockArmourCategory(Armour.ARMOUR_CATEGORY_STRINGS[2]);
				Facades<PlayerDataFacade>.Instance.unlockWeaponCategory(Weapon.WEAPON_CATEGORY_STRINGS[2]);
				Facades<PlayerDataFacade>.Instance.unlockLevelCategory("levelPackOne");
				Facades<ExpendableItemFacade>.Instance.addBounusExpendableItems();
				PickupManager.Instance.addSpecialPickups();
				break;
			// this upgrade tapped pack gifts armour
			case UpgradePages.P_ARMOUR_PACK_ONE:
				Facades<PlayerDataFacade>.Instance.unlockArmourCategory(Armour.ARMOUR_CATEGORY_STRINGS[2]);
				break;
			// this upgrade tapped pack gifts weapons
			case UpgradePages.P_WEAPON_PACK_ONE:
				Facades<PlayerDataFacade>.Instance.unlockWeaponCategory(Weapon.WEAPON_CATEGORY_STRINGS[2]);
				break;
			// this upgrade tapped pack gifts levels
			case UpgradePages.P_LEVEL_PACK_ONE:
				Facades<PlayerDataFacade>.Instance.unlockLevelCategory("levelPackOne");
				Facades<ExpendableItemFacade>.Instance.addBounusExpendableItems();
				PickupManager.Instance.addSpecialPickups();
				break;
			case UpgradePages.P_BREAKOUT_VILLAINS:
				AllyManager.Instance.unlockBreakoutVillainAllies();
				Facades<PlayerDataFacade>.Instance.unlockArmourCategory(Armour.ARMOUR_CATEGORY_STRINGS[12]);
				Facades<PlayerDataFacade>.Instance.unlockWeaponCategory(Weapon.WEAPON_CATEGORY_STRINGS[12]);
				break;
		}

		// flag this product as being owned and refresh the buttons
		if( !upgradesOwned.Contains(page) )
		{
			// The switch above runs on every call, but the page is recorded, and the buttons
			// refreshed, only the first time.
			upgradesOwned.Add(page);
			setButtons();
		}
	}

}
