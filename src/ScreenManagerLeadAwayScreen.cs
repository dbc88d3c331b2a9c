/*
 * Chooses, shows and acts on a message screen after each game ends. gameEnded updates the loss
 * streak, the games-since-message counter and three pack-ownership flags. It then tries the
 * repeat-death, progress and general checks in that order, and the first one that succeeds fills
 * validMessages. onShow needs that list to be non-empty: it picks one entry at random, sets the
 * dialog and button text, spawns a camera rig and a speaking actor, and resets the counter. onHide
 * destroys what onShow spawned, and onAcceptButtonPressed uses the same message and flags to route
 * to the Building screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenManagerLeadAwayScreen : ScreenManagerBase
{
    /// <summary>
    /// One pack for each ownership flag (level, weapon, armour); owning this many disables the
    /// progress and general messages.
    /// </summary>
    private const int TOTAL_NUM_PACKS = 3;
    /// <summary>
    /// With a threshold of 1, every non-infinite-wave loss meets it, because gameEnded increments
    /// loseStreak just before the check.
    /// </summary>
    private const int NUM_LOSES_FOR_MESSAGE = 1;
    /// <summary>
    /// Progress messages fire when the newly reached wave number plus one is a multiple of this,
    /// e.g. newWave 4 or 9.
    /// </summary>
    private const int NUM_WAVES_UNLOCKED_FOR_MESSAGE = 5;

    //This is the number of plays before the game would repeat the lurebar commercial
    private const int NUM_GAMES_BETWEEN_COMMERCIAL_UPGRADE_MESSAGE                = 3;
    /// <summary>
    /// Game-count threshold when exactly one pack is owned; with no packs the threshold is 3, and
    /// with two it is 9.
    /// </summary>
    private const int NUM_GAMES_BETWEEN_COMMERCIAL_UPGRADE_MESSAGES_ONE_SMALL_UPGRADE     = 6;
    private const int NUM_GAMES_BETWEEN_COMMERCIAL_UPGRADE_MESSAGES_TWO_SMALL_UPGRADES    = 9;
    /// <summary>
    /// Assigned in initialise; it stays null until this screen has been initialised.
    /// </summary>
    private static ScreenManagerLeadAwayScreen _instance;

    /// <summary>
    /// Rebuilt by gameEnded and its checks; onShow draws the shown message from it at random.
    /// </summary>
    private List<LeadAwayMessage> validMessages = new List<LeadAwayMessage>();
    private int winStreak;
    /// <summary>
    /// Counts consecutive losses; it is set to zero by a win and by checkForRepeatDeathMessage.
    /// </summary>
    private int loseStreak;
    /// <summary>
    /// Incremented once per non-infinite-wave game and reset only in onShow, so rounds that queue a
    /// message which is never shown keep counting.
    /// </summary>
    private int numGamesSinceLastMessage;
    /// <summary>
    /// Ranges 0 to 3, recomputed from the three flags in every non-infinite-wave gameEnded.
    /// </summary>
    private int numPacksOwned;
    private TopBarManager topBarManager;
    /// <summary>
    /// Set in onShow and read again by onAcceptButtonPressed, so the button acts on the message
    /// that is on screen.
    /// </summary>
    private LeadAwayMessage currentMessageType;
    private GUIEd_Object staticBackgroundImageObj;
    /// <summary>
    /// Its screen bounds become the camera's pixel rectangle in onShow.
    /// </summary>
    private GUIEd_Object staticBackgroundImageObjWOBorder;
    private GUIEd_Object dialogTextObj;
    private GUIEd_Object acceptButtonTextObj;
    private GUIEd_Object refuseButtonTextObj;
    /// <summary>
    /// The three flags are recomputed in gameEnded; the checks read them, and so does the accept
    /// routing after the screen is shown.
    /// </summary>
    private bool hasLevelPackOne;
    private bool hasWeaponPackOne;
    private bool hasArmourPackOne;
    /// <summary>
    /// Both objects are spawned in onShow and destroyed in onHide.
    /// </summary>
    private GameObject camAndPosition;
    private GameObject hdActor;

    /// <summary>
    /// Animation clip names removed from a hero actor in onShow's default branch; a hero that lacks
    /// a name is simply skipped.
    /// </summary>
    private static string[] ANIMS_TO_REMOVE =
    { "shop_idle_bored", "gangnam", "shop_idle_flex", "shop_idle_look_over_shoulder", "shop_idle_pistol", "shop_idle_robot",
        "shop_idle_shake_out", "shop_idle_starjump", "shop_idle_stretch", "shop_idle_warm_up" };

    public static ScreenManagerLeadAwayScreen Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Returns true when validMessages holds at least one message for onShow; false means no check
    /// matched and the list is empty.
    /// </summary>
    public bool gameEnded(bool didWin)
    {   

        if (didWin)
        {
            // An infinite-wave win offers only YOU_WIN and returns early. The streaks, the
            // games-since-message counter and the pack flags are not updated for this round.
            if (Facades<GameFacade>.Instance.IsInfiniteWave)
            {
                validMessages.Clear();
                validMessages.Add(LeadAwayMessage.YOU_WIN);
                return true;
            }
            else
            {
                loseStreak = 0;
                winStreak++;
            }
        }
        else
        {
            loseStreak++;
            winStreak = 0;
        }

        // Counts this game toward the general message's game threshold.
        numGamesSinceLastMessage++;

        // Cleared first so a flag from an earlier round can't persist; it is set only if
        // "levelPackOne" appears among the returned categories.
        hasLevelPackOne = false;
        string[] levelCategories = Facades<PlayerDataFacade>.Instance.getLevelCategories(true);
        foreach(string category in levelCategories)
        {
            if (category == "levelPackOne")
            {
                hasLevelPackOne = true;
                break;
            }
        }

        hasWeaponPackOne = false;
        string[] weaponCategories = Facades<PlayerDataFacade>.Instance.getWeaponCategories(true);
        foreach (string category in weaponCategories)
        {
            // Compares against index 2 of the weapon category strings; the armour check below uses
            // index 2 of its own table in the same way.
            if (category == Weapon.WEAPON_CATEGORY_STRINGS[2])
            {
                hasWeaponPackOne = true;
                break;
            }
        }

        hasArmourPackOne = false;
        string[] armourCategories = Facades<PlayerDataFacade>.Instance.getArmourCategories(true);
        foreach (string category in armourCategories)
        {
            if (category == Armour.ARMOUR_CATEGORY_STRINGS[2])
            {
                hasArmourPackOne = true;
                break;
            }
        }

        // Cleared before the checks, since each check only appends.
        validMessages.Clear();

        // Example: the level pack and the armour pack owned, the weapon pack not, gives 1 + 0 + 1
        // = 2.
        numPacksOwned = (hasLevelPackOne ? 1 : 0) +
                        (hasWeaponPackOne ? 1 : 0) +
                        (hasArmourPackOne ? 1 : 0);

        // The order sets priority. Because a loss raises loseStreak to at least 1, every loss
        // takes the repeat-death branch. After a win loseStreak is 0, so only wins reach the
        // progress and general checks.
        if (checkForRepeatDeathMessage())
        {
            return true;
        }
        else if (checkForProgressMessage())
        {
            return true;
        }
        else if (checkForGeneralMessage())
        {
            return true;
        }

        return false;
    }

    private bool checkForProgressMessage()
    {
        // Skipped on the web player, in demo mode, or when all three packs are owned.
        if (UnityEngine.Application.isWebPlayer || GameFacade.IS_DEMO_MODE || numPacksOwned >= TOTAL_NUM_PACKS)
        {
            return false;
        }

        string level = Facades<GameFacade>.Instance.getCurrentLevelName();
        float newProgress = Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer(level, "progress").StatValue;
        // Both progress values are mapped to wave numbers and floored, so fractional progress
        // inside a wave counts as that wave.
        int lastWave = Mathf.FloorToInt(Facades<LevelSettingsFacade>.Instance.getWaveByProgress(level, Facades<GameFacade>.Instance.lastProgress));
        int newWave = Mathf.FloorToInt(Facades<LevelSettingsFacade>.Instance.getWaveByProgress(level, newProgress));

        // Needs an actual wave increase. Example: lastWave 3 and newWave 4 give (4 + 1) % 5 == 0,
        // so it fires; lastWave 4 and newWave 4 don't.
        if (lastWave < newWave && ((newWave + 1) % NUM_WAVES_UNLOCKED_FOR_MESSAGE) == 0)
        {
            if (!hasLevelPackOne)
            {
                validMessages.Add(LeadAwayMessage.HELP_3);
                validMessages.Add(LeadAwayMessage.HELP_4);
            }

            // Only these three level names add a taunt; other levels add nothing here.
            switch (Facades<GameFacade>.Instance.getCurrentLevelName())
            {
                case "Scrapyard":
                    {
                        validMessages.Add(LeadAwayMessage.TAUNT_3_Scrapyard);
                        break;
                    }
                case "ShoppingMall":
                    {
                        validMessages.Add(LeadAwayMessage.TAUNT_3_ShoppingMall);
                        break;
                    }
                case "Stadium":
                    {
                        validMessages.Add(LeadAwayMessage.TAUNT_3_Staduim);
                        break;
                    }
            }

            // The list can still be empty, e.g. with the level pack owned on an unlisted level,
            // and then the general check runs instead.
            return validMessages.Count > 0;
        }

        return false;
    }

    private bool checkForRepeatDeathMessage()
    {
        // Adds both hints so onShow picks one of them at random.
        if (loseStreak >= NUM_LOSES_FOR_MESSAGE)
        {
            validMessages.Add(LeadAwayMessage.HINT_6);
            validMessages.Add(LeadAwayMessage.HINT_7);
            // Starts the streak again from zero after the hints are queued.
            loseStreak = 0;

            return true;
        }

        return false;
    }

    private bool checkForGeneralMessage()
    {
        // Like the progress check, this is skipped on the web player and in demo mode.
        if ( UnityEngine.Application.isWebPlayer || GameFacade.IS_DEMO_MODE )
        {
            return false;
        }

        // Despite its name, this holds a number of games, not waves, compared with
        // numGamesSinceLastMessage.
        int numWaves;

        switch ( numPacksOwned )
        {
        // Values outside 0 to 3 use the same threshold as owning no packs.
        default:
        case 0:
            {
                numWaves = NUM_GAMES_BETWEEN_COMMERCIAL_UPGRADE_MESSAGE;
                break;
            }
        case 1:
            {
                numWaves = NUM_GAMES_BETWEEN_COMMERCIAL_UPGRADE_MESSAGES_ONE_SMALL_UPGRADE;
                break;
            }
        case 2:
            {
                numWaves = NUM_GAMES_BETWEEN_COMMERCIAL_UPGRADE_MESSAGES_TWO_SMALL_UPGRADES;
                break;
            }
        // With every pack owned there is nothing left to suggest, so no general message is queued.
        case 3:
            {
                return false;
            }
        }

        // Example: with one pack owned, the message needs at least 6 counted games since the last
        // shown message.
        if (numGamesSinceLastMessage >= numWaves)
        {
            // The taunts
            validMessages.Add(LeadAwayMessage.TAUNT_1);
            // Both taunts are always added, so a true result always leaves a non-empty list.
            validMessages.Add(LeadAwayMessage.TAUNT_2);

            // Help 1 and Help 2 to suggest upgrade
            if (!hasLevelPackOne)
            {
                validMessages.Add(LeadAwayMessage.HELP_1);
                validMessages.Add(LeadAwayMessage.HELP_2);
            }

            // Goods to suggest upgrade
            if (!hasArmourPackOne)
            {
                validMessages.Add(LeadAwayMessage.GOOD_3);
                validMessages.Add(LeadAwayMessage.GOOD_4);
            }

            // Goods to suggest upgrade
            if (!hasWeaponPackOne)
            {
                validMessages.Add(LeadAwayMessage.GOOD_1);
                validMessages.Add(LeadAwayMessage.GOOD_2);
            }

            return true;
        }

        return false;
    }

    protected override void initialise()
    {
        // Makes this the instance returned by Instance.
        _instance = this;

        // The remaining GUI objects are looked up by their paths in the screen hierarchy.
        staticBackgroundImageObj = _screen.GetGUIObject("contentPanel/leadawayImg");
        staticBackgroundImageObjWOBorder = _screen.GetGUIObject("contentPanel/leadawayImg/leadawayImgWOBorder");
        dialogTextObj = _screen.GetGUIObject("contentPanel/textPanelBG/instructText");
        acceptButtonTextObj = _screen.GetGUIObject("AcceptButton/Label");
        refuseButtonTextObj = _screen.GetGUIObject("RefuseButton/Label");

        topBarManager = new TopBarManager(_screen.GetGUIObject("titleBar"));

        base.initialise();
    }

    protected override void onShow()
    {
        // The int overload of Random.Range excludes its maximum, so every index from 0 to Count -
        // 1 can be chosen; the list must hold at least one entry.
        currentMessageType = validMessages[UnityEngine.Random.Range(0, validMessages.Count)];
		UnityEngine.Debug.Log("ScreenManagerLeadAwayScreen: Next message type [" + currentMessageType + "]");

        // Each message sets the dialog text and both button labels from localisation keys.
        switch (currentMessageType)
        {
            case LeadAwayMessage.HELP_3:
            {
                dialogTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/GreatWork");
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/YesSir");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/NoSir");
                break;
            }
            case LeadAwayMessage.HELP_4:
            {
                dialogTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/KeepItUpHero");
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/YesSir");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/NoSir");
                break;
            }
            case LeadAwayMessage.TAUNT_3_Scrapyard:
            {
                dialogTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/MoreScrap");
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/BringIt");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/NoWay");
                break;
            }
            case LeadAwayMessage.TAUNT_3_ShoppingMall:
            {
                dialogTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/TodaysSpecial");
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/BringIt");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/NoWay");
                break;
            }
            case LeadAwayMessage.TAUNT_3_Staduim:
            {
                dialogTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/Stadium");
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/BringIt");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/NoWay");
                break;
            }
            case LeadAwayMessage.HINT_6:
            {
                dialogTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint6");
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/Upgrade");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/NoThanks");
                break;
            }
            case LeadAwayMessage.HINT_7:
            {
                dialogTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Loading/Hint7");
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/Upgrade");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/NoThanks");
                break;
            }
            case LeadAwayMessage.TAUNT_1:
            {
                dialogTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/Description");
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/BringIt");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/NoWay");
                break;
            }
            case LeadAwayMessage.TAUNT_2:
            {
                dialogTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/UpgradeNowSmash");
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/BringIt");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/NoWay");
                break;
            }
            case LeadAwayMessage.HELP_1:
            {
                dialogTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/Zib");
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/AcceptMissions");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/DeclineMissions");
                break;
            }
            case LeadAwayMessage.HELP_2:
            {
                dialogTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/Zib2");
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/AcceptMissions");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/DeclineMissions");
                break;
            }
            case LeadAwayMessage.GOOD_1:
            {
                dialogTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/TheGoodStuff");
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/YeahBaby");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/NoThanks");
                break;
            }
            case LeadAwayMessage.GOOD_2:
            {
                dialogTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/BigGuns");
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/YeahBaby");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/NoThanks");
                break;
            }
            case LeadAwayMessage.GOOD_3:
            {
                dialogTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/DoubleHard");
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/BuyNow");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/NoThanks");
                break;
            }
            case LeadAwayMessage.GOOD_4:
            {
                dialogTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/ImpressFriends");
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/Yes");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/No");
                break;
            }
            case LeadAwayMessage.YOU_WIN:
            {
                // The English template has its placeholder replaced by the localised
                // "Level/<current level>" string, e.g. the key "Level/City".
                string message = "Congratulations! The [levelName] has been cleared of brains! Well Done!";
                string levelName = Facades<LocalisationFacade>.Instance.GetString(
                    string.Format("Level/{0}", Facades<GameFacade>.Instance.getCurrentLevelName()));

                dialogTextObj.textid = message.Replace("[levelName]", levelName);
                acceptButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/Yes");
                refuseButtonTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Lure/No");
                break;                    
            }
        }

        // Called on all three text objects after their text has been assigned.
        dialogTextObj.PollTextProperties();
        acceptButtonTextObj.PollTextProperties();
        refuseButtonTextObj.PollTextProperties();

        // The rig and the actor both spawn at this shared distant point; the actor is then moved
        // relative to the rig.
        Vector3 hidingPos = new Vector3(1000, 1000, 1000);
        Vector3 offset = Vector3.zero;
        Transform bone;
        Vector3 camRotation = Vector3.zero;
        // Only City sets a rotation, of about 177 degrees around Y; the other levels listed and
        // any unlisted level keep zero rotation.
        switch (Facades<GameFacade>.Instance.getCurrentLevelName())
        { 
            case "City":
                {
                    camRotation = new Vector3(0, 176.9176f, 0);
                    break;
                }
            case "Spaceport":
                {
                    break;
                }
            case "Scrapyard":
                {
                    break;
                }
            case "ShoppingMall":
                {
                    break; 
                }
        }

        camAndPosition = PrefabSpawner.Spawn(ResourceLoader.Instance.camAndPosition, hidingPos, Quaternion.Euler(camRotation));

        Camera camComponent = camAndPosition.GetComponentInChildren<Camera>();
        Rect r = staticBackgroundImageObjWOBorder._object.screenBounds;
        // Flips the vertical origin for Camera.pixelRect. Example: Screen.height 768, r.y 100 and
        // height 200 give 768 - 300 = 468.
        r.y = Screen.height - (r.y + r.height);
        camComponent.pixelRect = r;

        // Picks the camera pose, the background and the actor by message group; HELP_3, HELP_4,
        // the GOOD messages and YOU_WIN all end in the default hero branch.
        switch(currentMessageType)
        {
            case LeadAwayMessage.HINT_6:
            case LeadAwayMessage.HINT_7:
            case LeadAwayMessage.HELP_1:
            case LeadAwayMessage.HELP_2:
            case LeadAwayMessage.HELP_5:
            {
                camComponent.transform.localPosition = new Vector3(0, -0.6522827f, 1.521331f);
                camComponent.transform.localEulerAngles = new Vector3(351f, 180f, 0);
                ScreenManagerBase.changeGUIObjectTexture(staticBackgroundImageObj._object, ResourceLoader.Instance.zibLeadAwayBG);
                
                hdActor = PrefabSpawner.Spawn(ResourceLoader.Instance.zibPrefab, hidingPos, Quaternion.Euler(camRotation));

                bone = hdActor.transform.Find("root/middleSpine/head/headTip");
                // Zib gets an extra 0.5 drop on top of the head-tip alignment below.
                offset += new Vector3(0, -0.5f, 0);
                break;
            }
            case LeadAwayMessage.TAUNT_1:
            case LeadAwayMessage.TAUNT_2:
            case LeadAwayMessage.TAUNT_3_Scrapyard:
            case LeadAwayMessage.TAUNT_3_Staduim:
            case LeadAwayMessage.TAUNT_3_ShoppingMall:
            {
                camComponent.transform.localPosition = new Vector3(0, -0.6522827f, 1.521331f);
                camComponent.transform.localEulerAngles = new Vector3(351f, 180f, 0);
                ScreenManagerBase.changeGUIObjectTexture(staticBackgroundImageObj._object, ResourceLoader.Instance.enemyLeadAwayBG);
                
                // The enemy comes from EnemyManager, and its head tip is found under a different
                // bone path from Zib's.
                NamedEnemyDefinition namedEnemy = EnemyManager.Instance.getNamedEnemy();
                hdActor = namedEnemy.getNamedEnemyHD(hidingPos, Quaternion.Euler(camRotation));

                bone = hdActor.transform.Find("root/waist/middleSpine/head/headTip");
                break;
            }
            case LeadAwayMessage.YOU_WIN:
            {
                camComponent.transform.localPosition = new Vector3(0, -0.3342285f, 1.465221f);
                camComponent.transform.localEulerAngles = new Vector3(10f, 180f, 0);
                ScreenManagerBase.changeGUIObjectTexture(staticBackgroundImageObj._object, ResourceLoader.Instance.heroLeadAwayBG);

                // The YOU_WIN case spawns no actor of its own; a random hero gives the win
                // message, as in the default case.
                goto default;
            }
            default:
            {
                camComponent.transform.localPosition = new Vector3(0, -0.3342285f, 1.465221f);
                camComponent.transform.localEulerAngles = new Vector3(10f, 180f, 0);
                ScreenManagerBase.changeGUIObjectTexture(staticBackgroundImageObj._object, ResourceLoader.Instance.heroLeadAwayBG);

                AllyDefinition namedHero = AllyManager.Instance.GetRandomHero();
                hdActor = namedHero.InstantiateHDPrefab(hidingPos, Quaternion.Euler(camRotation), false);

                // Removes each listed clip the hero has; names with no clip return null and are
                // skipped.
                foreach (string animToRemove in ANIMS_TO_REMOVE)
                {
                    AnimationClip found = hdActor.animation.GetClip(animToRemove);
                    if (found != null)
                    {
                        hdActor.animation.RemoveClip(found);
                    }
                }

                bone = hdActor.transform.Find("root/waist/middleSpine/head/headTip");
                break;
            }
        }

        // Without a head tip, the actor moves only by the fixed part of offset (-0.5 on Y for Zib,
        // otherwise zero).
        if (bone == null)
        {
            Debug.LogWarning("LeadAwayScreen: Unable to find head tip of [" + hdActor.name + "]");
        }
        else
        {
            // Moves the head tip onto the rig's origin. Example: rig at y 1000 and head tip at y
            // 1001.7 give an offset of -1.7, and Zib ends 0.5 lower.
            offset += camAndPosition.transform.position - bone.position;
        }

        hdActor.transform.position += offset;
        // Parented after positioning, so the world placement just computed is kept.
        hdActor.transform.parent = camAndPosition.transform;
        
        // Reset only when a message is actually shown, which restarts the general message's game
        // count.
        numGamesSinceLastMessage = 0;

        topBarManager.updateCurrency();

        Time.timeScale = 1f;
    }

    /// <summary>
    /// Re-runs onShow, picking a message again at random from the same list and spawning a new rig
    /// and actor.
    /// </summary>
    private void OnRefresh()
    {
        onShow();
    }
    protected override void onHide()
    {
        // Removes the actor and rig spawned by the last onShow.
        PrefabSpawner.Destroy(hdActor);
        PrefabSpawner.Destroy(camAndPosition);

        Time.timeScale = 1f;
    }

    public void onAcceptButtonPressed()
    {
        // Starts the music fade with 0.5 before any routing.
        Facades<AudioFacade>.Instance.fadeOutMusic(0.5f);

        // GOOD_1 and GOOD_2 open the weapon pack page, GOOD_3 and GOOD_4 the armour page, HELP_1
        // to HELP_4 the level page, and the hints open the Shop without setting a page.
        switch ( currentMessageType )
        {
            case LeadAwayMessage.GOOD_1:
            case LeadAwayMessage.GOOD_2:
            {
                ScreenManagerUpgradeScreen.Instance.setCurrentPage(UpgradePages.P_WEAPON_PACK_ONE);
                ScreenManagerBuildingScreen.setForMenuLoad("Upgrade");
                break;
            }
            case LeadAwayMessage.GOOD_3:
            case LeadAwayMessage.GOOD_4:
            {
                ScreenManagerUpgradeScreen.Instance.setCurrentPage(UpgradePages.P_ARMOUR_PACK_ONE);
                ScreenManagerBuildingScreen.setForMenuLoad("Upgrade");
                break;
            }
            case LeadAwayMessage.HELP_1:
            case LeadAwayMessage.HELP_2:
            case LeadAwayMessage.HELP_3:
            case LeadAwayMessage.HELP_4:
            {
                ScreenManagerUpgradeScreen.Instance.setCurrentPage(UpgradePages.P_LEVEL_PACK_ONE);
                ScreenManagerBuildingScreen.setForMenuLoad("Upgrade");
                break;
            }
            case LeadAwayMessage.HINT_6:
            case LeadAwayMessage.HINT_7:
            {
                ScreenManagerBuildingScreen.setForMenuLoad("Shop");
                break;
            }
            default:
            {
                // For taunts and YOU_WIN, with no packs owned the combo page opens; otherwise the
                // first pack not owned, checked as level, then armour, then weapon. Example:
                // owning only the level pack selects the armour page. With every pack owned, the
                // page is left as it was.
                if (!hasArmourPackOne && !hasWeaponPackOne && !hasLevelPackOne)
                {
                    ScreenManagerUpgradeScreen.Instance.setCurrentPage(UpgradePages.P_COMBO_PACK_ONE);
                }
                else if (!hasLevelPackOne)
                {
                    ScreenManagerUpgradeScreen.Instance.setCurrentPage(UpgradePages.P_LEVEL_PACK_ONE);
                }
                else if (!hasArmourPackOne)
                {
                    ScreenManagerUpgradeScreen.Instance.setCurrentPage(UpgradePages.P_ARMOUR_PACK_ONE);
                }
                else if (!hasWeaponPackOne)
                {
                    ScreenManagerUpgradeScreen.Instance.setCurrentPage(UpgradePages.P_WEAPON_PACK_ONE);
                }

                ScreenManagerBuildingScreen.setForMenuLoad("Upgrade");
                break;
            }
        }

        // Every branch ends here, leaving for the Building screen with the menu load set above.
        Facades<FlowFacade>.Instance.FollowLink("BuildingScreen");
    }
}
