/*
 * Controls the game menu screen, which overlays a separate 3D scene reached through
 * GameMenu.Instance. Showing it turns on that scene's camera, sets the shop and sidekick incentive
 * flags and starts ShowHeroes. ShowHeroes activates the scene, lights it and spawns the player's
 * armour model with its weapon and a following shadow. It then shows the ally model, if there is
 * one, at the PositionTwo point. If the scene is not loaded when shown, onShow sets doDelayShow
 * and updateScreen retries it each frame until the scene exists. Hiding disables the camera and
 * lights, destroys both models and deactivates the scene.
 */
using System.Collections;
using UnityEngine;

public class ScreenManagerGameMenu : ScreenManagerBase {

    /// <summary>
    /// Keys recorded when the matching button is pressed; until then the incentive pop-up keeps
    /// showing for that button.
    /// </summary>
    private static string CLICK_INCENTIVE_SIDEKICK = "GameMenuSidekickeButton";
    private static string CLICK_INCENTIVE_SHOP = "GameMenuShopButton";

    public GameObject shadowPrefab;
	public GameObject gameMenuPrefab;
	private Camera gameMenuCamera;
	private Light[] lightSources;

    private GameObject playerShadowInstance;
    private GameObject allyShadowInstance;
    private GameObject playerHDInstance;
	private GameObject playerAllyHDInstance;
	private GameObject gameMenuInstance;
	
	private RankIconManager playerRankIcon;
	private RankIconManager sidekickRankIcon;
	private GUIEd_Object backBtnObj;
	private GUIEd_Object playerNameTextObj;
	private GUIEd_Object allyNameTextObj;

	private TopBarManager topBarManager;

	/// <summary>
	/// True while a show is waiting for the 3D menu scene to load.
	/// </summary>
	private bool doDelayShow;
	
	protected override void initialise() {

		if (Debug.isDebugBuild) {
			Debug.Log("GameMenu: Initialised.");
		}
		
		playerRankIcon = new RankIconManager(_screen.GetGUIObject("backgroundPanel/innerPolyShape/playerRankShield"));
		sidekickRankIcon = new RankIconManager(_screen.GetGUIObject("backgroundPanel/innerPolyShape/wingmanRankShield"));
		allyNameTextObj = _screen.GetGUIObject("backgroundPanel/innerPolyShape/wingmanNameLbl");
		playerNameTextObj = _screen.GetGUIObject("backgroundPanel/innerPolyShape/playerNameLbl");
		backBtnObj = _screen.GetGUIObject("BackButton");
		topBarManager = new TopBarManager(_screen.GetGUIObject("titleBar"));
		
		// The 3D menu scene may not be loaded yet; onShow then looks the camera up once it is.
		if (GameMenu.Instance != null) {
			gameMenuInstance = GameMenu.Instance.gameObject;
			gameMenuCamera = gameMenuInstance.transform.Find("Camera").gameObject.camera;
			gameMenuCamera.enabled = false;
			lightSources = GameMenu.Instance.gameObject.GetComponentsInChildren<Light>();
			foreach (Light light in lightSources) {
				light.enabled = false;
			}
		}
		
		base.initialise();
    }
    
	protected override void onShow() {
		if (GameMenu.Instance == null) {
			doDelayShow = true;
			return;
		}

		doDelayShow = false;

		if (Debug.isDebugBuild) {
			Debug.Log("GameMenu: Shown.");
		}
		
		backBtnObj.isActive = !GameFacade.IS_DEMO_MODE;

		if (!gameMenuCamera) {
			gameMenuInstance = GameMenu.Instance.gameObject;
			gameMenuCamera = gameMenuInstance.transform.Find("Camera").gameObject.camera;
			gameMenuCamera.enabled = false;
		}
		
		topBarManager.updateCurrency();

        gameMenuCamera.enabled = true;
        
        // Show the incentives.
        ScreenManagerIncentivePopUp.DO_SHOW_INCENTIVES[2] = !Facades<PlayerDataFacade>.Instance.hasClickedIncentive(CLICK_INCENTIVE_SHOP);
        ScreenManagerIncentivePopUp.DO_SHOW_INCENTIVES[1] = !Facades<PlayerDataFacade>.Instance.hasClickedIncentive(CLICK_INCENTIVE_SIDEKICK);
        ScreenManagerIncentivePopUp.RefreshDisplay();

		StartCoroutine(ShowHeroes());
		
	}

    private void OnRefresh() {
        ScreenManagerIncentivePopUp.RefreshDisplay();
    }
	
	protected override void updateScreen() {
		if (doDelayShow && GameMenu.Instance != null) {
			doDelayShow = false;
			onShow();
		}
	
	}
	
	/// <summary>
	/// Runs as a coroutine so the scene's data can load first; it clears any previous player model
	/// before spawning a new one, so repeated shows do not stack models.
	/// </summary>
	private IEnumerator ShowHeroes()
    {
    	// Wait for screen data to load, then update
    	yield return new WaitForEndOfFrame();

		if (gameMenuInstance == null) {
			gameMenuInstance = GameMenu.Instance.gameObject;
		}
		
		gameMenuInstance.SetActiveRecursively(true);
		lightSources = GameMenu.Instance.gameObject.GetComponentsInChildren<Light>();

		foreach (Light light in lightSources) {
			light.enabled = true;
		}

		// Clear the player
		clearPlayer();

		// Show the Player
		string armourOverride = Facades<PlayerDataFacade>.Instance.getArmourOverride();
		// "NoOverride" is the marker for no override, in which case the player's current armour is
		// used; the weapon below follows the same rule.
		string armour = (armourOverride == "NoOverride") ? Facades<PlayerDataFacade>.Instance.currentArmour : armourOverride;
		ArmourDefinition armourDefinition = Facades<ArmourFacade>.Instance.GetArmour(armour);
        
        playerHDInstance = armourDefinition.getHDInstance(gameMenuInstance.transform.position, gameMenuInstance.transform.rotation);
		// An ObjectPositionOffset component, when present, shifts the model from the menu origin.
		ObjectPositionOffset opo = playerHDInstance.GetComponent<ObjectPositionOffset>();
        if (opo != null) {
            playerHDInstance.transform.position += opo.offset;
        }

		// Remove the shadow from the player
		ObjectPositionManager.removeShadow(playerHDInstance);
		playerShadowInstance = PrefabSpawner.Spawn(shadowPrefab, playerHDInstance.transform.position, playerHDInstance.transform.rotation);
		playerShadowInstance.transform.parent = playerHDInstance.transform;
		ShadowFollow shadowFollow = playerShadowInstance.GetComponent<ShadowFollow>();
		shadowFollow.transformToFollow = playerHDInstance.transform.Find("root/waist");
		shadowFollow.heightMarkTransform =  playerHDInstance.transform;
        if (opo != null) {
            // The shadow's offset is the negative of the model offset, cancelling that shift for
            // the shadow.
            shadowFollow.offset = -opo.offset;
        } else {
            shadowFollow.offset = Vector3.zero;
        }

		// Add a weapon
		string weaponOverride = Facades<PlayerDataFacade>.Instance.getWeaponOverride();
		string weapon = (weaponOverride == "NoOverride") ? Facades<PlayerDataFacade>.Instance.currentWeaponOne : weaponOverride;
		setWeapon(weapon, playerHDInstance);
        yield return new WaitForEndOfFrame();

		// Clear the Ally
		clearAlly();

		// Update the Player icons
		playerRankIcon.displayRankIconForLevel(Facades<PlayerDataFacade>.Instance.coreLevel);
		if (Facades<BrainUserAccountFacade>.Instance.isSignedIn) {
			playerNameTextObj.textid = Facades<BrainUserAccountFacade>.Instance.playerName;
		} else {
			playerNameTextObj.textid = "Player";
		}
		playerNameTextObj.PollTextProperties();

		// Show the Ally
		string allyName = Facades<PlayerDataFacade>.Instance.currentAllyName;
		
		// Without an ally there is nothing more to show.
		if (allyName == "NoAlly") {
			yield break;
		}
		
		AllyDefinition playerAlly = AllyManager.Instance.GetAlly(allyName);
		
		// Update the Ally icons
		sidekickRankIcon.displayRankIconForLevel(playerAlly.allyLevel);
		allyNameTextObj.textid = playerAlly.allyName;
		allyNameTextObj.PollTextProperties();
		
		// Find the second position
		Transform secondPoint = null;
		// Takes the first direct child named PositionTwo as the ally's spawn point.
		for (int ii = 0; ii < gameMenuInstance.transform.childCount; ii++) {
			Transform child = gameMenuInstance.transform.GetChild(ii);
			if (child.gameObject.name == "PositionTwo") {
				secondPoint = child;
				break;
			}
		}
		playerAllyHDInstance = playerAlly.InstantiateHDPrefab(secondPoint.position, secondPoint.rotation, true);
		
		// Remove the shadow from the ally
		ObjectPositionManager.removeShadow(playerAllyHDInstance);
		allyShadowInstance = PrefabSpawner.Spawn(shadowPrefab, playerAllyHDInstance.transform.position, playerAllyHDInstance.transform.rotation);
		allyShadowInstance.transform.parent = playerAllyHDInstance.transform;
		ShadowFollow allyShadowFollow = allyShadowInstance.GetComponent<ShadowFollow>();
		allyShadowFollow.transformToFollow = playerAllyHDInstance.transform.Find("root/waist");
		allyShadowFollow.heightMarkTransform =  playerAllyHDInstance.transform;

		AnimationState shopIdle = playerAllyHDInstance.animation["shop_idle"];
		// Starts the ally's idle loop at a random point between 25% and 75% and scales its speed
		// by a random factor from 0.9 to 1.1, e.g. a speed of 1 becomes somewhere in 0.9 to 1.1.
		shopIdle.normalizedTime = 0.25f + UnityEngine.Random.value * 0.5f;
		shopIdle.normalizedSpeed = shopIdle.normalizedSpeed*0.9f + UnityEngine.Random.value * (shopIdle.normalizedSpeed*0.2f);

		// We have done all of the work, yield.
		yield return null;
	}
	
	/// <summary>
	/// Removes whatever weapon the armour model currently holds before attaching the named one.
	/// </summary>
	private void setWeapon(string weaponName, GameObject armour) {
		ObjectPositionManager.removeCurrentWeapon(armour);
		WeaponDefinition weaponDefinition = Facades<WeaponFacade>.Instance.GetWeapon(weaponName);
		ObjectPositionManager.setNewWeapon(weaponDefinition, armour);
	}
	
	protected override void onHide() {
		if (gameMenuCamera != null) {
			gameMenuCamera.enabled = false;
		}
        
		if (GameMenu.Instance) {
			// Lights are fetched again from the scene rather than reusing the cached array, and
			// only when the scene exists.
			lightSources = GameMenu.Instance.gameObject.GetComponentsInChildren<Light>();
			if (lightSources != null) {
				foreach (Light light in lightSources) {
					light.enabled = false;
				}
			}
		}
		
		clearPlayer();
		clearAlly();
		
		if (gameMenuInstance != null) {
			gameMenuInstance.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// Removes the weapon and shadow, then destroys the player model and drops the reference so the
	/// next call returns early.
	/// </summary>
	private void clearPlayer() {
		if (playerHDInstance == null) {
			return;
		}
		
		ObjectPositionManager.removeCurrentWeapon(playerHDInstance);
        ObjectPositionManager.removeShadow(playerHDInstance);
		PrefabSpawner.Destroy(playerHDInstance);
		playerHDInstance = null;
	}

	private void clearAlly() {
		if (playerAllyHDInstance == null) {
			return;
		}
		
		ObjectPositionManager.removeCurrentWeapon(playerAllyHDInstance);
        ObjectPositionManager.removeShadow(playerAllyHDInstance);
		PrefabSpawner.Destroy(playerAllyHDInstance);
		playerAllyHDInstance = null;
	}

	public void OnSidekickButtonPressed() {
		OnNavigateButtonRelease();
        Facades<PlayerDataFacade>.Instance.clickedIncentive(CLICK_INCENTIVE_SIDEKICK);
        Facades<FlowFacade>.Instance.FollowLink("Sidekick");
	}
	
	public void OnShopButtonPressed() {
		OnNavigateButtonRelease();
        Facades<PlayerDataFacade>.Instance.clickedIncentive(CLICK_INCENTIVE_SHOP);
        Facades<FlowFacade>.Instance.FollowLink("Shop");
	}
	
	public void OnBackButtonPressed() {
		OnBackButtonRelease();
        Facades<FlowFacade>.Instance.FollowLink("Back");
	}
	
	public void OnPlayButtonPressed() {
		OnNavigateButtonRelease();
        Facades<FlowFacade>.Instance.FollowLink("Play");
	}
}
