/*
 * Drives the in-game heads-up display. initialise looks up every HUD element by path once. onShow
 * resets the portraits, currency, wave banner and icon pools. updateScreen then runs each frame:
 * it redraws the health chevrons, eases the currency counter, forwards the touch stick, follows
 * off-screen brains, pickups and enemies with pooled edge icons, and polls the item, weapon and
 * pause input. A static flag set by waveStart carries a request to show the wave banner into the
 * next onShow. onShow must run before updateScreen, because onShow assigns the wave manager that
 * updateScreen reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenManagerHUD : ScreenManagerBase
{
    private const string BRAIN_TAG = "Brain";
    private const string ENEMY_TAG = "Enemy";
    private const string PICK_UP_TAG = "Pickup";

    private const string PATH_TO_VISIBILITY_NEURON = "Background"; // GUIEd_Object
    private const string PATH_TO_AUTO_FIRE_ON_NEURON = "BottomMenuBar/AutoFireOnButton";
    private const string PATH_TO_AUTO_FIRE_OFF_NEURON = "BottomMenuBar/AutoFireOffButton";
    private const string PATH_TO_LEFT_PAD = "LeftPad"; // GUIEd_Object
    private const string PATH_TO_LEFT_STICK = "LeftPad/LeftStick"; // GUIEd_Object
    private const string PATH_TO_RIGHT_PAD = "RightPad"; // GUIEd_Object
    private const string PATH_TO_RIGHT_STICK = "RightPad/RightStick"; // GUIEd_Object
    /// <summary>
    /// Format strings filled with a 1-based index padded to two digits, so the first brain icon is
    /// IconBrain01 and the tenth is IconBrain10.
    /// </summary>
    private const string PATH_TO_BRAIN_ICON = "IconBrain{0:D2}"; // GUIEd_Object
    private const string PATH_TO_HENCHMAN_ICON = "IconHenchman{0:D2}"; // GUIEd_Object
    private const string PATH_TO_PICKUP_ICON = "IconPickup{0:D2}"; // GUIEd_Object
    /// <summary>
    /// Filled with 1 to NUM_CHEVRONS, giving Background/Chevron01 through Background/Chevron15.
    /// </summary>
    private const string PATH_TO_HUD_HEALTH_CHEVRON_VISIBILITY_NEURON = "Background/Chevron{0:D2}"; // GUIEd_Object
    private const string PATH_TO_HUD_ALLY_HEALTH_CHEVRON_VISIBILITY_NEURON = "AllyBackground/Chevron{0:D2}"; // GUIEd_Object
    private const string PATH_TO_CURRENCY_TEXT_NEURON = "Background/Score"; // GUIEd_Object
    private const string PATH_TO_WAVE_NUMBER_LABEL = "WaveInfoPanel/WaveNumberLabel";
    private const string PATH_TO_WAVE_NUMBER_NUMBER_LABEL = "WaveInfoPanel/NumberLabel";
    private const string PATH_TO_ENEMY_NUMBER_LABEL = "AllyBackground/enemyCountLbl";

    /// <summary>
    /// Pool sizes: at most this many objects of each kind carry an edge icon at once, and further
    /// objects get none until an icon goes back to its pool.
    /// </summary>
    private const int NUM_BRAIN_ICONS = 10;
    private const int NUM_HENCHMEN_ICONS = 10;
    private const int NUM_PICKUP_ICONS = 3;
    private const int NUM_CHEVRONS = 15;
    /// <summary>
    /// Seconds during which the item button ignores clicks after onShow or OnRefresh;
    /// updateItemButton counts it down with AudioFacade.REAL_DELTA_TIME.
    /// </summary>
    private const float ITEM_BUTTON_DELAY = 0.3f;
    /// <summary>
    /// Seconds the wave banner stays up before updateScreen hides it.
    /// </summary>
    private const float WAVE_INFO_TIME = 2.0f;

    /// <summary>
    /// Set by the static waveStart and cleared by showWaveNumber, so one request shows the banner
    /// on the next onShow that gets past the initialisation check.
    /// </summary>
    private static bool doShowWaveNumberOnShow = false;

    public static bool DO_MOVE_HUD_IN = true;

    private GUIEd_Object[] allyHealthChevronsVisibilityObjs;
    private GUIEd_Object[] healthChevronsVisibilityObjs;

    /// <summary>
    /// Each icon kind has a queue of idle icons and a list of icons following an object; every icon
    /// starts in its queue and is only ever moved between the two, so the queue and list sizes
    /// always add up to the pool size.
    /// </summary>
    private Queue<PickupIconManager> pickupIcons = null;
    private Queue<IconManager> brainIcons = null;
    private Queue<IconManager> henchmanIcons = null;
    private List<PickupIconManager> pickupIconsTracking = null;
    private List<IconManager> brainIconsTracking = null;
    private List<IconManager> henchmanIconsTracking = null;

    private ButtonManager weaponOneButton;
    private ButtonManager weaponTwoButton;

    private ButtonManager itemButton = null;
    private ItemIcon itemIcon = null;

    private List<GUIObjectMover> movableObjects = null;

    private GUIObjectMover playerHud = null;
    private GUIObjectMover leftPadMover = null;
    private GUIObjectMover rightPadMover = null;
    private GUIObjectMover bottomBar = null;
    private GUIObjectMover mainAllyHud = null;
    private GUIObjectMover waveInfo = null;

    private GUIEd_Object crossHairsObj = null;
    private GUIEd_Object rightPadObj = null;
    private GUIEd_Object itemButtonDisabledVisibilityObj = null;
    private GUIEd_Object waveInfoVisibilityObj = null;
    private GUIEd_Object waveNumberVisibilityObj = null;
    private GUIEd_Object waveLabelVisibilityObj = null;

    private PlayerController playerScript = null;
    private Camera cameraToUseForTracking = null;

    private GUIEd_Object playerFace = null;
    private GUIEd_Object allyFace = null;
    private GUIEd_Object waveNumberTextObj = null;
    private GUIEd_Object waveNumberNumberTextObj = null;
    private GUIEd_Object enemyNumberTextObj = null;
    private GUIEd_Object currencyTextObj = null;

    private ControlStickManager leftControlStick = null;

    private bool wasAutoFire = false;

    /// <summary>
    /// -1 marks the enemy counter as not yet drawn, so the next updateScreen rewrites the text.
    /// </summary>
    private int lastEnemyNumber = -1;
    private EnemyWaveManager eWM;
    private float itemButtonDelay = ITEM_BUTTON_DELAY;
    private float waveInfoTime = WAVE_INFO_TIME;
    /// <summary>
    /// Currency value shown on screen, which eases toward the real currency in updateScreen; onShow
    /// snaps it to the real value.
    /// </summary>
    private float displayCurrency = -1f;
    /// <summary>
    /// Item name last drawn on the item button; emptying it forces updateItemButton to redraw on
    /// its next call.
    /// </summary>
    private string displayItemName = string.Empty;

    protected override void initialise()
    {
        base.initialise();
        // Turns off interaction for Unity immediate-mode GUI controls drawn after this point.
        UnityEngine.GUI.enabled = false;
        // May be null here; updateTracking and updatePickupTracking fall back to
        // CameraFollowScript.CurrentCamera when it is.
        cameraToUseForTracking = Camera.mainCamera;

        // Both chevron arrays are filled in index order, so element i is the chevron numbered i+1
        // in the layout.
        healthChevronsVisibilityObjs = new GUIEd_Object[NUM_CHEVRONS];
        allyHealthChevronsVisibilityObjs = new GUIEd_Object[NUM_CHEVRONS];
        for (int i = 0; i < NUM_CHEVRONS; i++)
        {
            healthChevronsVisibilityObjs[i] = _screen.GetGUIObject(string.Format(PATH_TO_HUD_HEALTH_CHEVRON_VISIBILITY_NEURON, (i + 1)));
            allyHealthChevronsVisibilityObjs[i] = _screen.GetGUIObject(string.Format(PATH_TO_HUD_ALLY_HEALTH_CHEVRON_VISIBILITY_NEURON, (i + 1)));
        }

        currencyTextObj = _screen.GetGUIObject(PATH_TO_CURRENCY_TEXT_NEURON);
        waveNumberTextObj = _screen.GetGUIObject(PATH_TO_WAVE_NUMBER_LABEL);
        waveNumberNumberTextObj = _screen.GetGUIObject(PATH_TO_WAVE_NUMBER_NUMBER_LABEL);
        enemyNumberTextObj = _screen.GetGUIObject(PATH_TO_ENEMY_NUMBER_LABEL);
        leftControlStick = new ControlStickManager(_screen.GetGUIObject(PATH_TO_LEFT_PAD)._object, _screen.GetGUIObject(PATH_TO_LEFT_STICK)._object);
        rightPadObj = _screen.GetGUIObject(PATH_TO_RIGHT_PAD);
        crossHairsObj = _screen.GetGUIObject("fireIcon");
        waveInfoVisibilityObj = _screen.GetGUIObject("WaveInfoPanel");
        // These look up the same two paths as the wave text objects above: one reference is used
        // for text and the other for visibility.
        waveNumberVisibilityObj = _screen.GetGUIObject(PATH_TO_WAVE_NUMBER_NUMBER_LABEL);
        waveLabelVisibilityObj = _screen.GetGUIObject(PATH_TO_WAVE_NUMBER_LABEL);

        itemButton = new ButtonManager(_screen.GetGUIObject("BottomMenuBar/ItemMenuButton"));
        itemIcon = new ItemIcon(_screen.GetGUIObject("BottomMenuBar/ItemIcon"));
        itemButtonDisabledVisibilityObj = _screen.GetGUIObject("BottomMenuBar/ItemMenuButtonDisabled");

        playerFace = _screen.GetGUIObject("Background/Face");
        allyFace = _screen.GetGUIObject("AllyBackground/Face");

        weaponOneButton = new ButtonManager(_screen.GetGUIObject("BottomMenuBar/WeaponToggle_1"));
        weaponTwoButton = new ButtonManager(_screen.GetGUIObject("BottomMenuBar/WeaponToggle_2"));

        // Set up icon pools.
        brainIcons = getIconQueueFor(PATH_TO_BRAIN_ICON, NUM_BRAIN_ICONS);
        henchmanIcons = getIconQueueFor(PATH_TO_HENCHMAN_ICON, NUM_HENCHMEN_ICONS);
        // Built inline rather than through getIconQueueFor, because that helper only creates
        // IconManager instances.
        pickupIcons = new Queue<PickupIconManager>();
        for (int i = 0; i < NUM_PICKUP_ICONS; i++)
        {
            PickupIconManager iconManager = new PickupIconManager(_screen.GetGUIObject(string.Format(PATH_TO_PICKUP_ICON, (i + 1))));
            iconManager.isVisible = false;
            pickupIcons.Enqueue(iconManager);
        }

        brainIconsTracking = new List<IconManager>();
        henchmanIconsTracking = new List<IconManager>();
        pickupIconsTracking = new List<PickupIconManager>();

        // Every mover added here is ticked once per frame at the end of updateScreen.
        movableObjects = new List<GUIObjectMover>();
        playerHud = new GUIObjectMover(_screen.GetGUIObject(PATH_TO_VISIBILITY_NEURON));
        movableObjects.Add(playerHud);
        leftPadMover = new GUIObjectMover(_screen.GetGUIObject(PATH_TO_LEFT_PAD));
        movableObjects.Add(leftPadMover);
        rightPadMover = new GUIObjectMover(_screen.GetGUIObject(PATH_TO_RIGHT_PAD));
        movableObjects.Add(rightPadMover);
        bottomBar = new GUIObjectMover(_screen.GetGUIObject("BottomMenuBar"));
        movableObjects.Add(bottomBar);
        mainAllyHud = new GUIObjectMover(_screen.GetGUIObject("AllyBackground"));
        movableObjects.Add(mainAllyHud);
        waveInfo = new GUIObjectMover(_screen.GetGUIObject("WaveInfoPanel"));
        movableObjects.Add(waveInfo);
    }

    /// <summary>
    /// Creates numToRetreive icon managers for the numbered elements 01 upward, hides each one, and
    /// returns them queued in that order as an idle pool.
    /// </summary>
    private Queue<IconManager> getIconQueueFor(string iconPath, int numToRetreive)
    {
        Queue<IconManager> output = new Queue<IconManager>();
        for (int i = 0; i < numToRetreive; i++)
        {
            IconManager iconManager = new IconManager(_screen.GetGUIObject(string.Format(iconPath, (i + 1))));
            iconManager.isVisible = false;
            output.Enqueue(iconManager);
        }
        return output;
    }

    /// <summary>
    /// Plays the navigate sound only if the sound singleton exists, then follows the flow link
    /// named Pause.
    /// </summary>
    public void onPauseButtonPressed()
    {
        if (GUISounds.Instance != null)
        {
            GUISounds.Instance.PlaySound("gui_navigate");
        }
        Facades<FlowFacade>.Instance.FollowLink("Pause");
    }

    /// <summary>
    /// Uses the stored pickup on the player's GameObject; updateItemButton calls this both on a
    /// mouse release over the button and when the input facade reports the item action.
    /// </summary>
    public void onItemMenuButtonPressed()
    {
        PickupManager.Instance.useStoredItem(PlayerController.Instance.gameObject);
        if (GUISounds.Instance != null)
        {
            GUISounds.Instance.PlaySound("hud_use_item");
        }
    }

    /// <summary>
    /// Does nothing without a player; otherwise cycles the weapon and then redraws the toggle from
    /// the resulting index.
    /// </summary>
    public void onWeaponToggleButtonPressed()
    {
        if (PlayerController.Instance == null)
        {
            return;
        }
        PlayerController.Instance.cycleWeapon();
        // Exactly one toggle graphic shows: the first for weapon index 0 and the second for any
        // other index.
        weaponOneButton.isVisible = PlayerController.Instance.currWeaponIndex == 0;
        weaponTwoButton.isVisible = PlayerController.Instance.currWeaponIndex != 0;

        if (GUISounds.Instance != null)
        {
            GUISounds.Instance.PlaySound("gui_upgrade_question_window");
        }
    }

    protected override void onHide()
    {
        base.onHide();
    }

    /// <summary>
    /// Called at the end of onShow; it resets the weapon and item button graphics and re-applies
    /// the platform-dependent controls and icon sizes.
    /// </summary>
    private void OnRefresh()
    {
        if (PlayerController.Instance != null)
        {
            weaponOneButton.isVisible = PlayerController.Instance.currWeaponIndex == 0;
            weaponTwoButton.isVisible = PlayerController.Instance.currWeaponIndex != 0;
        }

        // Clearing the cached name makes updateItemButton redraw even if the item has not changed,
        // and the click delay starts again.
        displayItemName = string.Empty;
        itemButtonDelay = ITEM_BUTTON_DELAY;
        updateItemButton();

        // Touch controls are on everywhere except the web player and the Windows standalone
        // player; the same test gates the stick read in updateScreen.
        leftControlStick.enableDisable(!Application.isWebPlayer && Application.platform != RuntimePlatform.WindowsPlayer);
        rightPadObj.isActive = !Application.isWebPlayer && Application.platform != RuntimePlatform.WindowsPlayer;
        crossHairsObj.isActive = !Application.isWebPlayer && Application.platform != RuntimePlatform.WindowsPlayer;

        // Both the idle and the in-use icons are resized, so no icon is skipped whichever list it
        // is in at the moment.
        foreach (IconManager iconManager in henchmanIcons)
        {
            iconManager.refreshIconSize();
        }
        foreach (IconManager iconManager in henchmanIconsTracking)
        {
            iconManager.refreshIconSize();
        }
        foreach (IconManager iconManager in brainIcons)
        {
            iconManager.refreshIconSize();
        }
        foreach (IconManager iconManager in brainIconsTracking)
        {
            iconManager.refreshIconSize();
        }
        foreach (IconManager iconManager in pickupIcons)
        {
            iconManager.refreshIconSize();
        }
        foreach (IconManager iconManager in pickupIconsTracking)
        {
            iconManager.refreshIconSize();
        }
    }

    protected override void onShow()
    {
        // Returns early until initialise has built the element references that the rest of this
        // method uses.
        if (!isInitialised)
        {
            return;
        }

        // Searches the face texture pack for portrait names built from the equipped player armour
        // and the current ally's armour. Both faces are matched against playerFace's name list,
        // and the loop stops once both are found. A face whose name is absent keeps its previous
        // texture index.
        string[] textureNames = playerFace.texturePack.GetNames();
        string playerArmourTexName = "Hero_Portraits/Assets/" + Facades<PlayerDataFacade>.Instance.currentArmour;
        string allyArmourTexName = "Hero_Portraits/Assets/" + AllyManager.Instance.GetAlly(Facades<PlayerDataFacade>.Instance.currentAllyName).getAllyArmourName();
        bool containsPlayerTexture = false;
        bool containsAllyTexture = false;
        for (int i = 0; i < textureNames.Length; i++)
        {
            if (textureNames[i] == playerArmourTexName)
            {
                playerFace.texturePackIndex = i;
                playerFace.PollImageProperties();
                containsPlayerTexture = true;
            }
            if (textureNames[i] == allyArmourTexName)
            {
                allyFace.texturePackIndex = i;
                allyFace.PollImageProperties();
                containsAllyTexture = true;
            }
            if (containsAllyTexture && containsPlayerTexture)
            {
                break;
            }
        }
        // Snaps the shown currency to the real value, so the easing in updateScreen starts with no
        // gap.
        displayCurrency = Facades<PlayerDataFacade>.Instance.getCurrency();
        currencyTextObj.textid = Mathf.FloorToInt(displayCurrency).ToString();
        currencyTextObj.PollTextProperties();
        lastEnemyNumber = -1;
        itemButtonDelay = ITEM_BUTTON_DELAY;
        // Either consumes a pending waveStart request or hides all three banner parts.
        if (doShowWaveNumberOnShow)
        {
            showWaveNumber();
        }
        else
        {
            Debug.Log("Wave Number Hidden.");
            waveInfoVisibilityObj.isVisible = false;
            waveNumberVisibilityObj.isVisible = false;
            waveLabelVisibilityObj.isVisible = false;
        }

        // Icons still following objects from the previous showing go back to their pools, hidden.
        clearTracking(ref brainIcons, ref brainIconsTracking);
        clearTracking(ref henchmanIcons, ref henchmanIconsTracking);
        clearPickupTracking(ref pickupIcons, ref pickupIconsTracking);

        OnRefresh();
        // Must be set here before updateScreen reads numSpawnedDead from it.
        eWM = EnemyWaveManager.Instance;
    }

    /// <summary>
    /// Shows the localised wave label and the current wave number as two digits (wave 7 shows 07),
    /// restarts the banner timer, and clears the pending flag.
    /// </summary>
    private void showWaveNumber()
    {
        waveInfoTime = WAVE_INFO_TIME;
        waveInfoVisibilityObj.isVisible = true;
        waveNumberVisibilityObj.isVisible = true;
        waveLabelVisibilityObj.isVisible = true;
        waveNumberTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Game/Wave");
        waveNumberTextObj.PollTextProperties();
        waveNumberNumberTextObj.textid = Facades<GameFacade>.Instance.currentWaveNumber.ToString("D2");
        waveNumberNumberTextObj.PollTextProperties();

        Debug.Log("Wave number has been shown and set not to be shown.");

        doShowWaveNumberOnShow = false;
    }

    public static void waveStart()
    {
        Debug.Log("Wave number set to be shown.");
        doShowWaveNumberOnShow = true;
    }

    /// <summary>
    /// Shows the banner with the failure text for WAVE_INFO_TIME seconds and turns off the touch
    /// stick, right pad and crosshair. Unlike waveComplete, it leaves the player's move and fire
    /// permissions as they are.
    /// </summary>
    public void waveFailed()
    {
        waveInfoTime = WAVE_INFO_TIME;
        waveInfoVisibilityObj.isVisible = true;
        waveNumberVisibilityObj.isVisible = true;
        waveLabelVisibilityObj.isVisible = true;
        waveNumberTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Game/Wave");
        waveNumberTextObj.PollTextProperties();
        waveNumberNumberTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Game/WaveFailed");
        waveNumberNumberTextObj.PollTextProperties();

        leftControlStick.enableDisable(false);
        rightPadObj.isActive = false;
        crossHairsObj.isActive = false;
    }

    /// <summary>
    /// Shows the completion text on the banner, stops the player from moving and firing, and turns
    /// off the touch controls.
    /// </summary>
    public void waveComplete()
    {
        waveInfoTime = WAVE_INFO_TIME;
        waveInfoVisibilityObj.isVisible = true;
        waveNumberVisibilityObj.isVisible = true;
        waveLabelVisibilityObj.isVisible = true;
        waveNumberTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Game/Wave");
        waveNumberTextObj.PollTextProperties();
        waveNumberNumberTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Game/WaveComplete");
        waveNumberNumberTextObj.PollTextProperties();

        PlayerController.Instance.setCanMove(false);
        PlayerController.Instance.setCanFire(false);

        leftControlStick.enableDisable(false);
        rightPadObj.isActive = false;
        crossHairsObj.isActive = false;
    }

    protected override void updateScreen()
    {
        // Chevrons are only updated once a player instance has been found and cached.
        if (findPlayer())
        {
            // The float casts keep the ratio fractional. Chevron i shows while i/15 < percent: at
            // half health chevrons 0 to 7 show (7/15 ≈ 0.467, 8/15 ≈ 0.533), at zero none show,
            // and at full health all 15 show.
            float percent = Mathf.Clamp01((float)playerScript.currentHealth / (float)playerScript.startingHealth);
            float shareOfThePie = 1f / NUM_CHEVRONS;
            for (int i = 0; i < NUM_CHEVRONS; i++)
            {
                healthChevronsVisibilityObjs[i].isVisible = shareOfThePie * i < percent;
            }
        }
        // Counts down only while positive, so the banner is hidden once, on the frame the timer
        // crosses zero.
        if (waveInfoTime > 0f)
        {
            waveInfoTime -= Time.deltaTime;
            if (waveInfoTime <= 0f)
            {
                waveInfoVisibilityObj.isVisible = false;
                waveNumberVisibilityObj.isVisible = false;
                waveLabelVisibilityObj.isVisible = false;
            }
        }
        // Ally chevrons use the same rule as the player's, and stay as they are when there is no
        // ally or it has no Actor.
        GameObject ally = AllyManager.Instance.getAllyInstance();
        if (ally != null)
        {
            Actor allyActor = ally.GetComponent<Actor>();
            if (allyActor != null)
            {
                float percent = Mathf.Clamp01((float)allyActor.currentHealth / (float)allyActor.startingHealth);
                float shareOfThePie = 1f / NUM_CHEVRONS;
                for (int i = 0; i < NUM_CHEVRONS; i++)
                {
                    allyHealthChevronsVisibilityObjs[i].isVisible = shareOfThePie * i < percent;
                }
            }
        }
        if (playerScript != null && wasAutoFire != playerScript.AutoFire)
        {
            wasAutoFire = playerScript.AutoFire;
        }

        // Eases the shown currency toward the real value instead of jumping to it.
        int currency = Facades<PlayerDataFacade>.Instance.getCurrency();
        if (displayCurrency != currency)
        {
            float currencyDiff = Mathf.Abs(displayCurrency - currency);
            // Snaps once the gap is under 1% of the target; for a target of 1000 it snaps when
            // within 10.
            if (currencyDiff < currency * 0.01f)
            {
                displayCurrency = currency;
            }
            else
            {
                // Otherwise moves by twice the remaining gap per second, so the step shrinks as
                // the gap closes. For example, from 100 toward 200 at 0.02 s per frame, the step
                // is 100 × 0.02 × 2 = 4, giving 104.
                displayCurrency += currencyDiff * Time.deltaTime * (displayCurrency > currency ? -2f : 2f);
            }
            currencyTextObj.textid = Mathf.FloorToInt(displayCurrency).ToString();
        }

        // The stick is read only on platforms with touch controls. Its x goes to x of the movement
        // vector and its y, negated, goes to z, with y set to 0.
        if (!Application.isWebPlayer && Application.platform != RuntimePlatform.WindowsPlayer)
        {
            Vector2 leftStickDirection = leftControlStick.update();
            if (Facades<UserInputFacade>.Instance != null)
            {
                Facades<UserInputFacade>.Instance.movementVector = new Vector3(leftStickDirection.x, 0, -leftStickDirection.y);
            }
        }

        // Each kind draws from its own pool, so many enemies on screen cannot use up the brain or
        // pickup icons.
        updateTracking(BRAIN_TAG, ref brainIcons, ref brainIconsTracking);
        updatePickupTracking(PICK_UP_TAG, ref pickupIcons, ref pickupIconsTracking);
        updateTracking(ENEMY_TAG, ref henchmanIcons, ref henchmanIconsTracking);
        foreach (GUIObjectMover mover in movableObjects)
        {
            mover.update();
        }
        // The enemy text is rebuilt only when the dead count changes.
        if (lastEnemyNumber != eWM.numSpawnedDead)
        {
            updateEnemyNumberTextField();
        }
        updateItemButton();
        // Keyboard or controller actions from the input facade reuse the same handlers as the
        // on-screen buttons.
        if (Facades<UserInputFacade>.Instance.toggleWeapon)
        {
            onWeaponToggleButtonPressed();
        }
        if (Facades<UserInputFacade>.Instance.back)
        {
            onPauseButtonPressed();
        }
    }

    /// <summary>
    /// Shows dead-so-far over total, with ?? as the total from the last wave definition onward.
    /// With 5 wave definitions, wave index 4 shows text such as 3/??.
    /// </summary>
    private void updateEnemyNumberTextField()
    {
        string totalNumber = eWM.currentWaveIdx >= eWM.waveDefinitions.Length - 1 ? "??" : eWM.totalNumber.ToString();
        enemyNumberTextObj.textid = string.Format("{0}/{1}", eWM.numSpawnedDead, totalNumber);
        enemyNumberTextObj.PollTextProperties();
        lastEnemyNumber = eWM.numSpawnedDead;
    }

    private void onFireButtonDown()
    {
    }

    private void onFireButtonReleased()
    {
    }

    private void updateItemButton()
    {
        // Redraws only when the pickup manager's item name differs from the cached one; the name
        // noItem hides the button and icon and shows the disabled graphic.
        if (displayItemName != PickupManager.Instance.getCurrentItemName())
        {
            displayItemName = PickupManager.Instance.getCurrentItemName();

            if (displayItemName == "noItem")
            {
                itemButton.isVisible = false;
                itemIcon.isVisible = false;
                itemButtonDisabledVisibilityObj.isVisible = true;
            }
            else
            {
                itemButton.isVisible = true;
                itemIcon.setItemIcon(displayItemName);
                itemButtonDisabledVisibilityObj.isVisible = false;
            }
        }
        // With no item held there is nothing to press.
        if (displayItemName == "noItem")
        {
            return;
        }
        // Ignores clicks until the delay runs out; onShow and OnRefresh reset the delay to
        // ITEM_BUTTON_DELAY.
        if (itemButtonDelay > 0)
        {
            itemButtonDelay -= AudioFacade.REAL_DELTA_TIME;
            return;
        }
        Rect buttonLocation = itemButton.buttonGUIObject.screenBounds;
        bool interacted = false;
        // Unity's mouse position counts y up from the bottom, so y is flipped to count down from
        // the top before it is tested against the button's screen bounds.
        Vector2 mousePos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
        // A press is the left mouse button released inside the button, or the item action from the
        // input facade.
        interacted = Input.GetKeyUp("mouse 0") && buttonLocation.Contains(mousePos);
        if (interacted || Facades<UserInputFacade>.Instance.itemMenu)
        {
            onItemMenuButtonPressed();
        }
    }

    /// <summary>
    /// Gives idle icons to tagged objects that are off-screen and not yet tracked. It then advances
    /// every tracked icon and sends any whose updateTracking returns false back to the idle queue,
    /// hidden. Nothing happens until a camera is available.
    /// </summary>
    private void updateTracking(string trackingTag, ref Queue<IconManager> unusedIconQueue, ref List<IconManager> currentTrackingList)
    {
        // If no camera was found at initialise, this tries the follow camera, and tries again each
        // frame until one exists.
        if (cameraToUseForTracking == null)
        {
            cameraToUseForTracking = CameraFollowScript.CurrentCamera;
            if (cameraToUseForTracking == null)
            {
                return;
            }
        }
        // Add new icons if they are needed.
        if (unusedIconQueue.Count > 0)
        {
            List<GameObject> foundObjects = new List<GameObject>();
            PrefabSpawner.FindGameObjectsWithTag(trackingTag, ref foundObjects);
            for (int i = 0; i < foundObjects.Count; i++)
            {
                // Skips objects that already have an icon, so no object ever gets two.
                bool alreadyAdded = false;
                foreach (IconManager iconManager in currentTrackingList)
                {
                    if (foundObjects[i] == iconManager.objectTracked)
                    {
                        alreadyAdded = true;
                    }
                }
                if (!alreadyAdded)
                {
                    // Off-screen means more than 5 pixels past any edge. On a 1024-wide screen, x
                    // = 1030 gets an icon and x = 1028 does not; objects on screen get none.
                    Vector3 screenLocation = cameraToUseForTracking.WorldToScreenPoint(foundObjects[i].transform.position);
                    // check if the object is off-screen.
                    if (screenLocation.x < -5 || screenLocation.x > Screen.width + 5 || screenLocation.y < -5 ||
                        screenLocation.y > Screen.height + 5)
                    {
                        IconManager iconManager = unusedIconQueue.Dequeue();
                        iconManager.startTracking(foundObjects[i], cameraToUseForTracking);
                        iconManager.isVisible = true;
                        currentTrackingList.Add(iconManager);
                    }
                }
                // Stops scanning once the pool is empty, since no more icons can be handed out.
                if (unusedIconQueue.Count == 0)
                {
                    break;
                }
            }
        }
        // Update tracked icons and remove ones that should be dead.
        for (int i = currentTrackingList.Count - 1; i >= 0; i--)
        {
            // The loop runs backwards so RemoveAt can drop the current entry without skipping the
            // next one.
            if (!currentTrackingList[i].updateTracking())
            {
                unusedIconQueue.Enqueue(currentTrackingList[i]);
                currentTrackingList[i].isVisible = false;
                currentTrackingList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Moves all tracked icons back into the idle queue and then hides every icon in it, leaving
    /// the tracking list empty.
    /// </summary>
    private void clearTracking(ref Queue<IconManager> unusedIconQueue, ref List<IconManager> currentTrackingList)
    {
        for (int i = currentTrackingList.Count - 1; i >= 0; i--)
        {
            unusedIconQueue.Enqueue(currentTrackingList[i]);
            currentTrackingList.RemoveAt(i);
        }
        foreach (IconManager iconManager in unusedIconQueue)
        {
            iconManager.isVisible = false;
        }
    }

    /// <summary>
    /// Same steps as clearTracking, for the pickup icon type.
    /// </summary>
    private void clearPickupTracking(ref Queue<PickupIconManager> unusedIconQueue, ref List<PickupIconManager> currentTrackingList)
    {
        for (int i = currentTrackingList.Count - 1; i >= 0; i--)
        {
            unusedIconQueue.Enqueue(currentTrackingList[i]);
            currentTrackingList.RemoveAt(i);
        }
        foreach (PickupIconManager iconManager in unusedIconQueue)
        {
            iconManager.isVisible = false;
        }
    }

    /// <summary>
    /// Same steps as updateTracking, for PickupIconManager icons, so a change to one should be made
    /// to both.
    /// </summary>
    private void updatePickupTracking(string trackingTag, ref Queue<PickupIconManager> unusedIconQueue, ref List<PickupIconManager> currentTrackingList)
    {
        if (cameraToUseForTracking == null)
        {
            cameraToUseForTracking = CameraFollowScript.CurrentCamera;
            if (cameraToUseForTracking == null)
            {
                return;
            }
        }
        // Add new icons if they are needed.
        if (unusedIconQueue.Count > 0)
        {
            List<GameObject> foundObjects = new List<GameObject>();
            PrefabSpawner.FindGameObjectsWithTag(trackingTag, ref foundObjects);
            for (int i = 0; i < foundObjects.Count; i++)
            {
                bool alreadyAdded = false;
                foreach (PickupIconManager iconManager in currentTrackingList)
                {
                    if (foundObjects[i] == iconManager.objectTracked)
                    {
                        alreadyAdded = true;
                    }
                }
                if (!alreadyAdded)
                {
                    // Uses the same 5-pixel off-screen margin as updateTracking.
                    Vector3 screenLocation = cameraToUseForTracking.WorldToScreenPoint(foundObjects[i].transform.position);
                    // check if the object is off-screen.
                    if (screenLocation.x < -5 || screenLocation.x > Screen.width + 5 || screenLocation.y < -5 ||
                        screenLocation.y > Screen.height + 5)
                    {
                        PickupIconManager iconManager = unusedIconQueue.Dequeue();
                        iconManager.startTracking(foundObjects[i], cameraToUseForTracking);
                        iconManager.isVisible = true;
                        currentTrackingList.Add(iconManager);
                    }
                }
                if (unusedIconQueue.Count == 0)
                {
                    break;
                }
            }
        }
        // Update tracked icons and remove ones that should be dead.
        for (int i = currentTrackingList.Count - 1; i >= 0; i--)
        {
            if (!currentTrackingList[i].updateTracking())
            {
                unusedIconQueue.Enqueue(currentTrackingList[i]);
                currentTrackingList[i].isVisible = false;
                currentTrackingList.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Caches PlayerController.Instance the first time it is non-null, and afterwards returns true
    /// without reading the singleton again.
    /// </summary>
    private bool findPlayer()
    {
        if (playerScript != null)
        {
            return true;
        }
        playerScript = PlayerController.Instance;
        return playerScript != null;
    }
}
