/*
 * Runs the loading screen between menus and levels. A caller first stores the target with
 * setForLevelLoad or setForMenuLoad in static fields. onShow then picks a random hint and, if a
 * target is set, starts a chain of callbacks: load the GameScreens resource group, clear cached
 * prefabs, drop menu objects, unload unused assets and signal the scene loader. Once the level is
 * loaded, the OnLevelLoaded chain warms up player, ally and enemy assets while updateScreen
 * animates the loader's spinner. The screen then either moves on by itself or enables the continue
 * button, depending on whether hints are shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DeepThought;

public class ScreenManagerBuildingScreen : ScreenManagerBase 
{
	public SceneLoader sceneLoader;
	
	/// <summary>
	/// Holds either a level name, or Loading when returning to a menu. It is static so it can be
	/// set by a static call before the screen is shown, and it keeps its value until the next
	/// setter call.
	/// </summary>
	private static string sceneToLoad;
	private static string menuToNavigateTo;
	
	private GUIEd_Object continueButton;
	private GUIEd_Object continueButtonDisabled;
	
	private GUIEd_Object continueButtonLabel;
	private GUIEd_Object continueButtonDisabledLabel;
	
	private GUIEd_Object hintBoxGreen;
	private GUIEd_Object hintBoxBlack;
	private GUIEd_Object hintLabel;

	private int frameIndex;
	private int numFrames;

	/// <summary>
	/// True only between OnLevelLoaded and OnLevelLoadedThree, while updateScreen drives the
	/// spinner.
	/// </summary>
	private bool doTakeOverSpinner;
	private bool doShowHints;
		
	private float delta = 0.04f;
	private float spinnerTimestep = 0.15f;
	private float timeStep = 0.25f;
	
	private List<int> validHints = new List<int>();
	
	public ScreenManagerBuildingScreen() 
	{		
	}
	
	protected override void initialise() 
	{
		// The spinner frame count is read only when the loader, its spinner and its texture pack
		// are all present; otherwise numFrames stays 0.
		if(sceneLoader != null && sceneLoader.loadingSpinner != null && sceneLoader.loadingSpinner.texturePack != null)
		{
			timeStep = spinnerTimestep;
			numFrames = sceneLoader.loadingSpinner.texturePack.GetNames().Length;
			frameIndex = 0;
		}
		hintLabel = _screen.GetGUIObject("NumberLabel");
		hintBoxBlack = _screen.GetGUIObject("panelBlack");
		hintBoxGreen = _screen.GetGUIObject("panelGreen");
		
		continueButton = _screen.GetGUIObject("ContinueButton");
		continueButtonDisabled = _screen.GetGUIObject("ContinueButtonDisabled");
		
		continueButtonLabel = _screen.GetGUIObject("ContinueButtonDisabled/Label");
		continueButtonDisabledLabel = _screen.GetGUIObject("ContinueButtonDisabled/Label");
		
		base.initialise();
	}
	
	protected override void onShow()
    {
		doTakeOverSpinner = false;		
		
		// When the previous flow location is IntroMenu, hints are off and the continue step is
		// skipped.
		doShowHints = Facades<FlowFacade>.Instance.PreviousLocation != "IntroMenu";

		continueButtonLabel.textid = Facades<LocalisationFacade>.Instance.GetString("Pause/Continue");
		continueButtonDisabledLabel.textid = Facades<LocalisationFacade>.Instance.GetString("Pause/Continue");
		
		continueButton.isActive = false;
		// The real continue button stays off while loading. When hints are on, the disabled copy
		// is shown until OnLevelLoadedThree swaps the two.
		continueButtonDisabled.isActive = doShowHints;
		continueButton.PollImageProperties();
		
		hintBoxBlack.isActive = doShowHints;
		hintBoxGreen.isActive = doShowHints;
		
		if(!doShowHints)
		{
			hintLabel.textid = " ";
		}
		else
		{
			// The list is rebuilt on each show. Hints 2, 6 to 10 and 17 are always included, and
			// 11 to 16 only in the web player or editor. When upgrades are enabled, 1, 3, 4 and 5
			// are added depending on what the player has not yet unlocked.
			validHints.Clear();
			validHints.AddRange(new int[] {2, 6, 7, 8, 9, 10, 17});
			if(UnityEngine.Application.isWebPlayer || UnityEngine.Application.isEditor) 
            {
                validHints.AddRange(new int[] {11, 12, 13, 14, 15, 16});
            }
			
            if(GameFacade.DO_ENABLE_UPGRADES) 
            {
                bool hasBlackMarket = false;
                foreach (string category in Facades<PlayerDataFacade>.Instance.getLevelCategories(true))
                {
                    if (category.Equals("levelPackOne"))
                    {
                        hasBlackMarket = true;
                        break;
                    }
                }

                bool hasCyberNeck = false;
                foreach (string category in Facades<PlayerDataFacade>.Instance.getWeaponCategories(true))
                {
                    if (category.Equals(Weapon.WEAPON_CATEGORY_STRINGS[2]))
                    {
                        hasCyberNeck = true;
                        break;
                    }
                }

                bool hasUnlockedLog = false;
                foreach (string category in Facades<PlayerDataFacade>.Instance.getArmourCategories(true))
                {
                    if (category.Equals(Armour.ARMOUR_CATEGORY_STRINGS[2]))
                    {
                        hasUnlockedLog = true;
                        break;
                    }
                }
            
                // Hint 1 qualifies only when none of the three categories is unlocked, while hint
                // 3 depends on levelPackOne alone and hints 4 and 5 on weapon category 2 alone.
                if (!hasBlackMarket && !hasCyberNeck && !hasUnlockedLog)
                {
                    validHints.Add(1);
                }
            
                if (!hasBlackMarket)
                {
                    validHints.AddRange(new int[] { 3 });
                }

                if (!hasCyberNeck)
                {
                    validHints.AddRange(new int[] { 4, 5 });
                }
            }
			
			string display = " ";
			// Random.Range with int bounds excludes the upper bound, so each entry of the list is
			// equally likely.
			switch (validHints[Random.Range(0, validHints.Count)])
            {
                case 1: display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint1");   
                    break;
                case 2: display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint2"); 
                    break;
                case 3: 
                    display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint3");
                    // Replaces the placeholders [LEVEL2], [LEVEL3] and [LEVEL4] with the localised
                    // names of level settings 2, 3 and 4.
                    for (int i = 2; i < 5; i++)
                    {
                        LevelSetting vLevel = Facades<LevelSettingsFacade>.Instance.getLevelSettings(i);
                        string vDisplay = Facades<LocalisationFacade>.Instance.GetString("Level/" + vLevel.levelName);
                        display = display.Replace("[LEVEL" + i.ToString() + "]", vDisplay);
                    }
                    break;
                case 4:
                    display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint4");
                    // Every [X] in this hint becomes the number of weapons in category 2.
                    display = display.Replace("[X]", Facades<WeaponFacade>.Instance.getNumWeaponsInCategory(Weapon.WEAPON_CATEGORY_STRINGS[2]).ToString());
                    break;
                case 5:
                    display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint5");
                    int weaponCount = Facades<WeaponFacade>.Instance.getNumWeaponsInCategory(Weapon.WEAPON_CATEGORY_STRINGS[2]);
                    int placeholderIndex = display.IndexOf("[X]");
                    // Only the first [X] is swapped for the weapon count, by cutting out its three
                    // characters; the next line then turns any remaining [X] into 300. Example:
                    // with 5 weapons, 'get [X] for [X]' becomes 'get 5 for 300'.
                    display = display.Substring(0, placeholderIndex) + weaponCount.ToString() + display.Substring(placeholderIndex + 3, display.Length - (placeholderIndex + 3));
                    display = display.Replace("[X]", (10 * 30).ToString());
                    break;
                case 6: display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint6");
                    break;
                case 7: display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint7");
                    break;
                case 8: display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint8");
                    break;
                case 9: display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint9");
                    break;
                case 10: display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint10");
                    break;
                case 11: display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint11");
                    break;
                case 12: display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint12");
                    break;
                case 13: display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint13");
                    break;
                case 14: display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint14");
                    break;
                case 15: display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint15");
                    break;
                case 16: display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint16");
                    break;
                case 17: display = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint17");
                    break;
            }
			hintLabel.textid = display;
		}
        hintLabel.PollTextProperties();
		
		// With no stored target, the screen only shows the hint and starts no loading.
		if(sceneToLoad != null && sceneToLoad.Length > 0)
		{
			OnEmptyLoaded();
		}
	}
	
	private void OnEmptyLoaded()
	{
		DeepThoughtBehaviour dtb = FindObjectOfType(typeof(DeepThoughtBehaviour)) as DeepThoughtBehaviour;
		// GameScreens is loaded first, with OnEmptyLoadedTwo passed as the callback.
		dtb.loadResourceGroup("GameScreens", new DeepThoughtBehaviour.ReturnFunction(OnEmptyLoadedTwo));
	}
	
	private void OnEmptyLoadedTwo()
	{
		// Armour, weapon and ally prefabs are cleared before the prefab cache is emptied, and the
		// chain continues in OnEmptyLoadedThree once EmptyCache calls back.
		Facades<ArmourFacade>.Instance.clearPrefabs();
		Facades<WeaponFacade>.Instance.clearPrefabs();
		
		AllyManager.Instance.clearPrefabs();
		
		PrefabSpawner.EmptyCache(new DeepThoughtBehaviour.ReturnFunction(OnEmptyLoadedThree));
	}
	
	private void OnEmptyLoadedThree()
	{
		if(sceneToLoad == "Loading") // Weird situation where just loading the menu does not remove everything from cache.
		{
			EnemyManager.Instance.clearPrefabs();
		}
		else
		{
			// For a level load, menu objects are destroyed where their singletons and game objects
			// still exist, before the unused-asset unload that follows.
			if(ArmourViewManager.Instance != null && ArmourViewManager.Instance.gameObject != null) 
                Destroy(ArmourViewManager.Instance.gameObject);
            if(TestFireManager.Instance != null && TestFireManager.Instance.gameObject != null) 
                Destroy(TestFireManager.Instance.gameObject);
            if(SidekickSelect.Instance != null && SidekickSelect.Instance.gameObject != null) 
                Destroy(SidekickSelect.Instance.gameObject);

            if(GameMenu.Instance != null && GameMenu.Instance.gameObject != null)
            {
                Destroy(GameMenu.Instance.gameObject);
            }
		}
		StartCoroutine(delayUnloadAssets(new DeepThoughtBehaviour.ReturnFunction(OnEmptyLoadedFour)));
	}
	
	private IEnumerator delayUnloadAssets(DeepThoughtBehaviour.ReturnFunction onComplete)
	{
		// If you remove this, you'll get a crash as the wait form end of frame will be used too soon, bizarrely.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		// Runs after two end-of-frame waits, then hands over to onComplete if one was given.
		Resources.UnloadUnusedAssets();
		if(onComplete != null)
		{
			onComplete();
		}
		yield break;
	}
	
	private void OnEmptyLoadedFour()
	{
		// If we've only pressed the link without making the choice, don't do anything
		if(Facades<FlowFacade>.Instance.PreviousLocation == "IntroMenu") 
			return;
		
		// The scene loader receives the target name, then a one-receiver signal calls its OnSignal
		// method after a 0.1 second delay.
		sceneLoader.levelName = sceneToLoad;
		SignalSender signal = new SignalSender();
		signal.receivers = new ReceiverItem[1];
		signal.receivers[0] = new ReceiverItem();
		signal.receivers[0].action = "OnSignal";
		signal.receivers[0].receiver = sceneLoader.gameObject;
		signal.receivers[0].delay = 0.1f;
		signal.SendSignals(this);
	}
	
	private void OnLevelLoaded()
	{
		// Hands the spinner to updateScreen for the rest of the warm-up.
		doTakeOverSpinner = true;
		// For a menu return, the asset warm-up is skipped and the screen goes straight to its
		// final step.
		if(sceneToLoad == "Loading")
		{
			OnLevelLoadedThree();
			return;			
		}
		
		StartCoroutine(loadPlayerAndAlly(new DeepThoughtBehaviour.ReturnFunction(OnLevelLoadedTwo)));
	}
	
	private void OnLevelLoadedTwo()
	{		
		// The game facade's wave number is one more than the manager's index, so wave 3 gives
		// index 2. The index is set before initialise and before the cache pre-population that
		// follows.
		EnemyWaveManager.Instance.currentWaveIdx = Facades<GameFacade>.Instance.currentWaveNumber - 1;

        EnemyWaveManager.Instance.initialise();
        StartCoroutine(EnemyWaveManager.Instance.prePopulateCache(new DeepThoughtBehaviour.ReturnFunction(OnLevelLoadedThree)));
	}
	
	private void OnLevelLoadedThree()
	{		
		doTakeOverSpinner = false;
		// Spinner control ends here and the spinner is hidden. With hints off the screen continues
		// at once; with hints on the player must press the now-enabled continue button.
		if(sceneLoader.loadingSpinner._object.active)
		{
			sceneLoader.loadingSpinner._object.active = false;
		}
		if(!doShowHints)
		{
			OnCompleteButtonPressed();
		}
		else
		{
			continueButton.isActive = true;
			continueButtonDisabled.isActive = false;
		}
	}

	protected override void updateScreen()
	{
		if(doTakeOverSpinner && sceneLoader.loadingSpinner != null && sceneLoader.loadingSpinner.texturePack != null)
		{
			if(!sceneLoader.loadingSpinner._object.active)
			{
				sceneLoader.loadingSpinner._object.active = true;
			}
			// Spinner texture
			int newFrame = (sceneLoader.loadingSpinner.texturePackIndex + 1) % numFrames;
			sceneLoader.loadingSpinner.texturePackIndex = newFrame;
			sceneLoader.loadingSpinner.PollImageProperties();
			sceneLoader.loadingSpinner._object.Refresh(true);
		}
	}	
	
	private void OnCompleteButtonPressed()
	{
		// Loading as the target means a menu return; any other value is treated as a level name.
		if(sceneToLoad == "Loading")
		{
			navigateToMenuScreen();
		}
		else
		{
			navigateToLevel();
		}
	}
	
	public static void setForLevelLoad(string levelToLoad)
	{
		sceneToLoad = levelToLoad;
	}
	
	/// <summary>
	/// Marks the load as a menu return by using Loading as the scene name, and stores the flow link
	/// to follow once loading ends.
	/// </summary>
	public static void setForMenuLoad(string menuScreenToReturnTo)
	{
		sceneToLoad = "Loading";
		menuToNavigateTo = menuScreenToReturnTo;
	}

	private void navigateToMenuScreen()
	{
		// Only the first GUITexture whose game object name starts with SplashScreen is destroyed
		// before the stored menu link is followed.
		GUITexture[] allGUITextures = FindObjectsOfType(typeof(GUITexture)) as GUITexture[];
		
		foreach (GUITexture guiTexture in allGUITextures)
		{
			if(guiTexture.gameObject.name.StartsWith("SplashScreen"))
			{
				Destroy(guiTexture.gameObject);
				break;
			}
		}
				
		Facades<FlowFacade>.Instance.FollowLink(menuToNavigateTo);
	}
	
	private void navigateToLevel()
	{
		// Sets the HUD move-in flag before the HUD link is followed and the level is started.
		ScreenManagerHUD.DO_MOVE_HUD_IN = true;
		Facades<FlowFacade>.Instance.FollowLink("HUD");
		Facades<GameFacade>.Instance.startLevel();
	}

	/// <summary>
	/// Loads prefabs for the current armour, every season-one ally and both equipped weapons, and
	/// prepopulates projectiles for each ally weapon and both player weapons. End-of-frame waits
	/// spread the work over several frames. Each nested StartCoroutine is yielded, so it finishes
	/// before the next step, and onComplete runs last if given.
	/// </summary>
	public IEnumerator loadPlayerAndAlly(DeepThoughtBehaviour.ReturnFunction onComplete)
    {
        ArmourDefinition armourDef = Facades<ArmourFacade>.Instance.GetArmour(Facades<PlayerDataFacade>.Instance.currentArmour);
        armourDef.getPrefab();
        
        yield return new WaitForEndOfFrame();

        foreach (string namedAlly in AllyManager.SEASON_ONE_ALLIES)
        {
            AllyDefinition allyDef = AllyManager.Instance.GetAlly(namedAlly);
            allyDef.getPrefab();
        
            yield return new WaitForEndOfFrame();

            foreach (Weapon weaponScript in allyDef.allyScript.weaponScripts)
            {
                yield return StartCoroutine(RangedAttack.prepopulateProjectiles(this, weaponScript.rangedAttack, 1.0f, weaponScript.rangedAttack.rateOfFire));
            }
        }

        WeaponDefinition weaponDef = Facades<WeaponFacade>.Instance.GetWeapon(Facades<PlayerDataFacade>.Instance.currentWeaponOne);
        weaponDef.getPrefab();

        yield return StartCoroutine(RangedAttack.prepopulateProjectiles(this, weaponDef.rangedAttack, 1.0f, weaponDef.rangedAttack.rateOfFire));
        
        yield return new WaitForEndOfFrame();
        
        weaponDef = Facades<WeaponFacade>.Instance.GetWeapon(Facades<PlayerDataFacade>.Instance.currentWeaponTwo);
        weaponDef.getPrefab();
        
        yield return StartCoroutine(RangedAttack.prepopulateProjectiles(this, weaponDef.rangedAttack, 1.0f, weaponDef.rangedAttack.rateOfFire));
        yield return new WaitForEndOfFrame();
        
        if(onComplete != null) 
        {
            onComplete();
        }
        yield break;
    }
}
