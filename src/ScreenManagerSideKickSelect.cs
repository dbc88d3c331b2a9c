/*
 * Runs a sidekick selection screen that shows a carousel of five ally models, filmed by an
 * offscreen camera into a render texture drawn on a GUI panel. initialise caches the GUI elements
 * and buttons, hooks the swipe tracker, and switches the scene's camera and lights off. onShow
 * turns them back on, sizes the texture to the panel, picks the stored current ally and starts
 * ShowAllies, which fills the five slots one frame at a time. Swipes shift the models one slot and
 * spawn a new ally at the emptied end; hasInitialisedPositions blocks swipes until the coroutine
 * finishes. onHide stops the coroutine, empties the slots, hides the scene and saves.
 */
using UnityEngine;
using System.Collections;

public class ScreenManagerSideKickSelect : ScreenManagerBase
{
	/// <summary>
	/// Static, so every instance of this screen shares one texture; onShow reuses and resizes it
	/// rather than allocating a new one.
	/// </summary>
	static RenderTexture renderTexture;
	
	public GameObject shadowPrefab;
	public GameObject sidekickSelectPrefab;
	
	GameObject cameraTetherObject;
	private GameObject sidekickSelectInstance;
	Transform cameraTetherTransform;
	Camera sidekickCamera;
	Light[] lightSources;
	ObjectPositionManager[] sidekickPositions;
	static string CLICK_INCENTIVE_INVITE = "SidekickSelectInviteButton";
	static string CLICK_INCENTIVE_DELETE = "SidekickSelectDeleteButton";
	/// <summary>
	/// Slots ordered left to right; the middle one (index 2, from floor of 5 / 2.0) holds the
	/// selected ally.
	/// </summary>
	private static string[] positionNames = {"PositionZero", "PositionOne", "PositionTwo", "PositionThree", "PositionFour"};
	GUIEd_Object sidekickNumberTextObj;
	GUIEd_Object rankLabelObj;
	GUIEd_Object armourLabelTextObj;
	GUIEd_Object powerLabelTextObj;
	GUIEd_Object speedLabelTextObj;
	GUIEd_Object nameLabelTextObj;
	ButtonManager playButton;
	ButtonManager deleteButton;
	ButtonManager deleteLockedButton;
	ButtonManager inviteButton;
	ButtonManager inviteLockedButton;
	
	/// <summary>
	/// Index into allAllyNames of the ally in the middle slot; the slots show this index minus 2
	/// through plus 2, wrapping around the list.
	/// </summary>
	int currentSideKickIndex;
	/// <summary>
	/// Smoothed camera tether rotation, carried between frames so each frame eases toward the
	/// current drag.
	/// </summary>
	Vector3 lastDragAngle;
	SelectAreaPlanarInputTracker planarTracker;
	TopBarManager topBarManager;
	RankIconManager rankIcon;
	GUIObject renderPanelObj;
    public AudioAndVolume swipeAudio;
	string[] allAllyNames;
	
	/// <summary>
	/// False while ShowAllies is still filling slots; both swipe handlers return early until it is
	/// true, and onHide uses it to know whether the coroutine must be stopped.
	/// </summary>
	bool hasInitialisedPositions = false;
	
	protected override void initialise()
	{    
		armourLabelTextObj = _screen.GetGUIObject("ArmourLabel");
		powerLabelTextObj = _screen.GetGUIObject("PowerLabel");
		speedLabelTextObj = _screen.GetGUIObject("SpeedLabel");
		nameLabelTextObj = _screen.GetGUIObject("NameLabel");
		sidekickNumberTextObj = _screen.GetGUIObject("wingmanCount");
		rankLabelObj = _screen.GetGUIObject("RankLabel");  
	    renderPanelObj = _screen.GetGUIObject("renderPanel")._object;
		
		topBarManager = new TopBarManager( _screen.GetGUIObject("titleBar"));
		rankIcon = new RankIconManager(_screen.GetGUIObject("backgroundPanel/rankShield"));
		
		deleteButton = new ButtonManager(_screen.GetGUIObject("DeleteButton"));
		inviteButton = new ButtonManager(_screen.GetGUIObject("inviteButton"));
		deleteLockedButton = new ButtonManager(_screen.GetGUIObject("DeleteLockedButton"));
		inviteLockedButton = new ButtonManager(_screen.GetGUIObject("inviteLockedButton"));
		playButton = new ButtonManager(_screen.GetGUIObject("selectButton"));
		
		planarTracker = new SelectAreaPlanarInputTracker();
		planarTracker.setOnLeftSwipeFunction(new SelectAreaPlanarInputTracker.SwipeDirectionReturnFunction(onLeftPressed));
		planarTracker.setOnRightSwipeFunction(new SelectAreaPlanarInputTracker.SwipeDirectionReturnFunction(onRightPressed));
		
        // The scene comes from the SidekickSelect singleton, not from sidekickSelectPrefab.
        if(sidekickSelectInstance == null)
        {
            sidekickSelectInstance = SidekickSelect.Instance.gameObject;
        }
		
		Transform tetherTransform = sidekickSelectInstance.transform.Find("CameraTether"); 
		
		if(tetherTransform != null)
		{
			cameraTetherObject = tetherTransform.gameObject;
			
			sidekickCamera = tetherTransform.Find("Camera").gameObject.GetComponent<Camera>();
			// The camera and every light stay off until onShow, so the model scene is not rendered
			// while the screen is hidden.
			sidekickCamera.enabled = false;
		}
		else
		{
			Debug.LogWarning("ScreenManagerSideKickSelect: Unable to find CameraTether in sidekick select prefab.");
		}
		
		lightSources = sidekickSelectInstance.GetComponentsInChildren<Light>();
		
		foreach(Light light in lightSources)
		{
			light.enabled = false;
		}
		
		// Base initialisation runs only after all the references above are cached.
		base.initialise();
	}
	
	void OnRefresh()
	{
		// Refreshing reruns the whole show path, which rereads the ally list and rebuilds any
		// missing slots.
		onShow();
	}
	
	protected override void onShow()
	{
        if(sidekickSelectInstance == null)
        {
            sidekickSelectInstance = SidekickSelect.Instance.gameObject;
        }
		
        sidekickSelectInstance.SetActiveRecursively(true);
		
		// Looks the camera up again here in case initialise found no tether.
		if(sidekickCamera == null)
		{
			Transform tetherTransform = sidekickSelectInstance.transform.Find("CameraTether"); 
			
			if(tetherTransform != null)
			{
				cameraTetherObject = tetherTransform.gameObject;
				
				sidekickCamera = tetherTransform.Find("Camera").gameObject.GetComponent<Camera>();
				sidekickCamera.enabled = false;
			}
		}

	    sidekickCamera.enabled = true;
	    lightSources = sidekickSelectInstance.GetComponentsInChildren<Light>();
		
		foreach(Light light in lightSources)
		{
			light.enabled = true;
		}
	 
		Rect renderTextureRect = renderPanelObj.screenBounds;
		if(renderTexture == null)
		{
			renderTexture = new RenderTexture((int)renderTextureRect.width, (int)renderTextureRect.height, 1);
			renderTexture.name = "SidekickSelectRenderTexture" + Mathf.FloorToInt(Random.value * 10000f);
		}
		else
		{
			// A created render texture is released before its size changes and recreated
			// afterwards, so the panel can change size between showings.
			renderTexture.Release();
			renderTexture.height = (int)renderTextureRect.height;
			renderTexture.width = (int)renderTextureRect.width;
			renderTexture.Create();
		}
		sidekickCamera.targetTexture = renderTexture;
		// The aspect ratio is reset so the camera follows the new texture dimensions.
		sidekickCamera.ResetAspect();
	
		renderPanelObj.SetImageAsset(renderTexture);
		renderPanelObj.monoObject.image = renderTexture;
		renderPanelObj.CheckForImageData();
	
		topBarManager.updateCurrency();
		
		if(sidekickPositions == null)
		{
			sidekickPositions = new ObjectPositionManager[positionNames.Length];
		}
		
		for(int x = 0; x < positionNames.Length; x++)
		{
			// A slot is rebuilt when its manager is missing or its anchor transform has gone;
			// slots that are still valid keep their manager.
			if(sidekickPositions[x] == null || sidekickPositions[x].position == null)
			{
				Transform positionTransform = sidekickSelectInstance.transform.Find(positionNames[x]);
			
				sidekickPositions[x] = new ObjectPositionManager(positionTransform, 0.3f);
			}
		}
		
		string allyName = Facades<PlayerDataFacade>.Instance.currentAllyName;
		allAllyNames = AllyManager.Instance.getAllAllyNames();
		// Falls back to the first ally when the stored name is not in the list, for example after
		// that ally has been deleted.
		currentSideKickIndex = 0;
		for(int x = 0; x < allAllyNames.Length; x++)
		{
			if(allAllyNames[x] == allyName)
			{
				currentSideKickIndex = x;
				break;
			}
		}
		
		setTextFields();
		
		setButtons(Facades<BrainUserAccountFacade>.Instance.isSignedIn);
		// Cleared before the coroutine starts, so swipes are ignored until every slot is filled.
		hasInitialisedPositions = false;	
		StartCoroutine("ShowAllies");
	}
	
	IEnumerator ShowAllies()
	{
		// Waits one frame before spawning anything, then spawns one ally per frame.
		yield return new WaitForEndOfFrame();
		
        int midPoint = Mathf.FloorToInt(positionNames.Length / 2.0f);
        for(int x = 0; x < 5; x++)
        {
            // C# % keeps the sign, so a negative result is wrapped by adding the count. With 4
            // allies and the current index 0, slot 0 gives -2 % 4 = -2, which becomes 2, and slot
            // 1 gives -1, which becomes 3.
            int allyIndex = (x - midPoint + currentSideKickIndex) % allAllyNames.Length;
            if(allyIndex < 0)
            {
                allyIndex += allAllyNames.Length;
            }

            AllyDefinition allyDef = AllyManager.Instance.GetAlly(allAllyNames[allyIndex]);

            // A slot that already holds an active model whose name starts with this ally's HD name
            // is left alone, so reshowing does not respawn unchanged models.
            if(sidekickPositions[x].gameObjectHandled != null && sidekickPositions[x].gameObjectHandled.activeInHierarchy && sidekickPositions[x].gameObjectHandled.name.StartsWith(allyDef.hdAllyName))
            {
                continue;
            }
		
            GameObject newAlly = allyDef.InstantiateHDPrefab(sidekickPositions[x].position.position, sidekickPositions[x].position.rotation, true);
			
            // The prefab's own shadow is removed and replaced by a shadowPrefab instance, parented
            // to the ally and following its root/waist bone.
            ObjectPositionManager.removeShadow(newAlly);
			
            GameObject shadow = PrefabSpawner.Spawn(shadowPrefab, newAlly.transform.position, newAlly.transform.rotation);
            shadow.transform.parent = newAlly.transform;
            ShadowFollow shadowFollow = shadow.GetComponent<ShadowFollow>();
            shadowFollow.transformToFollow = newAlly.transform.Find("root/waist");
            shadowFollow.heightMarkTransform = newAlly.transform;

            sidekickPositions[x].manageNewGameObject(newAlly);
            yield return new WaitForEndOfFrame();
        }
		
		hasInitialisedPositions = true;
		
		yield return null;
	}
	
	private void setButtons(bool isSignedIn)
	{
		inviteButton.enableDisable(GameFacade.DO_ENABLE_INVITES && isSignedIn && !GameFacade.IS_DEMO_MODE);
		// Only allies at or past the season-one count in the list may be deleted; the locked
		// version of each button is shown in the opposite cases.
		deleteButton.enableDisable(GameFacade.DO_ENABLE_INVITES && isSignedIn && currentSideKickIndex >= AllyManager.SEASON_ONE_ALLIES.Length && !GameFacade.IS_DEMO_MODE);
		
		deleteLockedButton.enableDisable(GameFacade.DO_ENABLE_INVITES && (!isSignedIn || currentSideKickIndex < AllyManager.SEASON_ONE_ALLIES.Length) && !GameFacade.IS_DEMO_MODE);
		inviteLockedButton.enableDisable(GameFacade.DO_ENABLE_INVITES && !isSignedIn && !GameFacade.IS_DEMO_MODE);
		
		// Slot 2 of the incentive flags belongs to the invite button and slot 1 to the delete
		// button; each stays lit until the player has clicked that button once.
		ScreenManagerIncentivePopUp.DO_SHOW_INCENTIVES[2] = isSignedIn && GameFacade.DO_ENABLE_INVITES && !GameFacade.IS_DEMO_MODE && !Facades<PlayerDataFacade>.Instance.hasClickedIncentive(CLICK_INCENTIVE_INVITE);
		ScreenManagerIncentivePopUp.DO_SHOW_INCENTIVES[1] = isSignedIn && GameFacade.DO_ENABLE_INVITES && !GameFacade.IS_DEMO_MODE && currentSideKickIndex >= AllyManager.SEASON_ONE_ALLIES.Length && !Facades<PlayerDataFacade>.Instance.hasClickedIncentive(CLICK_INCENTIVE_DELETE);
		ScreenManagerIncentivePopUp.RefreshDisplay();
	}

	public void onLeftPressed()
	{
        if(!hasInitialisedPositions)
        {
            return;
        }

        // Play sfx
        if(swipeAudio != null && swipeAudio.soundEffect != null)
        {
            if(Facades<AudioFacade>.Instance == null)
            {
                Debug.LogWarning("ScreenManagerSidekickSelect: Audio Facade was null. Connot play swipe sfx.");
            }
            else
            {
                Facades<AudioFacade>.Instance.playSFX(swipeAudio, null);
            }
        }

		// Shifts the models one slot to the left: the leftmost is cleared, each slot takes the
		// object from its right neighbour, and the last slot is left empty for the new ally.
		sidekickPositions[0].clear();
		for(int x = 0; x < sidekickPositions.Length - 1; x++)
		{
			sidekickPositions[x].manageNewGameObject(sidekickPositions[x+1].removeObject());
		}

		int indexOffset = 1;
		// Wraps forward. With 6 allies, index 5 becomes 0.
		currentSideKickIndex = (currentSideKickIndex + indexOffset) % allAllyNames.Length;
		setTextFields();
		
		Facades<PlayerDataFacade>.Instance.currentAllyName = allAllyNames[currentSideKickIndex];
		
		int midPoint = Mathf.FloorToInt(positionNames.Length / 2.0f);
		// The new rightmost ally sits two places after the new centre. With 6 allies and the
		// centre at 0, that is ally 2.
		AllyDefinition allyDef = AllyManager.Instance.GetAlly(allAllyNames[(currentSideKickIndex + midPoint) % allAllyNames.Length]);
		
		GameObject newAlly = allyDef.InstantiateHDPrefab(sidekickPositions[sidekickPositions.Length - 1].position.position, sidekickPositions[sidekickPositions.Length - 1].position.rotation, true);
		
		ObjectPositionManager.removeShadow(newAlly);
		
		GameObject shadow = PrefabSpawner.Spawn(shadowPrefab, newAlly.transform.position, newAlly.transform.rotation);
		shadow.transform.parent = newAlly.transform;
		ShadowFollow shadowFollow = shadow.GetComponent<ShadowFollow>();
		shadowFollow.transformToFollow = newAlly.transform.Find("root/waist");
		shadowFollow.heightMarkTransform = newAlly.transform;

		sidekickPositions[sidekickPositions.Length - 1].manageNewGameObject(newAlly);
	}
	
	private void setTextFields()
	{
		AllyDefinition allyDef = AllyManager.Instance.GetAlly(allAllyNames[currentSideKickIndex]);
		int playerLevel = Facades<PlayerDataFacade>.Instance.coreLevel;
		
		int speed = allyDef.speed();
		// Armour is health divided by ten and rounded down, so a health of 255 shows 25.
		int armourXDefence = Mathf.FloorToInt(allyDef.health()/10.0f);
		int power = allyDef.power(); 
	 
		armourLabelTextObj.textid = armourXDefence.ToString();
        armourLabelTextObj.PollTextProperties();
		powerLabelTextObj.textid = power.ToString();
        powerLabelTextObj.PollTextProperties();
		speedLabelTextObj.textid = speed.ToString();
        speedLabelTextObj.PollTextProperties();
		nameLabelTextObj.textid = allyDef.allyName;
        nameLabelTextObj.PollTextProperties();
		
		// The counter counts down from the list length. With 6 allies, index 0 shows [6/6] and
		// index 5 shows [1/6].
		sidekickNumberTextObj.textid = "[" + (allAllyNames.Length - currentSideKickIndex) + "/" + allAllyNames.Length + "]";
        sidekickNumberTextObj.PollTextProperties();
		
		// The rank text is the localised string under "Rank/" plus the rank key for the ally's
		// level, not the player's level.
		rankLabelObj.textid = Facades<LocalisationFacade>.Instance.GetString("Rank/" + Facades<PlayerDataFacade>.Instance.getRankKeyForLevel(allyDef.allyLevel));
		rankLabelObj.PollTextProperties();
		
		rankIcon.displayRankIconForLevel(allyDef.allyLevel);
		
		// Button states depend on the current index, so they are recomputed whenever the selection
		// changes.
		setButtons(Facades<BrainUserAccountFacade>.Instance.isSignedIn);
	}
	
	public void OnNavigateButtonRelease()
	{
		
		Facades<FlowFacade>.Instance.FollowLink("Play");
	}
	
	public void onRightPressed()
	{
        // Unlike the left handler, this one also ignores input while the screen is hidden.
        if(!hasInitialisedPositions || !isVisible)
        {
            return;
        }

        // Play sfx
        if(swipeAudio != null && swipeAudio.soundEffect != null)
        {
            if(Facades<AudioFacade>.Instance == null)
            {
                Debug.LogWarning("ScreenManagerSidekickSelect: Audio Facade was null. Connot play swipe sfx.");
            }
            else
            {
                Facades<AudioFacade>.Instance.playSFX(swipeAudio, null);
            }
        }

		// Mirror of the left swipe: the rightmost slot is cleared, each slot takes its left
		// neighbour's object, and slot 0 is left empty.
		sidekickPositions[sidekickPositions.Length - 1].clear();
		for(int x = sidekickPositions.Length - 1; x >= 1; x--)
		{
			sidekickPositions[x].manageNewGameObject(sidekickPositions[x -1].removeObject());
		}

		currentSideKickIndex = currentSideKickIndex -1;
		if(currentSideKickIndex < 0)
		{
			currentSideKickIndex += allAllyNames.Length;
		}
		
		Facades<PlayerDataFacade>.Instance.currentAllyName = allAllyNames[currentSideKickIndex];
		
		int midPoint = Mathf.FloorToInt(positionNames.Length / 2.0f);
		// The new leftmost ally sits two places before the centre, wrapped by adding the count
		// once. With 6 allies and the centre at 0, -2 becomes ally 4.
		int allyIndex = currentSideKickIndex - midPoint;
		if(allyIndex < 0)
		{
			allyIndex += allAllyNames.Length;
		}
		
		setTextFields();
		
		AllyDefinition allyDef = AllyManager.Instance.GetAlly(allAllyNames[allyIndex]);

		GameObject newAlly = allyDef.InstantiateHDPrefab(sidekickPositions[0].position.position, sidekickPositions[0].position.rotation, true);
		
		ObjectPositionManager.removeShadow(newAlly);
		
		GameObject shadow = PrefabSpawner.Spawn(shadowPrefab, newAlly.transform.position, newAlly.transform.rotation);
		shadow.transform.parent = newAlly.transform;
		ShadowFollow shadowFollow = shadow.GetComponent<ShadowFollow>();
		shadowFollow.transformToFollow = newAlly.transform.Find("root/waist");
		sidekickPositions[0].manageNewGameObject(newAlly);
	}
	
	private void OnDeletePressed()
	{
		// In demo mode, delete and invite open a coming-soon question pop-up instead of acting.
		if(GameFacade.IS_DEMO_MODE)
		{
			ScreenManagerQuestionPopUp.setNextPopUpType(QuestionPopUpType.COMING_SOON);
			Facades<FlowFacade>.Instance.FollowLink("QuestionPopUp");
			return;
		}
		
		if(!Facades<BrainUserAccountFacade>.Instance.isSignedIn)
		{
			return;
		}
		
		// The incentive is marked as clicked and the buttons refreshed before the ally is deleted.
		Facades<PlayerDataFacade>.Instance.clickedIncentive(CLICK_INCENTIVE_DELETE);
		topBarManager.updateCurrency();
		setButtons(Facades<BrainUserAccountFacade>.Instance.isSignedIn);
		
		AllyManager.Instance.deleteAlly(allAllyNames[currentSideKickIndex]);
		
		// Hiding and reshowing rereads the ally names, reselects by the stored current name and
		// rebuilds the carousel.
		onHide();
		onShow();
	}
	
	private void OnInvitePressed()
	{
		if(GameFacade.IS_DEMO_MODE)
		{
			ScreenManagerQuestionPopUp.setNextPopUpType(QuestionPopUpType.COMING_SOON);
			Facades<FlowFacade>.Instance.FollowLink("QuestionPopUp");
			return;
		}
		
		if(!Facades<BrainUserAccountFacade>.Instance.isSignedIn)
		{
			return;
		}

		Facades<PlayerDataFacade>.Instance.clickedIncentive(CLICK_INCENTIVE_INVITE);
		topBarManager.updateCurrency();
		setButtons(Facades<BrainUserAccountFacade>.Instance.isSignedIn);
		
		ScreenManagerQuestionPopUp.setNextPopUpType(QuestionPopUpType.SIDEKICK_REQUEST);
		Facades<FlowFacade>.Instance.FollowLink("QuestionPopUp");
	}
	
	protected override void onHide()
	{
		// Acts only on an initialised, visible screen, so repeated hides do nothing.
		if(isInitialised && isVisible)
		{
			if(!hasInitialisedPositions)
			{
				// The coroutine is stopped only while it is still spawning; after it finishes
				// there is nothing to stop.
				StopCoroutine("ShowAllies");
			}
			
			if(sidekickSelectInstance != null)
			{
				for(int x = 0; x < sidekickPositions.Length; x++)
				{
					sidekickPositions[x].clear();
				}
				
				sidekickSelectInstance.SetActiveRecursively(false);

				lightSources = sidekickSelectInstance.GetComponentsInChildren<Light>();
				
				foreach(Light light in lightSources)
				{
					light.enabled = false;
				}
			}
			
			if(planarTracker != null)
			{
				planarTracker.stopTracking();
			}

			if(sidekickCamera != null)
			{
				sidekickCamera.enabled = false;
			}
			
			// The game is saved on every hide, which keeps the current ally choice made by the
			// swipes.
			Facades<BrainUserAccountFacade>.Instance.SaveGame();
		}
	}
	
	protected override void updateScreen()
	{
		foreach(ObjectPositionManager opm in sidekickPositions)
		{
			// Every slot manager is updated each frame, including the new and shifted models.
			opm.update();
		}
		
		// Left and right input from the input facade drives the same handlers as swipes, with the
		// same guards.
		if(Facades<UserInputFacade>.Instance != null)
		{
			if(Facades<UserInputFacade>.Instance.leftPressed)
			{
				onLeftPressed();
			}
			
			if(Facades<UserInputFacade>.Instance.rightPressed)
			{
				onRightPressed();
			}
		}
		
		// Releasing 4 and 2 in the same frame shows the buttons as if the player were signed in.
		if(Input.GetKeyUp(KeyCode.Alpha4) && Input.GetKeyUp(KeyCode.Alpha2))
		{
			setButtons(true);
		}
    
		if(cameraTetherObject != null)
		{
			// Drags are tracked only inside a central region covering 20% to 80% of the width and
			// 20% to 90% of the height.
			Vector2 dragAngle = planarTracker.update(new Rect(Screen.width*0.2f, Screen.height*0.2f, Screen.width*0.6f, Screen.height*0.7f));
			// The drag is scaled by 10, with vertical drag becoming pitch and horizontal drag
			// becoming negated yaw, and the angle moves a tenth of the way there each frame. A
			// drag of (0.5, 0.2) aims at (2, -5, 0).
			lastDragAngle = Vector3.Slerp(lastDragAngle, new Vector3(dragAngle.y * 10, -dragAngle.x * 10, 0.0f), 0.1f);
			
			cameraTetherObject.transform.localEulerAngles = lastDragAngle;
		}
    }
}
