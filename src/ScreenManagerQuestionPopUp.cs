/*
 * Runs one shared pop-up screen whose content depends on a static popUpType: each type picks title
 * and body strings, which of two content panels shows, and which of the OK or Accept/Refuse
 * buttons are enabled. Callers pick the type, and for the progress choice the extra labels,
 * through static setters that update the screen at once only when an instance has registered
 * itself in initialise. onShow rebuilds text and then buttons from the current type, and onHide
 * blanks them. The button handlers act on the current type and mostly close the pop-up through the
 * flow facade's GoBack.
 */
using System;

public class ScreenManagerQuestionPopUp : ScreenManagerBase
{
	/// <summary>
	/// Set in initialise, so it stays null until the screen exists and the static setters skip
	/// their updates until then.
	/// </summary>
	private static ScreenManagerQuestionPopUp _instance;

	public static ScreenManagerQuestionPopUp Instance
	{
		get
		{
			return _instance;
		}
	}

	/// <summary>
	/// Static, so a type chosen before the screen exists is kept and applied by the next onShow.
	/// </summary>
	private static QuestionPopUpType popUpType = QuestionPopUpType.DO_YOU_WANT_TO_EQUIP;
	/// <summary>
	/// Read only by setText for REDEEM_CODE_SUCESS, which replaces "[points]" in the body with this
	/// number (50 gives "50"), so it must be set before that type is applied.
	/// </summary>
	public static int heroPointsGained;

	private VisibilityGroup loadingImage;
	private VisibilityGroup labelAndInput;
	private VisibilityGroup labelOnly;

	private ButtonManager cancelButton;
	private ButtonManager submitButton;
	private ButtonManager okButton;

	private GUIEd_Object submitButtonLabel;
	private GUIEd_Object okButtonLabel;
	private GUIEd_Object cancelButtonLabel;

	private GUIEd_Object titleLabelTextObj;
	private GUIEd_Object labelAndInputTextObj;
	private GUIEd_Object labelAndInputInputTextObj;
	private GUIEd_Object labelOnlyTextObj;

	private GUIEd_Object legoIDLogo;
	private GUIEd_Object laptopLogo;

	private GUIEd_Object legoIDProgressLabel;
	private GUIEd_Object localProgressLabel;

	private GUIEd_Object legoIDPointsLabel;
	private GUIEd_Object localPointsLabel;

	private GUIEd_Object legoIDPointsIcon;
	private GUIEd_Object localPointsIcon;

	private GUIObject loaderAnim;
	private GUIEd_Object loaderAnimEd;

	private const string LEGO_ID_IMAGE_RESOURCE_LOCATION = "legoIdBtn";
	private const string LAPTOP_IMAGE_RESOURCE_LOCATION = "laptop";

	/// <summary>
	/// With no instance yet only the stored type changes; setText runs before setButtons.
	/// </summary>
	public static void setNextPopUpType(QuestionPopUpType nextPopUpType)
	{
		popUpType = nextPopUpType;	
		if(_instance != null)
		{
			_instance.setText();
			_instance.setButtons();
		}
	}

	/// <summary>
	/// Unlike the type, this value is not stored, so a call made before initialise is lost;
	/// UnsetButtonsAndText never clears these four labels, so values stay across hides.
	/// </summary>
	public static void setCustomText(QuestionPopUpText text, string value)
	{
		if(_instance != null)
		{
			_instance.setCustomTextValue(text, value);
		}
	}

	/// <summary>
	/// Every field is looked up by path before UnsetButtonsAndText runs, because that method uses
	/// all of them.
	/// </summary>
	protected override void initialise()
	{
		_instance = this;

		labelAndInput = new VisibilityGroup(_screen.GetGUIObject("contentPanel/labelAndInput"));
		labelOnly = new VisibilityGroup(_screen.GetGUIObject("contentPanel/labelOnly"));

		cancelButton = new ButtonManager(_screen.GetGUIObject("RefuseButton"));
		submitButton = new ButtonManager(_screen.GetGUIObject("AcceptButton"));
		okButton = new ButtonManager(_screen.GetGUIObject("OkButton"));

		titleLabelTextObj = _screen.GetGUIObject("contentPanel/innerImagePanel/innerPanelTitleBar/TitleLabel");
		labelAndInputTextObj = _screen.GetGUIObject("contentPanel/labelAndInput/Label");
		labelAndInputInputTextObj = _screen.GetGUIObject("contentPanel/labelAndInput/codeEntryBG/inputTextArea/InputTextField/Text");
		labelOnlyTextObj = _screen.GetGUIObject("contentPanel/labelOnly/Label");

		legoIDLogo = _screen.GetGUIObject("contentPanel/LEGOID");
		laptopLogo = _screen.GetGUIObject("contentPanel/laptop");

		legoIDProgressLabel = _screen.GetGUIObject("contentPanel/labelAndInput/LEGOidProgress");
		localProgressLabel = _screen.GetGUIObject("contentPanel/labelAndInput/LocalProgress");

		legoIDPointsLabel = _screen.GetGUIObject("contentPanel/labelAndInput/LEGOidPoints");
		localPointsLabel = _screen.GetGUIObject("contentPanel/labelAndInput/LocalPoints");

		legoIDPointsIcon = _screen.GetGUIObject("contentPanel/labelAndInput/heroPointsLEGOid");
		localPointsIcon = _screen.GetGUIObject("contentPanel/labelAndInput/heroPointsLocal");

		submitButtonLabel = _screen.GetGUIObject("AcceptButton/Label");
		okButtonLabel = _screen.GetGUIObject("OkButton/Label");
		cancelButtonLabel = _screen.GetGUIObject("RefuseButton/Label");

		loaderAnimEd = _screen.GetGUIObject("loaderAnim");
		// The raw object is kept for updateScreen's per-update refresh; loadingImage wraps the
		// same object.
		loaderAnim = loaderAnimEd._object;
		loadingImage = new VisibilityGroup(loaderAnimEd);

		base.initialise();

		// Starts hidden with blank text and no enabled buttons until onShow fills them in.
		UnsetButtonsAndText();
	}

	protected override void onShow()
	{
		// Text and buttons are rebuilt on every show because popUpType may have changed while
		// hidden, and initialise and onHide clear the text.
		setText();
		setButtons();
		if(GUISounds.Instance != null)
		{
			GUISounds.Instance.PlaySound("gui_navigate");
		}
	}

	/// <summary>
	/// Rebuilds only the buttons; text is left as it is.
	/// </summary>
	void OnRefresh()
	{
		setButtons();
	}

	public bool isShowing()
	{
		return isVisible;
	}

	/// <summary>
	/// Overridden with an empty body, so no fade-in step runs for this screen.
	/// </summary>
	protected override void showFadeIn()
	{
		
	}

	protected override void onHide()
	{
		UnsetButtonsAndText();
	}

	/// <summary>
	/// Traced cases: SIDEKICK_REQUEST shows the input panel with Accept and Refuse;
	/// DO_YOU_WANT_TO_EQUIP shows the label panel with Accept and Refuse; WAITING shows neither
	/// panel, enables no button and runs the loader; any other default type shows the label panel
	/// with only OK.
	/// </summary>
	public void setButtons()
	{
		bool inputPopUp = popUpType == QuestionPopUpType.SIDEKICK_REQUEST;
		bool yesNoPopUp = popUpType == QuestionPopUpType.SIDEKICK_REQUEST || popUpType == QuestionPopUpType.DO_YOU_WANT_TO_EQUIP;
		bool waitingPopUp = popUpType == QuestionPopUpType.WAITING;

		switch(popUpType)
		{

			// The progress choice is the only type that shows both logos, both progress labels,
			// both points labels and both icons, with Accept and Refuse as its two choices.
			case QuestionPopUpType.WHICH_PROGRESS:
				labelAndInput.isVisible = true;
				labelOnly.isVisible = false;

				okButton.enableDisable(false);
				submitButton.enableDisable(true);
				cancelButton.enableDisable(true);

				// The logo textures are loaded here each time because UnsetButtonsAndText replaces
				// them with the black texture on every hide.
				changeGUIObjectTexture(legoIDLogo, LEGO_ID_IMAGE_RESOURCE_LOCATION);
				changeGUIObjectTexture(laptopLogo, LAPTOP_IMAGE_RESOURCE_LOCATION);

				legoIDLogo.isVisible = true;
				laptopLogo.isVisible = true;

				legoIDProgressLabel.isVisible = true;
				localProgressLabel.isVisible = true;

				legoIDPointsLabel.isVisible = true;
				localPointsLabel.isVisible = true;

				legoIDPointsIcon.isVisible = true;
				localPointsIcon.isVisible = true;
				break;

			default:
				labelAndInput.isVisible = !waitingPopUp && inputPopUp;
				labelOnly.isVisible = !waitingPopUp && !inputPopUp;

				okButton.enableDisable(!waitingPopUp && !yesNoPopUp);
				submitButton.enableDisable(!waitingPopUp && yesNoPopUp);
				cancelButton.enableDisable(!waitingPopUp && yesNoPopUp);

				legoIDLogo.isVisible = false;
				laptopLogo.isVisible = false;

				legoIDProgressLabel.isVisible = false;
				localProgressLabel.isVisible = false;

				legoIDPointsLabel.isVisible = false;
				localPointsLabel.isVisible = false;

				legoIDPointsIcon.isVisible = false;
				localPointsIcon.isVisible = false;
				break;

		}

		// Set after the switch, so the loader follows WAITING for every type, including
		// WHICH_PROGRESS.
		loadingImage.isVisible = waitingPopUp;

		if(waitingPopUp)
		{
			loaderAnimEd.isVisible = true;
			loaderAnimEd.OnPlayAnimation(1.0f);
		}
		else
		{
			loaderAnimEd.isVisible = false;
			loaderAnimEd.OnStopAnimation();
		}
	}

	/// <summary>
	/// Returns early when initialise has not yet looked up the fields, since every line below uses
	/// them.
	/// </summary>
	private void UnsetButtonsAndText()
	{
		if(labelAndInput == null)
		{
			return;
		}

		labelAndInput.isVisible = false;
		labelOnly.isVisible = false;
		okButton.enableDisable(false);
		submitButton.enableDisable(false);
		cancelButton.enableDisable(false);

		loaderAnimEd.isVisible = false;
		loadingImage.isVisible = false;

		// Each cleared text object is polled right away so the blank shows, not the old string.
		titleLabelTextObj.textid = " ";
		titleLabelTextObj.PollTextProperties();

		labelOnlyTextObj.textid = " ";
		labelOnlyTextObj.PollTextProperties();

		submitButtonLabel.textid = " ";
		submitButtonLabel.PollTextProperties();

		labelAndInputTextObj.textid = " ";
		labelAndInputTextObj.PollTextProperties();

		labelAndInputInputTextObj.textid = " ";
		labelAndInputInputTextObj.PollTextProperties();

		// BLACK_TEXTURE_RESOURCES_LOCATION comes from the base class; only the logos get it, and
		// setButtons loads the real images again for WHICH_PROGRESS.
		UnityEngine.Texture2D unsetImage  = UnityEngine.Resources.Load(BLACK_TEXTURE_RESOURCES_LOCATION) as UnityEngine.Texture2D;

		changeGUIObjectTexture(legoIDLogo, unsetImage);
		changeGUIObjectTexture(laptopLogo, unsetImage);
	}

	/// <summary>
	/// Cancel and Submit labels are reset first on each call so that one type's override, such as
	/// the equip type's OK label, does not carry over to the next type.
	/// </summary>
	public void setText()
	{
		cancelButtonLabel.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/CancelButton");
		submitButtonLabel.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/SubmitButton");

		switch(popUpType)
		{
			// Each case sets only the title and the one body its panel shows; the other text
			// objects keep whatever they held, which after a hide is the blank from
			// UnsetButtonsAndText.
			case QuestionPopUpType.DO_YOU_WANT_TO_EQUIP:
				titleLabelTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/DoYouWantToEquipTitle");
				labelOnlyTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/DoYouWantToEquipBody");
			submitButtonLabel.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/OkButton");
			break;

			case QuestionPopUpType.REDEEM_CODE_FAIL:
				titleLabelTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/RedeemCodeTitle");
				labelOnlyTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/RedeemCodeFailBody");
			break;			

			case QuestionPopUpType.REDEEM_CODE_SUCESS:
				titleLabelTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/RedeemCodeTitle");
				labelOnlyTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/RedeemCodeSucessBody").Replace("[points]", heroPointsGained.ToString());
			break;			

			case QuestionPopUpType.SIDEKICK_REQUEST:
				titleLabelTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/SidekickTitle");
				labelAndInputTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/SidekickRequestBody");
				labelAndInputInputTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/SidekickCodeField");
			break;			

			case QuestionPopUpType.SIDEKICK_REQUEST_FAIL:
				titleLabelTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/SidekickTitle");
				labelOnlyTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/SidekickFailBody");
			break;			

			case QuestionPopUpType.SIDEKICK_REQUEST_SUCESS:
				titleLabelTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/SidekickTitle");
				labelOnlyTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/SidekickSucessBody");
			break;			

			case QuestionPopUpType.SIGN_IN_FAIL:
				titleLabelTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/SignInTitle");
				labelOnlyTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/SignInFailBody");
			break;			

			case QuestionPopUpType.SIGN_IN_SUCESS:
				titleLabelTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/SignInTitle");
				labelOnlyTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/SignInSucessBody");
			break;			

			case QuestionPopUpType.COMING_SOON:
				titleLabelTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/ComingSoonTitle");
				labelOnlyTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/ComingSoonBody");
			break;

			// WAITING shows no panel, so only the title is set.
			case QuestionPopUpType.WAITING:
				titleLabelTextObj.textid = Facades<LocalisationFacade>.Instance.GetStringOrEmpty("QuestionPopUp/PleaseWaitTitle");
			break;

			// These ids are assigned as they stand, without the localisation lookup the other
			// cases use.
			case QuestionPopUpType.WHICH_PROGRESS:
				titleLabelTextObj.textid = "WhichProgressTitle";
				labelAndInputTextObj.textid = "SaveGameChoice";
				submitButtonLabel.textid = "LEGOIDSave";
				cancelButtonLabel.textid = "LocalSave";
			break;
		}
			// All six text objects are polled after the switch, whichever case ran, so every
			// changed textid takes effect.
			titleLabelTextObj.PollTextProperties();
			labelOnlyTextObj.PollTextProperties();
			submitButtonLabel.PollTextProperties();
			cancelButtonLabel.PollTextProperties();
			labelAndInputTextObj.PollTextProperties();
			labelAndInputInputTextObj.PollTextProperties();
	}

	/// <summary>
	/// QuestionPopUpText values not matched below are ignored.
	/// </summary>
	private void setCustomTextValue(QuestionPopUpText text, string value)
	{
		switch(text)
		{
			case QuestionPopUpText.LOCAL_PROGRESS:
				localProgressLabel.textid = value;
				localProgressLabel.PollTextProperties ();
			break;

			case QuestionPopUpText.LEGOID_PROGRESS:
				legoIDProgressLabel.textid = value;
				legoIDProgressLabel.PollTextProperties ();
			break;

			case QuestionPopUpText.LOCAL_POINTS:
				localPointsLabel.textid = value;
				localPointsLabel.PollTextProperties ();
			break;

			case QuestionPopUpText.LEGOID_POINTS:
				legoIDPointsLabel.textid = value;
				legoIDPointsLabel.PollTextProperties ();
			break;
		}
	}

	/// <summary>
	/// The loader node is updated and refreshed on each screen update only while the type is
	/// WAITING and the loader's mono object exists.
	/// </summary>
	protected override void updateScreen()
	{
		if((popUpType == QuestionPopUpType.WAITING) && loaderAnim != null &&
		  (loaderAnim.monoObject != null))
		{
			loaderAnim.monoObject.UpdateNodeValues();
			loaderAnim.Refresh(true);
		}
	}

	public void OnTextEntered()
	{
	}

	/// <summary>
	/// OK only ever closes the pop-up; it carries no type-specific action.
	/// </summary>
	public void OnOkPressed()
	{
		OnBackButtonRelease();
		Facades<FlowFacade>.Instance.GoBack(string.Empty);
	}

	/// <summary>
	/// Types with no case here, such as the redeem or sign-in messages, do nothing beyond the
	/// button-release call.
	/// </summary>
	public void OnAcceptPressed()
	{
		OnSelectButtonRelease();
		switch(popUpType)
		{
			case QuestionPopUpType.SIDEKICK_REQUEST:
				// The code comes from the input field's textid and is upper-cased before being
				// passed on.
				AllyManager.Instance.generateFakeTestingFriend(labelAndInputInputTextObj.textid.ToUpper());
				// The popup stays open and turns into the success message. onShow rebuilds the
				// text and buttons for the new type.
				popUpType = QuestionPopUpType.SIDEKICK_REQUEST_SUCESS;
				// The pop-up stays open: the type changes and onShow refills text and buttons, so
				// the success message shows with only OK.
				onShow();
			break;

			case QuestionPopUpType.DO_YOU_WANT_TO_EQUIP:
				// Requires a ScreenManagerCustomiseHero in the scene; the equip action runs on it
				// before the pop-up closes.
				ScreenManagerCustomiseHero customiseHeroScreen = FindObjectOfType(typeof(ScreenManagerCustomiseHero)) as ScreenManagerCustomiseHero;
				customiseHeroScreen.OnEquipPressed();
				Facades<FlowFacade>.Instance.GoBack(string.Empty);
			break;

			case QuestionPopUpType.WHICH_PROGRESS:
				// Accept on the progress choice picks the LEGO ID progress, while Refuse below
				// picks the local progress.
				Facades<BrainUserAccountFacade>.Instance.OnSelectLEGOidProgress();
				Facades<FlowFacade>.Instance.GoBack(string.Empty);
			break;
		}
	}

	/// <summary>
	/// Every Refuse path closes the pop-up; only WHICH_PROGRESS first reports a choice to the
	/// account facade.
	/// </summary>
	public void OnRefusePressed()
	{
		OnBackButtonRelease();
		switch(popUpType)
		{
			case QuestionPopUpType.WHICH_PROGRESS:
				Facades<BrainUserAccountFacade>.Instance.OnSelectLocalProgress();
				Facades<FlowFacade>.Instance.GoBack(string.Empty);
				break;

			default:
				Facades<FlowFacade>.Instance.GoBack(string.Empty);
			break;
		}
	}
}
