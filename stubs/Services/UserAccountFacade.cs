// Stand-in for the online account service: sign-in, the account's cloud save, code redemption and
// the service's own dialogs. Nothing leaves this machine: the one local player named in the brain
// config (<localPlayer value="..."/>) signs in, the account's save data is a file in the save
// folder, every code is refused, and each dialog is printed with its buttons numbered and waits
// for the player to press one with its number key (1 for the first).
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using DeepThought;

/// <summary>
/// Answers reach BrainUserAccountFacade as the messages it handles, on the tick after the request,
/// as a service's would: the screens ask, move on to the building screen, and expect the answer
/// after that.
/// </summary>
[ObjectFactory("UserAccountFacade")]
public class UserAccountFacade : Neuron
{
	private const string LOCAL_PLAYER_PROPERTY = "localPlayer";
	private const string DEFAULT_LOCAL_PLAYER = "Player";
	private const string SAVE_FILE_NAME = "UserAccount.xml";
	private const string SAVE_DATA_NAME = "savedata";
	private const string PERSISTANT_DATA_NAME = "persistantData";

	// Refusals that BrainUserAccountFacade.OnRedeemCodeComplete knows; 0 (accepted) is never sent.
	private const int USER_NOT_SIGNED_IN = -1000;
	private const int CODE_IN_WRONG_FORMAT = -1001;
	private const int GENERIC_VALIDATION_FAIL = -1002;

	/// <summary>
	/// What the progress dialog shows of each side, already as text.
	/// </summary>
	public class ProgressInfo
	{
		public string localProgress;
		public string localPoints;
		public string accountProgress;
		public string accountPoints;

		public ProgressInfo(string localProgress, string localPoints, string accountProgress, string accountPoints)
		{
			this.localProgress = localProgress;
			this.localPoints = localPoints;
			this.accountProgress = accountProgress;
			this.accountPoints = accountPoints;
		}
	}

	private bool _signedIn;
	private Neuron _localPlayer;
	private List<BrainUserAccountFacade.ReturnFunction> _answers = new List<BrainUserAccountFacade.ReturnFunction>();
	private List<BrainUserAccountFacade.ReturnFunction> _buttons = new List<BrainUserAccountFacade.ReturnFunction>();

	public bool isSignedIn
	{
		get { return _signedIn; }
	}

	private string saveFilePath
	{
		get { return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME); }
	}

	public UserAccountFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		_localPlayer = this.VerifyProperty(LOCAL_PLAYER_PROPERTY, DEFAULT_LOCAL_PLAYER);
		Facades<UserAccountFacade>.Register(this);
	}

	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);

		switch (messageItem.getName())
		{
			case INITIALISE_STRING:
				Neuron tickRelayList = Facades<DeepThoughtRoot>.Instance.GetTickRelayList();
				Relay tickRelay = Extensions.CreateNode(getName() + "_relay", "relay", tickRelayList, string.Empty) as Relay;
				tickRelay.SetTarget(this);
				break;

			case TICK_STRING:
				// Answers given while these run wait for the next tick.
				List<BrainUserAccountFacade.ReturnFunction> answers = new List<BrainUserAccountFacade.ReturnFunction>(_answers);
				_answers.Clear();
				foreach (BrainUserAccountFacade.ReturnFunction answer in answers)
				{
					answer();
				}

				// The shown dialog's buttons, pressed with the number keys.
				for (int i = 0; i < _buttons.Count; i++)
				{
					if (Input.GetKeyDown(KeyCode.Alpha1 + i))
					{
						BrainUserAccountFacade.ReturnFunction press = _buttons[i];
						_buttons.Clear();
						press();
						break;
					}
				}
				break;
		}
	}

	// SignIn
	public void CheckSignIn()
	{
		if (_signedIn)
		{
			answerSignedIn();
		}
		else
		{
			answer(createMessage("USER_NOT_SIGNED_IN"));
		}
	}

	public void SignIn()
	{
		_signedIn = true;
		Facades<LEGOIDFacade>.Instance.Username = _localPlayer.Text;
		Debug.Log("UserAccountFacade: [" + _localPlayer.Text + "] signed in");
		answerSignedIn();
	}

	private void answerSignedIn()
	{
		Neuron message = createMessage("USER_SIGNED_IN");
		Extensions.CreateNode("username", null, message, _localPlayer.Text);
		answer(message);
	}

	// SaveLoad
	/// <summary>
	/// Keeps the player's persistent data (settings, earnings, levels, purchases, achievements and
	/// statistics) as the account's save data.
	/// </summary>
	public void SaveState()
	{
		Neuron persistantData = Facades<PlayerDataFacade>.Instance == null ? null : Facades<PlayerDataFacade>.Instance.tryGetNeuron(PERSISTANT_DATA_NAME);
		if (!_signedIn || persistantData == null)
		{
			answer(createMessage("SAVE_STATE_FAIL"));
			return;
		}

		StringBuilder saveData = new StringBuilder("<" + SAVE_DATA_NAME + ">");
		foreach (Neuron branch in persistantData)
		{
			saveData.Append(branch.toXml());
		}
		saveData.Append("</" + SAVE_DATA_NAME + ">");

		File.WriteAllText(saveFilePath, saveData.ToString());
		Debug.Log("UserAccountFacade: Saved the account's save data to [" + saveFilePath + "]");
		answer(createMessage("SAVE_STATE_SUCCESS"));
	}

	public void LoadState()
	{
		if (!_signedIn)
		{
			answer(createMessage("LOAD_STATE_FAIL"));
			return;
		}

		// An account with no saved state loads as empty save data.
		Neuron message = createMessage("LOAD_STATE_SUCCESS");
		if (File.Exists(saveFilePath))
		{
			message.add(File.ReadAllText(saveFilePath), null);
		}
		answer(message);
	}

	//REDEEM CODE
	/// <summary>
	/// No code is ever accepted: the answer is always a refusal.
	/// </summary>
	public void RedeemCode(string code)
	{
		int validationResult = GENERIC_VALIDATION_FAIL;
		if (!_signedIn)
		{
			validationResult = USER_NOT_SIGNED_IN;
		}
		else if (code == null || code.Trim().Length == 0)
		{
			validationResult = CODE_IN_WRONG_FORMAT;
		}
		Debug.Log("UserAccountFacade: Code [" + code + "] refused [" + validationResult + "]");

		Neuron message = createMessage("ValidationResult");
		Extensions.CreateNode("ValidationResult", null, message, validationResult.ToString());
		answer(message);
	}

	// Dialogs
	public void ShowUserNotification(string title, string text, string button, BrainUserAccountFacade.ReturnFunction onButton)
	{
		Debug.Log("UserAccountFacade: Dialog [" + title + "] [" + text + "] buttons 1 [" + button + "]");
		_buttons.Clear();
		addButton(button, onButton);
	}

	public void ShowUserNotification(string title, string text, string button, BrainUserAccountFacade.ReturnFunction onButton, string secondButton, BrainUserAccountFacade.ReturnFunction onSecondButton)
	{
		Debug.Log("UserAccountFacade: Dialog [" + title + "] [" + text + "] buttons 1 [" + button + "] 2 [" + secondButton + "]");
		_buttons.Clear();
		addButton(button, onButton);
		addButton(secondButton, onSecondButton);
	}

	/// <summary>
	/// The dialog's one named button keeps the local progress; the other, the account's, is button 2.
	/// </summary>
	public void ShowProgressNotification(string title, string text, string button, BrainUserAccountFacade.ReturnFunction onButton, BrainUserAccountFacade.ReturnFunction onOtherButton, ProgressInfo progressInfo)
	{
		Debug.Log("UserAccountFacade: Dialog [" + title + "] [" + text + "] local progress [" + progressInfo.localProgress + "] points [" + progressInfo.localPoints + "], account progress [" + progressInfo.accountProgress + "] points [" + progressInfo.accountPoints + "], buttons 1 [" + button + "] 2 [account progress]");
		_buttons.Clear();
		addButton(button, onButton);
		addButton("account progress", onOtherButton);
	}

	private void addButton(string button, BrainUserAccountFacade.ReturnFunction onButton)
	{
		_buttons.Add(delegate()
		{
			Debug.Log("UserAccountFacade: Pressed [" + button + "]");
			if (onButton != null)
			{
				onButton();
			}
		});
	}

	private Neuron createMessage(string messageName)
	{
		return Extensions.CreateNode(messageName, null, null, null);
	}

	private void answer(Neuron message)
	{
		_answers.Add(delegate()
		{
			Facades<BrainUserAccountFacade>.Instance.onMessage(message, null);
		});
	}
}
