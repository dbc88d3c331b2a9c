/*
 * Drives the intro menu screen. initialise looks up its buttons, top bar, logo images and version
 * label once. Each show refreshes currency, sets which buttons are visible from the signed-in
 * state, loads the logo textures and, only the first time and only when sign-in is enabled, starts
 * a sign-in check. The sign-in callbacks and a per-frame poll of the account facade's signed-in
 * flag both lead into setButtons, which also decides which incentive pop-up entries to show.
 * Button changes requested while another location is current are stored and replayed on the next
 * show.
 */
using UnityEngine;

public class ScreenManagerIntroMenu : ScreenManagerBase
{
    // ------------------------------------------------------------------
    // properties
    // ------------------------------------------------------------------
    private const string BRAIN_IMAGE_RESOURCE_LOCATION = "brainAttackLogo";
    private const string LEGO_BANNER_RESOURCE_LOCATION = "newHFLogo";
    
    /// <summary>
    /// Keys recorded in player data when the matching button is pressed; setButtons checks them so
    /// each incentive is offered only until its button has been clicked.
    /// </summary>
    private const string CLICK_INCENTIVE_UPGRADE    = "IntroMenuUpgradeButton";
    private const string CLICK_INCENTIVE_MY_ACCOUNT = "IntroMenuMyAccountButton";
    private const string CLICK_INCENTIVE_ENTER_CODE = "IntroMenuEnterCodeButton";
    private const string CLICK_INCENTIVE_SIGN_IN    = "IntroMenuSignInButton";
    
    /// <summary>
    /// Version text for the label: initialise picks WEBPLAYER_VERSION when analytics are enabled,
    /// otherwise STANDALONE_VERSION.
    /// </summary>
    public static string WEBPLAYER_VERSION = "25.0";
    public static string IOS_VERSION = "7.0";
    public static string ANDROID_VERSION = "1.4";
    public static string STANDALONE_VERSION = "1.0";
    
    /// <summary>
    /// Most features have an active button and a disabled twin; setButtons shows one, or neither,
    /// of each pair from sign-in state, demo mode and feature flags.
    /// </summary>
    private ButtonManager enterCodeButton;
    private ButtonManager enterCodeDisabledButton;
    private ButtonManager legoLoginButton;
    private ButtonManager legoLoginDisabledButton;
    private ButtonManager myAccountButton;
    private ButtonManager upgradeButton;
    private ButtonManager upgradeDisabledButton;
    
    private TopBarManager topBarManager;

    private GUIEd_Object upgradeButtonLabel;
    private GUIEd_Object _versionLabel;

    private GUIEd_Object brainImageObject;
    private GUIEd_Object legoBanerObject;

    /// <summary>
    /// Last signed-in state seen; updateScreen compares it with the account facade every frame and
    /// calls setButtons only when the two differ.
    /// </summary>
    private bool wasSignedIn;
    /// <summary>
    /// Stays false until the incentive pop-up screen is found and its RefreshDisplay returns true,
    /// so updateScreen keeps retrying each frame.
    /// </summary>
    private bool hasSetIncentiveScreenToActive;
    private bool hasDoneButtonOverride;

    // lazy force a login in once: once we use this, the button itself will be
    // enough for us to log in
    private bool _hasAutoCheckedLogin;

    /// <summary>
    /// Changing the state of a button while this screen is not the current location
    /// is deferred until the screen is shown again.
    /// This cached value allows us to apply the pending button state later.
    /// </summary>
    private bool _pendingSetButtonRequest;
    /// <summary>
    /// The signed-in value to apply when onShow replays a deferred request; only meaningful while
    /// _pendingSetButtonRequest is true.
    /// </summary>
    private bool _pendingSetButtonValue;

    // ------------------------------------------------------------------
    // methods
    // ------------------------------------------------------------------
    protected override void initialise()
    {
        // Get GuiObjects for the buttons.
        enterCodeButton = new ButtonManager(_screen.GetGUIObject("EnterCodeButton"));
        enterCodeDisabledButton = new ButtonManager(_screen.GetGUIObject("EnterCodeDisabledButton"));
        legoLoginButton = new ButtonManager(_screen.GetGUIObject("LegoLoginButton"));
        legoLoginDisabledButton = new ButtonManager(_screen.GetGUIObject("LegoLoginDisabledButton"));
        myAccountButton = new ButtonManager(_screen.GetGUIObject("MyAccountButton"));
        upgradeButton = new ButtonManager(_screen.GetGUIObject("UpgradeButton"));
        upgradeDisabledButton = new ButtonManager(_screen.GetGUIObject("UpgradeDisabledButton"));

        // Upgrade Button label.
        upgradeButtonLabel = _screen.GetGUIObject("UpgradeButton/Label");

        // Top bar manager.
        topBarManager = new TopBarManager(_screen.GetGUIObject("titleBar"));

        brainImageObject = _screen.GetGUIObject("BrainAttack");
        legoBanerObject = _screen.GetGUIObject("HeroFactory");
        _versionLabel = _screen.GetGUIObject("backgroundPanel/VersionLabel");
        // The version label is optional; without it the rest of initialisation still runs.
        if (_versionLabel != null)
        {
            if (GameFacade.DO_ENABLE_ANALYTICS)
            {
                _versionLabel.textid = WEBPLAYER_VERSION;
            }
            else
            {
                _versionLabel.textid = STANDALONE_VERSION;
            }
            
            // Called after changing textid, as onShow also does for the upgrade label.
            _versionLabel.PollTextProperties();
        }

        // Base initialisation runs only after every field above has been assigned.
        base.initialise();
    }

    /// <summary>
    /// Reapplies button visibility from the current signed-in state; the change is deferred if
    /// IntroMenu is not the current location.
    /// </summary>
    private void OnRefresh()
    {
        Debug.Log("Intro Screen Refreshed After Resolution Changed!");

        // Show or hide buttons as required.
        setButtons(Facades<BrainUserAccountFacade>.Instance.isSignedIn);
    }

    protected override void onShow()
    {
        Debug.Log("Intro Screen Shown!");

        // Show or hide buttons as required.
        topBarManager.updateCurrency();
        setButtons(Facades<BrainUserAccountFacade>.Instance.isSignedIn);

        // Correct upgrade label
        if (Application.isWebPlayer || (Application.isEditor && Application.platform != RuntimePlatform.OSXEditor))
        {
            upgradeButtonLabel.textid = Facades<LocalisationFacade>.Instance.GetString("MainMenu/Mobile");
            upgradeButtonLabel.PollTextProperties();
        }

        // Logos are reloaded on every show because onHide swaps them for a black texture.
        ScreenManagerBase.changeGUIObjectTexture(this.brainImageObject, BRAIN_IMAGE_RESOURCE_LOCATION);
        ScreenManagerBase.changeGUIObjectTexture(this.legoBanerObject, LEGO_BANNER_RESOURCE_LOCATION);

        // Logs the real time since startup at each show.
        Debug.LogWarning(string.Format("---> Took {0:0.00} secs to get here", Time.realtimeSinceStartup));

        if (!this._hasAutoCheckedLogin && GameFacade.DO_ENABLE_SIGN_IN)
        {
            // try to force a brain attack login (if the user is already signed
            // in to brain attack, this will circumnavigate having to click this
            // button - which is poor usability from a customer perspective!)
            Facades<BrainUserAccountFacade>.Instance.CheckSignIn(
                this.NotifySignInSuccess, this.NotifySignInFail);
            // Set straight after starting the check so later shows skip it; after that, the login
            // button handles sign-in.
            this._hasAutoCheckedLogin = true;

            Facades<FlowFacade>.Instance.FollowLink("BuildingScreen");
        }

        this.isVisible = true;

        // Replays a button update that setButtons deferred while another location was current.
        if (this._pendingSetButtonRequest)
        {
            this.setButtons (this._pendingSetButtonValue);
        }
    }

    protected override void onHide()
    {
        // While hidden, both logo images hold the black texture; onShow restores the real ones.
        Texture2D blackTexture = Resources.Load(BLACK_TEXTURE_RESOURCES_LOCATION) as Texture2D;
        ScreenManagerBase.changeGUIObjectTexture(this.brainImageObject, blackTexture);
        ScreenManagerBase.changeGUIObjectTexture(this.legoBanerObject, blackTexture);
        base.onHide();
    }

    /// <summary>
    /// Callback passed to CheckSignIn and SignIn. Setting wasSignedIn here keeps updateScreen from
    /// calling setButtons again once the facade agrees. The sign-in incentive is recorded only on
    /// the first success.
    /// </summary>
    public void NotifySignInSuccess()
    {
        this.wasSignedIn = true;
        //first time they ever sign in:
        if (!Facades<PlayerDataFacade>.Instance.hasClickedIncentive(CLICK_INCENTIVE_SIGN_IN))
        {
            Facades<PlayerDataFacade>.Instance.clickedIncentive(CLICK_INCENTIVE_SIGN_IN);
        }

        this.setButtons(true);
        Facades<FlowFacade>.Instance.GoBack(string.Empty);
        this.topBarManager.updateCurrency();
    }

    public void NotifySignInFail()
    {
        this.wasSignedIn = false;
        this.setButtons(false);
        if (Facades<FlowFacade>.Instance.PreviousLocation != "CopyrightInfoScreen")
        {
            Facades<FlowFacade>.Instance.GoBack(string.Empty);
        }
    }

    public void UpdateCurrency()
    {
        this.topBarManager.updateCurrency();
    }

    /// <summary>
    /// Records the sign-in incentive before the result is known, so its pop-up hint stops even if
    /// sign-in fails. It then shows BuildingScreen, which the sign-in callbacks leave through
    /// GoBack.
    /// </summary>
    public void OnLoginPressed()
    {
        Facades<PlayerDataFacade>.Instance.clickedIncentive(CLICK_INCENTIVE_SIGN_IN);
        this.topBarManager.updateCurrency();
        Facades<FlowFacade>.Instance.FollowLink("BuildingScreen");
        Facades<BrainUserAccountFacade>.Instance.SignIn(this.NotifySignInSuccess, this.NotifySignInFail);
    }
    #region

    // -----------------------
    /// <summary>
    /// Sets the buttons available on this screen, given the signed in state.
    /// </summary>
    /// <param name="isSignedIn">If set to <c>true</c> the user has signed in.</param>
    private void setButtons(bool isSignedIn)
    {
        // Buttons change only while IntroMenu is the current location; otherwise the value is
        // stored for onShow, and a later call overwrites an earlier pending value.
        if (Facades<FlowFacade>.Instance.CurrentLocation != "IntroMenu")
        {
            this._pendingSetButtonRequest = true;
            this._pendingSetButtonValue = isSignedIn;
            return;
        }
        this._pendingSetButtonRequest = false;

        // Enable/disable appropriate buttons.
        enterCodeButton.enableDisable(isSignedIn && GameFacade.DO_ENABLE_SIGN_IN);
        // Example: signed in, sign-in enabled, not demo gives EnterCode and MyAccount enabled
        // while EnterCodeDisabled, LegoLogin and LegoLoginDisabled are hidden. With sign-in
        // disabled, all five sign-in buttons are hidden.
        enterCodeDisabledButton.enableDisable(!isSignedIn && GameFacade.DO_ENABLE_SIGN_IN);
        myAccountButton.enableDisable(isSignedIn && GameFacade.DO_ENABLE_SIGN_IN);
        legoLoginButton.enableDisable(!GameFacade.IS_DEMO_MODE && !isSignedIn && GameFacade.DO_ENABLE_SIGN_IN);
        legoLoginDisabledButton.enableDisable(GameFacade.IS_DEMO_MODE && GameFacade.DO_ENABLE_SIGN_IN);
        // Upgrade is enabled only outside demo mode, with upgrades on and product data loaded. The
        // disabled twin covers demo mode and the wait for data, and updateScreen swaps them once
        // the data arrives.
        upgradeButton.enableDisable(!GameFacade.IS_DEMO_MODE && GameFacade.DO_ENABLE_UPGRADES && ScreenManagerUpgradeScreen.Instance.HasGotProductData);
        upgradeDisabledButton.enableDisable(GameFacade.IS_DEMO_MODE || (!GameFacade.IS_DEMO_MODE && GameFacade.DO_ENABLE_UPGRADES && !ScreenManagerUpgradeScreen.Instance.HasGotProductData));

        PlayerDataFacade pdf = Facades<PlayerDataFacade>.Instance;

        // Incentive slot 0 (upgrade) needs a non-demo build outside the web player and editor, and
        // an unclicked upgrade incentive; sign-in state does not matter.
        ScreenManagerIncentivePopUp.DO_SHOW_INCENTIVES[0] = (!GameFacade.IS_DEMO_MODE && !Application.isWebPlayer && !Application.isEditor && !pdf.hasClickedIncentive(CLICK_INCENTIVE_UPGRADE));
        // Slot 1: signed out with sign-in enabled and sign-in not yet clicked, or signed in with
        // My Account not yet clicked. Example: not demo, upgrades on, signed out and never clicked
        // sign-in gives true; after signing in it stays true until My Account is clicked.
        ScreenManagerIncentivePopUp.DO_SHOW_INCENTIVES[1] = (
            (!GameFacade.IS_DEMO_MODE && GameFacade.DO_ENABLE_UPGRADES) &&
            ((GameFacade.DO_ENABLE_SIGN_IN && !isSignedIn && !pdf.hasClickedIncentive(CLICK_INCENTIVE_SIGN_IN))
              || (isSignedIn && !pdf.hasClickedIncentive(CLICK_INCENTIVE_MY_ACCOUNT)))
            );
        // Slot 2 (Enter Code) needs a signed-in user who has not yet clicked Enter Code.
        ScreenManagerIncentivePopUp.DO_SHOW_INCENTIVES[2] = (!GameFacade.IS_DEMO_MODE && GameFacade.DO_ENABLE_UPGRADES && (isSignedIn && !pdf.hasClickedIncentive(CLICK_INCENTIVE_ENTER_CODE)));

        // Redraws the pop-up from the flags just set.
        ScreenManagerIncentivePopUp.RefreshDisplay();
    }
    #endregion

    #region
    // -----------------------
    /// <summary>
    /// Shows the Upgrade Screen.
    /// </summary>
    public void OnUpgradePressed()
    {
        // Runs before either branch, so both the promo and the upgrade path get it.
        this.OnNavigateButtonRelease();

        // Demo mode and the web player go to WebUpgradePromo without recording the upgrade
        // incentive click.
        if (GameFacade.IS_DEMO_MODE || Application.isWebPlayer)
        {
            Facades<FlowFacade>.Instance.FollowLink("WebUpgradePromo");
            return;
        }
        Facades<PlayerDataFacade>.Instance.clickedIncentive(CLICK_INCENTIVE_UPGRADE);

        Facades<FlowFacade>.Instance.FollowLink("Upgrade");
    }
    #endregion
    #region
    // -----------------------
    /// <summary>
    /// Shows the Enter Code Screen.
    /// </summary>
    public void OnEnterCodePressed()
    {
        // The demo path neither calls OnNavigateButtonRelease nor records the Enter Code
        // incentive.
        if (GameFacade.IS_DEMO_MODE)
        {
            // set next type of popup to coming soon then go to that screen
            ScreenManagerQuestionPopUp.setNextPopUpType(QuestionPopUpType.COMING_SOON);
            Facades<FlowFacade>.Instance.FollowLink("QuestionPopUp");
        }
        else
        {
            this.OnNavigateButtonRelease();
            Facades<PlayerDataFacade>.Instance.clickedIncentive(CLICK_INCENTIVE_ENTER_CODE);

            Facades<FlowFacade>.Instance.FollowLink("Enter Code");
        }
    }
    #endregion
    #region
    // -----------------------
    /// <summary>
    /// Shows the My Account Screen.
    /// </summary>
    public void OnMyAccountPressed()
    {
        this.OnNavigateButtonRelease();
        Facades<PlayerDataFacade>.Instance.clickedIncentive(CLICK_INCENTIVE_MY_ACCOUNT);
        Facades<FlowFacade>.Instance.FollowLink("My Account");
    }
    #endregion
    #region
    // -----------------------
    /// <summary>
    /// Follows the Play link.
    /// </summary>
    public void OnPlayPressed()
    {
        this.OnNavigateButtonRelease();
        Facades<FlowFacade>.Instance.FollowLink("Play");
    }
    #endregion
    #region
    // -----------------------
    /// <summary>
    /// Updates this screen every frame.
    /// </summary>
    protected override void updateScreen()
    {
        if ((!this.hasSetIncentiveScreenToActive))
        {
            // Looks up IncentivePopUp under the dock's parent. If it is not found, or
            // RefreshDisplay returns false, the lookup repeats next frame.
            DeepThought.Neuron screen = screenDock.getParent().tryGetNeuron("IncentivePopUp");
            if ((screen != null))
            {
                (screen as GUIScreenDock).active = true;
                this.hasSetIncentiveScreenToActive = ScreenManagerIncentivePopUp.RefreshDisplay();
            }
        }

        // Product data may arrive after setButtons ran. This switches to the enabled upgrade
        // button as soon as it does, and the active check keeps the switch from repeating.
        if (!GameFacade.IS_DEMO_MODE && GameFacade.DO_ENABLE_UPGRADES && !upgradeButton.buttonGUIObject.active && ScreenManagerUpgradeScreen.Instance.HasGotProductData)
        {
            upgradeButton.enableDisable(true);
            upgradeDisabledButton.enableDisable(false);
        }

        // In the editor only, forces the signed-in button layout when keys 2 and 4 are both
        // released in the same frame.
        if (Application.isEditor && Input.GetKeyUp(KeyCode.Alpha2) && Input.GetKeyUp(KeyCode.Alpha4))
        {
            this.setButtons(true);
        }

        // Polls the account facade so that sign-in changes made elsewhere still update the
        // buttons.
        if (wasSignedIn != Facades<BrainUserAccountFacade>.Instance.isSignedIn)
        {
            wasSignedIn = Facades<BrainUserAccountFacade>.Instance.isSignedIn;

            // Show or hide buttons as required.
            setButtons(wasSignedIn);
        }
    }
    #endregion
}
