/*
 * Runs the code redemption screen by drawing an immediate-mode GUI text field over the bounds of a
 * GUIEd text object, whose own text is blanked. The object's localised text acts as placeholder
 * input, cleared when the field first takes focus. OnSubmit shows a waiting pop-up and sends the
 * upper-cased code to the account facade. OnSuccessResponse and OnFailResponse switch the pop-up
 * to the matching result.
 */
using UnityEngine;

public class ScreenManagerEnterCodeScreen : ScreenManagerBase {

    /// <summary>
    /// Control name given to the text field so OnGUI can tell when keyboard focus moves onto it.
    /// </summary>
    private const string INPUT_TEXT_CONTROL_NAME = "CodeEntryInputField";
	
	private TopBarManager topBarManager;
	private GUIEd_Object textField;

	private Rect screenBounds;

	public GUIStyle inputTextFieldStyle;

    private string previousControlName = string.Empty;
    private string inputText = string.Empty;
    private string initialText = string.Empty;

	protected override void initialise() {
		base.initialise();
        topBarManager = new TopBarManager(_screen.GetGUIObject("titleBar"));
		textField = _screen.GetGUIObject("contentPanel/codePanelBG/codeEntryBG/inputTextArea/InputTextField/Text");
	}

	protected override void onShow() {
		topBarManager.updateCurrency();

		// Refreshes the object first so screenBounds reflects its current layout; the
		// immediate-mode field is drawn exactly there.
		textField._object.Refresh(true);
		screenBounds = textField._object.screenBounds;
		// Only on the first show is the localised placeholder captured; the object's text is then
		// set to a single space so it does not show under the drawn field.
		if (initialText == string.Empty) {
			initialText = textField._object.textData.GetLocalisedText();
			textField.textid = " ";
			textField.PollTextProperties();
		}
		// Every show, including OnRefresh, resets the entry back to the placeholder.
		inputText = initialText;
		
		previousControlName = GUI.GetNameOfFocusedControl();
	}

	private void OnRefresh() {
    	onShow();
    }

    public void OnSubmit() {
    	// Show the popup
		ScreenManagerQuestionPopUp.setNextPopUpType(QuestionPopUpType.WAITING);
        Facades<FlowFacade>.Instance.FollowLink("QuestionPopUp");

        // The code is sent upper-cased; the callback refreshes the currency shown in the top bar.
        Facades<BrainUserAccountFacade>.Instance.RedeemCode(inputText.ToUpper(), OnSuccessUpdateTopBar);
    }

    private void OnSuccessUpdateTopBar() {
    	topBarManager.updateCurrency();
    }

    public void OnSuccessResponse() {
    	// Show the popup
    	ScreenManagerQuestionPopUp.setNextPopUpType(QuestionPopUpType.REDEEM_CODE_SUCESS);
        Facades<FlowFacade>.Instance.FollowLink("QuestionPopUp");
    }

    public void OnFailResponse() {
    	// Show the popup
    	ScreenManagerQuestionPopUp.setNextPopUpType(QuestionPopUpType.REDEEM_CODE_FAIL);
        Facades<FlowFacade>.Instance.FollowLink("QuestionPopUp");
    }

    public void OnTextEntered() {
    }

    public void onGainFocus() {
		// Clears only untouched placeholder text, so a code the user already typed survives focus
		// changes.
		if (inputText == initialText) {
			inputText = string.Empty;
		}
    }


    public void OnGUI() {
    	// Only do the GUI stuff when the screen is visible
        if (!isVisible || ScreenManagerQuestionPopUp.Instance.isShowing()) {
            return;
        }
        
		string focusName = GUI.GetNameOfFocusedControl();
        // Acts on the frame focus arrives on the field, comparing against the name recorded at the
        // end of the previous OnGUI call.
        if (previousControlName != focusName && focusName == INPUT_TEXT_CONTROL_NAME) {
        	// Focus has moved to the code box, so clear the placeholder text
            onGainFocus();
	    }
	    
        GUI.SetNextControlName(INPUT_TEXT_CONTROL_NAME);
        // Upper-cases the text before handing it to the field, so what is shown and stored is
        // always upper case.
        inputText = GUI.TextField(screenBounds, inputText.ToUpper(), inputTextFieldStyle);
        
        previousControlName = focusName;
    }
}
