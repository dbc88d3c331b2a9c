/*
 * Connects the game's account screens to the account, save-data and player-data facades. Screen
 * code hands success and fail callbacks to CheckSignIn, SignIn or RedeemCode, and the replies come
 * back later as named messages in onMessage, which settle those callbacks. A sign-in leads to
 * LoadState. The server save is then either filled from the local save when it is empty, loaded
 * automatically when it matches local progress and points, or chosen by the player through a
 * two-step popup. The two callback fields are shared by every flow, so a new request replaces a
 * pending one, and each callback is cleared right after it runs.
 */
using DeepThought;
using UnityEngine;

[ObjectFactory("BrainUserAccountFacade")]
public class BrainUserAccountFacade : Neuron{

    private string _playerName = string.Empty;
    /// <summary>
    /// Returns the stored name only while signed in, otherwise the literal "NotSignedIn".
    /// _playerName is only written on USER_SIGNED_IN and is not cleared here, so signing out hides
    /// the name rather than erasing it.
    /// </summary>
    public string playerName
    {
		get
		{
			if (isSignedIn)
			{
				return _playerName;
			}
			else
			{
				return "NotSignedIn";
			}
		}
    }

	private bool _signedIn;
	public bool isSignedIn
	{
		get
		{
			// In the editor the local flag set by HandleSignedIn/HandleNotSignedIn answers. On
			// device the account facade answers, so the two can disagree there.
			if ( Application.isEditor )
			{			
				return _signedIn;
			}
			else
			{
     	        return  Facades<UserAccountFacade>.Instance.isSignedIn;
			}
		}
	}
	
	private bool _checkedSignInOnceAlready = false;
	public delegate void ReturnFunction();
	private ReturnFunction _screenCallbackSucess;
	private ReturnFunction _screenCallbackFail;
	
	private Neuron _server_data;  //a cache of stored server save data while asking user which save data to keep.
	
	/// <summary>
	/// These hold the last values compared in HandleLoadSuccess, so the choice popup and the
	/// tracking metrics can read them after the player answers.
	/// </summary>
	private float localProgress;
	private float legoIdProgress;
	private float localPoints;
	private float legoIdPoints;
	
    public BrainUserAccountFacade(Neuron parent, CreationParameters parameters)
        : base(parent, parameters) 
    {
        //Make sure the user account facade is the only instance at all times in this process
        Facades<BrainUserAccountFacade>.Register(this);
    }

    public override void onMessage(Neuron messageItem, Neuron resultItem)
    {
        // Base handling runs first for every message, including the ones this switch ignores.
        base.onMessage(messageItem, resultItem);

        string messageName = messageItem.getName();

        switch (messageName)
        {
			case "USER_NOT_SIGNED_IN":
				HandleNotSignedIn();
				break;
				
			case "USER_SIGNED_IN":
			    // If the message has no username child, the previous name is kept, but the sign-in
			    // is still handled.
			    Neuron username = messageItem.getNeuron("username");
			    if (username != null)
			    {
			        _playerName = username.Text;
			    }
			    HandleSignedIn();
				break;

            case "LOAD_STATE_SUCCESS":
                // tryGetChild may yield null; HandleLoadSuccess then treats it as empty save data
                // through SaveDataIsEmpty.
                HandleLoadSuccess(messageItem.tryGetChild("savedata"));
                break;

            case "LOAD_STATE_FAIL":
                HandleLoadFail();
                break;

            case "SAVE_STATE_SUCCESS":
                Debug.LogWarning("Save successful");
                break;

            case "SAVE_STATE_FAIL":
                Debug.LogError("Failed to save");
                break;

            // LEGO ID callbacks
            case "LOADALL_COMPLETE":
                OnPostLoad();
                break;

            case "ValidationResult":
                {
                    // The whole message is passed on, because OnRedeemCodeComplete reads several
                    // child values from it.
                    OnRedeemCodeComplete(messageItem);
                }
                break;

            default:

                break;
        }        
    }

    // SignIn
    public void CheckSignIn(ReturnFunction screenCallbackSuccess, ReturnFunction screenCallbackFail)
    {
		// Replaces any pending callbacks. The result arrives later as USER_SIGNED_IN or
		// USER_NOT_SIGNED_IN.
		_screenCallbackSucess = screenCallbackSuccess;
		_screenCallbackFail = screenCallbackFail;

        Facades<UserAccountFacade>.Instance.CheckSignIn();
    }
	
	public void SignIn(ReturnFunction screenCallbackSuccess, ReturnFunction screenCallbackFail)
    {		
		_screenCallbackSucess = screenCallbackSuccess;
		_screenCallbackFail = screenCallbackFail;
		
		Facades<TrackingFacade>.Instance.LogMetric("SignIn");
		
		// we are doing all the sign in stuff from CheckSignIn
        Facades<UserAccountFacade>.Instance.SignIn();
    }

    public void SignInFailed()
    {
        // Starts another sign-in attempt, then shows a notice whose OK button runs the stored fail
        // callback once.
        Facades<UserAccountFacade>.Instance.SignIn();
        Facades<UserAccountFacade>.Instance.ShowUserNotification("SaveFlow.Prompt4_LEGOID",
                                                                 "SaveFlow.Prompt3",
                                                                 "QuestionPopUp.OkButton",
                                                                 OnNotSignedInDialogPressed);
    }

    private void OnNotSignedInDialogPressed()
    {
        if (_screenCallbackFail != null)
        {
            _screenCallbackFail();
            _screenCallbackFail = null;
        }
    }

    // SaveLoad
    public void LoadGame()
    {
        // Drops any cached server data from an earlier, unfinished choice. Completion comes back
        // as LOADALL_COMPLETE and leads to OnPostLoad.
        _server_data = null;
        Facades<SaveDataFacade>.Instance.LoadAll();
    }
	
	public void SaveGame()
	{
		// Pre-save tasks run before the local SaveAll. The server copy is pushed only when the
		// local _signedIn flag was set by HandleSignedIn.
		Facades<PlayerDataFacade>.Instance.doPreSaveTasks();
        Facades<SaveDataFacade>.Instance.SaveAll();

	    if (_signedIn)
	    {
	        Facades<UserAccountFacade>.Instance.SaveState();
	    }
	}

    private void OnPostLoad()
    {
		Debug.Log("Brain UA: OnPostLoad");
        // Notifies the incentive facade first, then player data, once every save has loaded.
        Facades<PlayerIncentiveFacade>.Instance.saveDataLoaded();
        Facades<PlayerDataFacade>.Instance.OnSavedDataLoaded();
    }

    private void HandleLoadSuccess(Neuron server_data)
    {
        Debug.Log("BrainUserAccountFacade: Loaded a state from a LEGO ID");

        // Cached so that OnSelectLEGOidProgress can load it after the popup has been answered.
        _server_data = server_data;

        // Empty server data means null or childless. The local state is pushed up and the success
        // callback fires without asking the player.
        if (SaveDataIsEmpty(server_data))
        {
            Debug.Log("Online in LEGO ID '" + Facades<LEGOIDFacade>.Instance.Username + "' has no save data, saving local save to LEGO ID");  
            
            Facades<UserAccountFacade>.Instance.SaveState();

			if (_screenCallbackSucess != null)
			{
				_screenCallbackSucess();
				_screenCallbackSucess = null;
			}
        }
        else
        {
            // Controversial: Choose only to tell the user account facade to load this given content we we asked for it in the first place
            // (sometimes a state load event is triggered by an automatic sign in event).

            if (_screenCallbackSucess != null)
            {
				// A missing progress node gives server progress 0, with an error log. A missing
				// currency node below gives 0 silently.
				Neuron lastProgressNeuron = server_data.tryGetNeuron("settings/lastProgress");
				legoIdProgress = 0;
				if ( lastProgressNeuron != null ){
					legoIdProgress = lastProgressNeuron.Number;
				}
				else
				{
					Debug.LogError("SaveData is in old format (unsupported) or empty");
				}
				
				Neuron currencyNeuron = server_data.tryGetNeuron("earnings/currency");
				legoIdPoints = 0;
				if ( currencyNeuron != null ){
					legoIdPoints = currencyNeuron.Number;
				}
				
				localProgress = Facades<PlayerDataFacade>.Instance.getGameProgressDecimal();
				localPoints = Facades<PlayerDataFacade>.Instance.getCurrency();
				
				// Progress is compared to six decimals. For example, 0.4567891 and 0.4567894 both
				// floor to 456789 and count as equal. Points must match exactly as floats.
				int localProgressIntSig = Mathf.FloorToInt( localProgress * 1000000 );
				int legoIdProgressIntSig = Mathf.FloorToInt( legoIdProgress * 1000000 );
				if ( localProgressIntSig == legoIdProgressIntSig && localPoints == legoIdPoints ){
					Debug.Log("Identical save data progress: automatically synchronising saves.");
					OnSelectLEGOidProgress();
				}
				else{
					// Any difference in progress or points lets the player choose which save to
					// keep.
					AskTheWhichProgressToKeepQuestion();
				}
            }
        }
    }
	
	private void AskTheWhichProgressToKeepQuestion(){
		// Values are shown floored. For example, progress 0.456 shows as "45%" and points 1234.9
		// show as "1234". Each side's button leads to a yes/no confirmation whose "no" calls this
		// method again, so the question repeats until one side is confirmed.
		Facades<UserAccountFacade>.Instance.ShowProgressNotification(
			"QuestionPopUp.WhichProgressTitle", 
			"QuestionPopUp.SaveGameChoice", 
			"QuestionPopUp.LocalSave", 
			OnLocalSelected_Confirm,
			OnLegoSelected_Confirm,
			new UserAccountFacade.ProgressInfo(
				(Mathf.FloorToInt(localProgress*100)).ToString()+"%", 
				(Mathf.FloorToInt(localPoints)).ToString(), 
				(Mathf.FloorToInt(legoIdProgress*100)).ToString()+"%", 
				(Mathf.FloorToInt(legoIdPoints)).ToString()
			)
		);
	}
	
	private void OnLocalSelected_Confirm(){
		Debug.Log("OnLocalSelected_Confirm");
		Facades<UserAccountFacade>.Instance.ShowUserNotification("SaveFlow.Prompt5_Title", 
																 "SaveFlow.Prompt5_LOCAL", 
																 "SaveFlow.Prompt5_YES", 
																 OnLocalSelected,
																 "SaveFlow.Prompt5_NO",
																 AskTheWhichProgressToKeepQuestion);
	}
	
	private void OnLocalSelected(){
		Debug.Log("OnLocalSelected");
		Facades<TrackingFacade>.Instance.LogCustomMetric( "AccountLocal" );
		
		string metric = string.Empty;
		// Ties in progress count as "Higher" and ties in points as "Lower". For example, local 0.5
		// against 0.3 with 100 points each logs "AccountHigherLower".
		if ( localProgress >= legoIdProgress ){ metric+="Higher"; } else{ metric+="Lower"; }
		if ( localPoints > legoIdPoints ){ metric+="Higher"; } else{ metric+="Lower"; }
		Facades<TrackingFacade>.Instance.LogCustomMetric( "Account"+metric );
		
		
		OnSelectLocalProgress();
	}
	
	private void OnLegoSelected_Confirm(){
		Debug.Log("OnLegoSelected_Confirm");
		Facades<UserAccountFacade>.Instance.ShowUserNotification("SaveFlow.Prompt5_Title", 
																 "SaveFlow.Prompt5_LEGOID", 
																 "SaveFlow.Prompt5_YES", 
																 OnLegoSelected,
																 "SaveFlow.Prompt5_NO",
																 AskTheWhichProgressToKeepQuestion);
	}
	
	private void OnLegoSelected(){
		Debug.Log("OnLegoSelected");
		Facades<TrackingFacade>.Instance.LogCustomMetric( "AccountLego" );
		
		string metric = string.Empty;
		// Mirrors OnLocalSelected with the server values on the left, so the same tie rules apply
		// from the server's side.
		if ( legoIdProgress >= localProgress ){ metric+="Higher"; } else{ metric+="Lower"; }
		if ( legoIdPoints > localPoints ){ metric+="Higher"; } else{ metric+="Lower"; }
		Facades<TrackingFacade>.Instance.LogCustomMetric( "Account"+metric );
		
		
		OnSelectLEGOidProgress();
	}
	
    private bool SaveDataIsEmpty(Neuron server_data)
    {
        // Null or childless data counts as empty; any child at all makes it non-empty.
        bool result = (server_data == null) || (server_data.numChildren == 0); // A neuron is valid if it has at least one child
        Debug.Log("SaveDataIsEmpty: " + result);
        return result;
    }

	public void OnSelectLEGOidProgress()
    {
        Debug.Log("Select LEGO id Save Game");
        // Loads the cached server data into the save facade, then drops the cache so a later call
        // cannot load it twice.
        Facades<SaveDataFacade>.Instance.LoadFromServerData(_server_data);
        _server_data = null;

		if (_screenCallbackSucess != null)
		{
			_screenCallbackSucess();
			_screenCallbackSucess = null;
		}
    }
	
	public void OnSelectLocalProgress()
    {
        Debug.Log("Select Local Save Game");
		// Keeping the local progress overwrites the server save with the local state; the cached
		// server data is discarded without being loaded.
		Facades<UserAccountFacade>.Instance.SaveState();
		
        _server_data = null;
        
		if (_screenCallbackSucess != null)
		{
			_screenCallbackSucess();
			_screenCallbackSucess = null;
		}
    }

    private string GetDecodedStatsFromServerData(Neuron server_data)
    {
        // Returns an empty string when the data or its statistics node is missing; otherwise
        // returns the node text after unescaping.
        if (server_data == null)
        {
            Debug.LogWarning("No valid LEGO ID save data found");
            return string.Empty;
        }

        Neuron statisticsNode = server_data.tryGetNeuron("achievementsAndStatistics/statistics");
        if (statisticsNode == null)
        {
            Debug.LogWarning("No valid LEGO ID save data found: no path 'achievementsAndStatistics/statistics' in save data");
            return string.Empty;
        }

        Debug.Log("Found stats in LEGO id save data: RAW: " + statisticsNode.Text);

        string statsString = PlayerDataFacade.unEscapeXMLCharachters(statisticsNode.Text);
        Debug.Log("Found stats in LEGO id save data: " + statsString);

        return statsString;
    }
	
	private void HandleLoadFail()
    {
        Debug.LogWarning("BrainUserAccountFacade: Something went wrong when loading a state from a LEGO ID");

        // Discards any cached server data and runs the fail callback once.
        _server_data = null;

        if (_screenCallbackFail != null)
        {
            _screenCallbackFail();
            _screenCallbackFail = null;
        }
	}
	
    private void HandleSignedIn()
    {
		_signedIn = true;
        Debug.Log("BrainUserAccountFacade: " + Facades<LEGOIDFacade>.Instance.Username + " is signed into LEGO ID");
        // The reply arrives as LOAD_STATE_SUCCESS or LOAD_STATE_FAIL and drives the save choice.
        Facades<UserAccountFacade>.Instance.LoadState();
    }

    private void HandleNotSignedIn()
    {
		_signedIn = false;
        // The fail callback runs once and is cleared, so a later not-signed-in message with no new
        // request does nothing.
        if (_screenCallbackFail != null)
        {
            _screenCallbackFail();
            _screenCallbackFail = null;
        }
        _checkedSignInOnceAlready = true;
        Debug.LogWarning("Unable To Sign In");
    }
	
    //REDEEM CODE
    public void RedeemCode(string codeToRedeem, ReturnFunction onSuccess)
    {
        // This field is shared with the sign-in flow, so a sign-in success callback that is still
        // waiting is replaced here.
        _screenCallbackSucess = onSuccess;
        Facades<UserAccountFacade>.Instance.RedeemCode(codeToRedeem);
    }
    public void OnRedeemCodeComplete(Neuron message)
    {
        // The number is cast to int, which drops any fraction before the cases are matched.
        int validationResult = (int)message.getChild("ValidationResult").Number;

        switch (validationResult)
        {
            // Every listed nonzero code only logs, in debug builds, and ends in redeemCodeFail;
            // only 0 credits anything.
            case -1000:
                if ( Debug.isDebugBuild ) Debug.LogError("LUF ERROR: USER NOT SIGNED IN.");
                redeemCodeFail();
                break;
            case -1001:
                if ( Debug.isDebugBuild ) Debug.LogError("LUF ERROR: CODE IS IN THE WRONG FORMAT.");
                redeemCodeFail();
                break;
            case -1002:
                if ( Debug.isDebugBuild ) Debug.LogError("LUF ERROR: GENERIC VALIDATION FAIL RESPONSE.");
                redeemCodeFail();
                break;
            case -2:
                if ( Debug.isDebugBuild ) Debug.LogError("LUF ERROR: CODE ALREADY VALIDATED.");
                redeemCodeFail();
                break;
            case -3:
                if ( Debug.isDebugBuild ) Debug.LogError("LUF ERROR: CODE SET EXPIRED / NOT ACTIVE.");
                redeemCodeFail();
                break;
            case -4:
                if ( Debug.isDebugBuild ) Debug.LogError("LUF ERROR: CODE REQURIES NON-ANONYMOUS ALLOCATION.");
                redeemCodeFail();
                break;
            case -5:
                if ( Debug.isDebugBuild ) Debug.LogError("LUF ERROR: DATABASE ERROR.");
                redeemCodeFail();
                break;
            case 0:

                if ( Debug.isDebugBuild ) Debug.LogWarning("LUF SUCCESS: CODE VALIDATED.");
                // The earned points are added to the currency and stored on the popup class before
                // the success popup is set up.
                int pointsEarnt = (int)message.getChild("EarnedPoints").Number;
                
                Facades<PlayerDataFacade>.Instance.changeCurrency(pointsEarnt);
                ScreenManagerQuestionPopUp.heroPointsGained = pointsEarnt;

                redeemCodeSucess();
                break;
            default:
                //code not recognised?            

                Neuron errorElementVal = message.getNeuron("ERROR_TEXT", true);

                // Unrecognised codes are logged together with the message's ERROR_TEXT child and
                // treated as a failure.
                if ( Debug.isDebugBuild ) Debug.LogError("LUF ERROR: VALIDATION RESPONSE NOT RECOGNISED [" + validationResult + "]. Error message [" + errorElementVal.Text + "]");
                redeemCodeFail();
                break;
        }
    }

    private void redeemCodeSucess()
    {
        // The popup type is set before setText and setButtons are called, in the same order as in
        // redeemCodeFail.
        ScreenManagerQuestionPopUp.setNextPopUpType(QuestionPopUpType.REDEEM_CODE_SUCESS);
        ScreenManagerQuestionPopUp.Instance.setText();
        ScreenManagerQuestionPopUp.Instance.setButtons();

        if (_screenCallbackSucess != null)
        {
            _screenCallbackSucess();
            _screenCallbackSucess = null;
        }
    }

    private void redeemCodeFail()
    {
        // The stored success callback is not called, and cleared so no later load runs it.
        ScreenManagerQuestionPopUp.setNextPopUpType(QuestionPopUpType.REDEEM_CODE_FAIL);
        ScreenManagerQuestionPopUp.Instance.setText();
        ScreenManagerQuestionPopUp.Instance.setButtons();
        _screenCallbackSucess = null;
    }
}
