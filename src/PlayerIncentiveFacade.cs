/*
 * Tracks a timed ladder of incentive levels 0 to 9, each with a name. The current incentive, the
 * next incentive, the last upgrade time and a timer flag are all kept in persisted player-data
 * stats. An initialise message fetches those stats and starts a clock check, and saveDataLoaded
 * then loads the saved timestamp that getSecondsUntilNextUpgrade needs. startTimer stamps the
 * start of a countdown of SECONDS_BETWEEN_UPGRADES, and upgradeIncentive promotes the next
 * incentive to current and rolls a new next one. useIncentive applies the current incentive's
 * effect through other facades, then drops back to level 0 and saves.
 */
using UnityEngine;
using System;
using DeepThought;
using System.Linq;

[ObjectFactory("PlayerIncentiveFacade")]
public class PlayerIncentiveFacade : Neuron
{
	/// <summary>
	/// 14400 seconds is four hours between upgrades.
	/// </summary>
	public const float SECONDS_BETWEEN_UPGRADES = 14400;

	/// <summary>
	/// In-memory copy of the time held in lastUpgradeTimeStamp; countdowns are measured from it.
	/// </summary>
	private DateTime lastUpgradeTime;
	private DateTime applicationLaunchedDateTime;
	/// <summary>
	/// These stats come from player data and are set in intialise, so every property and method
	/// that reads them needs intialise to have run first.
	/// </summary>
	private StatNeuron isTiming;
	private StatNeuron lastUpgradeTimeStamp;
	private StatNeuron currentIncentiveLevel;
	private StatNeuron currentIncentiveName;
	private StatNeuron nextIncentiveName;
	private StatNeuron nextIncentiveLevel;
	private bool hasVerifiedCurrentTime = false;
	/// <summary>
	/// Set by saveDataLoaded; until then getSecondsUntilNextUpgrade returns -1 for a running timer.
	/// </summary>
	private bool validTimestampLoaded = false;

	//Incentives
	private const int CURRENCY_GAINED_FOR_INCENTIVE_FOUR = 25;
	public const float CURRENCY_MULTIPLIER_FOR_INCENTIVE_SIX = 2;
	public const float DAMAGE_MULTIPLIER_FOR_INCENTIVE_NINE = 2;

	//Level one item names
	private static string[] LEVEL_ONE_INCENTIVE_NAMES = new string[]
	{
		"HealthPickup",
		"SpeedPickup",
		"PowerPickup",
		"TurretGun",
		"TeamAssemble"
	};

	/// <summary>
	/// Never empty, so level 0 always keeps its own name in getIncentiveName.
	/// </summary>
	private const string INCENTIVE_ZERO_NAME = "Nothing";
	private const string INCENTIVE_FOUR_NAME = "GrabSomeCash";
	private const string INCENTIVE_SIX_NAME = "PointsMultiplier";
	private const string INCENTIVE_NINE_NAME = "DamageMultiplier";

	//Properties
	private bool hasStartedTimer
	{
		// The timer flag lives in the isTiming stat rather than a field, so it is saved with the
		// other settings data.
		set{isTiming.Boolean = value;}
		get{ return isTiming.Boolean;}
	}

	//------------------------------------------------------
	//Neuron functions
	//------------------------------------------------------
	public PlayerIncentiveFacade(Neuron parent,  CreationParameters parameters) : base(parent,parameters)
	{

	}
	
	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);
		
		String messageName = messageItem.getName();
		switch(messageName)
		{
		case INITIALISE_STRING:
		{
			intialise ();
			break;
		}
		}
	}
	
	private void intialise()
	{
		Facades<PlayerIncentiveFacade>.Register(this);

		// These stats must be fetched before the IncentiveName check below, which reads
		// currentIncentiveName.
		lastUpgradeTimeStamp = Facades<PlayerDataFacade>.Instance.getNeuron("persistantData/levels/lastIncentiveUpgradeTimestamp") as StatNeuron;
		currentIncentiveLevel = Facades<PlayerDataFacade>.Instance.getNeuron("persistantData/levels/currentIncentiveUpgradeLevel") as StatNeuron;
		currentIncentiveName = Facades<PlayerDataFacade>.Instance.getNeuron("persistantData/settings/currentIncentiveName") as StatNeuron;
		nextIncentiveLevel = Facades<PlayerDataFacade>.Instance.getNeuron("persistantData/levels/nextIncentiveLevel") as StatNeuron;
		nextIncentiveName = Facades<PlayerDataFacade>.Instance.getNeuron("persistantData/settings/nextIncentiveName") as StatNeuron;
		isTiming = Facades<PlayerDataFacade>.Instance.getNeuron("persistantData/settings/isTiming") as StatNeuron;

		// An empty current name means no incentive is stored yet, so the ladder starts at level 0
		// without resetting the timer.
		if(IncentiveName == string.Empty)
		{
			resetIncentives(true);
		}

		// The callback runs later from a coroutine, so applicationLaunchedDateTime is not yet set
		// when intialise returns.
		VerifyCurrentDateAndTime.verifyDateAndTime(onCurrentTimeVerificationComplete);
	}

	//------------------------------------------------------
	//Public functions
	//------------------------------------------------------
	private void onCurrentTimeVerificationComplete(DateTime currentTime_)
	{
		//Calculate timepsan the app has been running for
		TimeSpan appConnectionTime = new TimeSpan(0, 0, 0, Mathf.FloorToInt(Time.realtimeSinceStartup), Mathf.FloorToInt((Time.realtimeSinceStartup % 1.0f) * 1000));
		
		//Subtract the timepsan the app has been running for (when the app was launched)
		applicationLaunchedDateTime = currentTime_.Subtract(appConnectionTime);
		
		// Reached once the launch time is known: with realtimeSinceStartup at 12.345, the span
		// above is 12 s 345 ms, and it is subtracted from the verified time.
		hasVerifiedCurrentTime = true;
	}

	/// <summary>
	/// Must run after intialise, once saved data is in the stats. A timestamp value of zero means
	/// none was saved, so the ladder is reset to level 0; otherwise the stored date becomes
	/// lastUpgradeTime.
	/// </summary>
	public void saveDataLoaded()
	{
		Debug.Log("Raw timestamp is: " + lastUpgradeTimeStamp.Text);

		if(lastUpgradeTimeStamp.Value.Int == 0)
		{
			Debug.Log("No saved bonus timestamp");
			this.validTimestampLoaded = true;
			this.resetIncentives(true);
		}
		else
		{
			this.validTimestampLoaded = true;
			this.lastUpgradeTime = lastUpgradeTimeStamp.GetDateTime();
			Debug.Log("Saved bonus timestamp is: " + lastUpgradeTime);
		}
	}

	/// <summary>
	/// Returns the full interval while no timer runs and -1 before saveDataLoaded. Otherwise it
	/// returns the time left, clamped at zero: an upgrade 3600 s ago gives 14400 - 3600 = 10800,
	/// and one 20000 s ago gives 0.
	/// </summary>
	public float getSecondsUntilNextUpgrade()
	{
		//If timer not start >> no timer to return, just return SECONDS_BETWEEN_UPGRADES
		if(!this.hasStartedTimer)
		{
			return SECONDS_BETWEEN_UPGRADES;
		}

		if(!this.validTimestampLoaded)
		{
			Debug.Log("No valid timestamp loaded");
			return -1;
		}

		TimeSpan timeSinceLastUpgrade = currentTime - lastUpgradeTime;
		float elapsedTime = (float)timeSinceLastUpgrade.TotalSeconds;

		return Mathf.Max(0, (SECONDS_BETWEEN_UPGRADES - elapsedTime));
	}

	public int IncentiveLevel
	{
		// The stored number is cast to int, dropping any fraction.
		get{ return (int)(currentIncentiveLevel.Number);}
	}

	public string IncentiveName
	{
		get{ return currentIncentiveName.Text;}
	}

	public string LocalisedIncentiveName
	{
		get{ return localisedIncentiveName(IncentiveLevel, IncentiveName);}
	}

	public string LocalisedIncentiveDescription
	{
		get{ return localisedIncentiveDescription(IncentiveLevel, IncentiveName);}
	}

	public int NextIncentiveLevel
	{
		get{ return (int)(nextIncentiveLevel.Number);}
	}
	
	public string NextIncentiveName
	{
		get{ return nextIncentiveName.Text;}
	}

	public string LocalisedNextIncentiveName
	{
		get{ return localisedIncentiveName(NextIncentiveLevel, NextIncentiveName);}
	}
	
	public string LocalisedNextIncentiveDescription
	{
		get{ return localisedIncentiveDescription(NextIncentiveLevel, NextIncentiveName);}
	}

	/// <summary>
	/// Level 1 text depends on which item was rolled and uses GetStringOrEmpty; levels 2 to 9 each
	/// map to one fixed key whatever the name. Unknown item names and levels above 9 give an empty
	/// string, and the three turret names share one text.
	/// </summary>
	private string localisedIncentiveName(int incentiveLevel, string incentiveName)
	{
		if(incentiveLevel == 0)
		{
			return "You can never see this!";
		}
		
		//Special incentives
		switch(incentiveLevel)
		{
		case 1:
		{
			switch(incentiveName)
			{
			case "HealthPickup":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/ItemHealth");
			}
			case "SpeedPickup":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/ItemSpeed");
			}
			case "PowerPickup":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/ItemWeaponBoost");
			}
			case "Grenade":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/ItemGrenade");
			}
			case "TurretGun":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/ItemGun");
			}
			case "TurretFire":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/ItemGun");
			}
			case "TurretMissile":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/ItemGun");
			}
			case "Strike":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/ItemAirstrike");
			}
			case "TeamAssemble":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/ItemTeam");
			}
			default:
			{
				return string.Empty;
			}
			}
		}
		case 2:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/LookingGood");
		}
		case 3:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/HavingABlast");
		}
		case 4:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/GrabSomeCash");
		}
		case 5:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/BundleOfFun");
		}
		case 6:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/ItemMulti2");
		}
		case 7:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/AwesomeArmour");
		}
		case 8:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/Bigguns");
		}
		case 9:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/DoubleHard");
		}
		default:
		{
			return string.Empty;
		}
		}
	}

	/// <summary>
	/// Mirrors localisedIncentiveName with Description_ keys, so a new level or item needs a case
	/// in both.
	/// </summary>
	private string localisedIncentiveDescription(int incentiveLevel, string incentiveName)
	{
		if(incentiveLevel == 0)
		{
			return "You can never see this!";
		}
		
		//Special incentives
		switch(incentiveLevel)
		{
		case 1:
		{
			switch(incentiveName)
			{
			case "HealthPickup":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/Description_ItemHealth");
			}
			case "PowerPickup":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/Description_ItemWeaponBoost");
			}
			case "SpeedPickup":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/Description_ItemSpeed");
			}
			case "Grenade":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/Description_ItemGrenade");
			}
			case "TurretGun":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/Description_ItemGun");
			}
			case "TurretFire":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/Description_ItemGun");
			}
			case "TurretMissile":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/Description_ItemGun");
			}
			case "Strike":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/Description_ItemAirstrike");
			}
			case "TeamAssemble":
			{
				return Facades<LocalisationFacade>.Instance.GetStringOrEmpty("GameplayBonus/Description_ItemTeam");
			}
			default:
			{
				return string.Empty;
			}
			}
		}
		case 2:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/Description_LookingGood");
		}
		case 3:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/Description_HavingABlast");
		}
		case 4:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/Description_GrabSomeCash");
		}
		case 5:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/Description_BundleOfFun");
		}
		case 6:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/Description_ItemMulti2");
		}
		case 7:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/Description_AwesomeArmour");
		}
		case 8:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/Description_Bigguns");
		}
		case 9:
		{
			return Facades<LocalisationFacade>.Instance.GetString("GameplayBonus/Description_DoubleHard");
		}
		default:
		{
			return string.Empty;
		}
		}
	}

	/// <summary>
	/// Promotes the next incentive to current, stamps now as the upgrade time and stops the timer,
	/// then rolls a new next incentive one level up. Nothing is saved here; saveIncentiveData does
	/// that.
	/// </summary>
	public void upgradeIncentive()
	{
		currentIncentiveName.OverrideStat(NextIncentiveName);
		currentIncentiveLevel.OverrideStat(NextIncentiveLevel);

		lastUpgradeTimeStamp.OverrideStat(currentTime.ToString());
		lastUpgradeTime = currentTime;
		hasStartedTimer = false;

		setNextIncentive();
	}

	/// <summary>
	/// Backdates the last upgrade by 14395 s, so the started timer has 14400 - 14395 = 5 s left.
	/// </summary>
	public void cheat()
	{
		//This function is for testing/cheating purposes
		DateTime cheatTime = currentTime.Subtract(new TimeSpan(0, 0, 14395));
		lastUpgradeTimeStamp.SetDateTime(cheatTime);
		lastUpgradeTime = cheatTime;
		hasStartedTimer = true;
	}

	/// <summary>
	/// Applies the current level's effect. Level 1 sets the default pickup, levels 2 and 7 override
	/// armour, levels 3, 5 and 8 override the weapon, level 4 adds 25 currency, and levels 6 and 9
	/// set multipliers of 2. Afterwards the ladder returns to level 0 and the timer is reset and
	/// saved.
	/// </summary>
	public void useIncentive()
	{
		Debug.Log("PlayerIncentiveFacade: Incentive [" + (IncentiveLevel + 1) + "] used.");

		switch(IncentiveLevel)
		{
		case 0:
			Debug.LogWarning("PlayerIncentiveFacade: Incentive zero cannot be used. This should never happen!");
			break;
		case 1:
			PickupManager.Instance.setDefaultItem(IncentiveName);
			break;
		case 2:
			Facades<PlayerDataFacade>.Instance.setArmourOverride(IncentiveName);
			break;
		case 3:
			Facades<PlayerDataFacade>.Instance.setWeaponOverride(IncentiveName);
			break;
		case 4:
			Facades<PlayerDataFacade>.Instance.changeCurrency(CURRENCY_GAINED_FOR_INCENTIVE_FOUR);
			break;
		case 5:
			Facades<PlayerDataFacade>.Instance.setWeaponOverride(IncentiveName);
			break;
		case 6:
			Facades<PlayerDataFacade>.Instance.setCurrencyMultiplier(CURRENCY_MULTIPLIER_FOR_INCENTIVE_SIX);
			break;
		case 7:
			Facades<PlayerDataFacade>.Instance.setArmourOverride(IncentiveName);
			break;
		case 8:
			Facades<PlayerDataFacade>.Instance.setWeaponOverride(IncentiveName);
			break;
		case 9:
			Facades<PlayerDataFacade>.Instance.setDamageMultiplier(DAMAGE_MULTIPLIER_FOR_INCENTIVE_NINE);
			break;
		default:
			Debug.LogWarning("PlayerIncentiveFacade: Incentive [" + (IncentiveLevel + 1) + "] not implimented yet.");
			break;
		}
		
		resetIncentives(false);
	}

	/// <summary>
	/// Sets the current incentive to level 0 and rolls the next one; only the non-initialising path
	/// resets the timer, which also saves.
	/// </summary>
	private void resetIncentives(bool initialising)
	{
		int newIncentiveLevel = 0;
		// The out argument receives the level actually chosen; level 0 always yields a name, so it
		// stays 0.
		currentIncentiveName.OverrideStat(getIncentiveName(newIncentiveLevel, out newIncentiveLevel));
		currentIncentiveLevel.OverrideStat(newIncentiveLevel);
		//In incentive now stored in "settings/currentIncentiveName"
		//and in "levels/currentIncentiveUpgradeLevel"

		setNextIncentive();

		if(!initialising)
		{
			//Start the timer on refresh as we're using incentives
			resetTimer();
		}
	}

	/// <summary>
	/// Backdates the last upgrade by one full interval and stops the timer. While the timer is
	/// stopped, getSecondsUntilNextUpgrade reports the full interval whatever this stamp holds.
	/// </summary>
	public void resetTimer()
	{
		//Push last upgrade time way back
		DateTime resetTime = currentTime.Subtract(new TimeSpan(0, 0, (int)SECONDS_BETWEEN_UPGRADES));
		lastUpgradeTimeStamp.SetDateTime(resetTime);
		lastUpgradeTime = resetTime;
		
		//Stop the timer
		hasStartedTimer = false;

		//Save data
		saveIncentiveData();
	}

	/// <summary>
	/// Repeated calls keep the first start time, so the countdown is never restarted from here;
	/// nothing is saved.
	/// </summary>
	public void startTimer()
	{
		//We want to start the timer
		//Only do this if we haven't started the timer already
		if(!hasStartedTimer)
		{
			//Set the timer of
			hasStartedTimer = true;
			//Store the current time as the last upgrade time, which just became real
			lastUpgradeTimeStamp.SetDateTime(currentTime);
			lastUpgradeTime = currentTime;
		}
	}

	/// <summary>
	/// Copies lastUpgradeTime back into its stat before saving, then saves the levels and settings
	/// groups that hold every incentive stat.
	/// </summary>
	public void saveIncentiveData()
	{
		//We only save data when we change it 
		//(update current values from upgradeIncentive or start the timer for the first time in useIncentive()

		lastUpgradeTimeStamp.SetDateTime(lastUpgradeTime);
		Facades<SaveDataFacade>.Instance.Save("levels");
		Facades<SaveDataFacade>.Instance.Save("settings");
	}

	//------------------------------------------------------
	//Private functions
	//------------------------------------------------------
	private void setNextIncentive()
	{
		// One above the current level; from level 9 this is 10, which getIncentiveName wraps round
		// to level 1.
		int newIncentiveLevel = IncentiveLevel + 1;
		nextIncentiveName.OverrideStat(getIncentiveName(newIncentiveLevel, out newIncentiveLevel));
		nextIncentiveLevel.OverrideStat(newIncentiveLevel);
	}

	/// <summary>
	/// Recursive: when a level yields an empty name it tries the next level, wrapping from 9 to 1,
	/// and reports the level used through the out parameter. It ends at the latest on reaching
	/// level 1, 4, 6 or 9, whose names are never empty.
	/// </summary>
	private string getIncentiveName(int incentiveLevel, out int returnNewIncentiveLevel)
	{
		string incentiveName = string.Empty;

		switch(incentiveLevel)
		{
		case 0:
			incentiveName = INCENTIVE_ZERO_NAME;
			break;
		case 1:
			// Unity's integer Range excludes the maximum, so any of the five names can be picked.
			incentiveName = LEVEL_ONE_INCENTIVE_NAMES[UnityEngine.Random.Range(0, LEVEL_ONE_INCENTIVE_NAMES.Length)];
			break;
		case 2:
			// If this returns an empty string, the fallback below moves on to level 3.
			incentiveName = Facades<ArmourFacade>.Instance.getNameOfArmourNotOwned(false);
			break;
		case 3:
			incentiveName = Facades<WeaponFacade>.Instance.getNameOfWeaponNotOwned(false);
			break;
		case 4:
			incentiveName = INCENTIVE_FOUR_NAME;
			break;
		case 5:
			incentiveName = Facades<WeaponFacade>.Instance.getNameOfRandomNoveltyWeapon();
			break;
		case 6:
			incentiveName = INCENTIVE_SIX_NAME;
			break;
		case 7:
			incentiveName = Facades<ArmourFacade>.Instance.getNameOfArmourNotOwned(true);
			break;
		case 8:
			incentiveName = Facades<WeaponFacade>.Instance.getNameOfWeaponNotOwned(true);
			break;
		case 9:
			incentiveName = INCENTIVE_NINE_NAME;
			break;
		default:
			Debug.LogWarning("PlayerIncentiveFacade: Incentive [" + incentiveLevel + "] not implimented yet.");
			incentiveName = string.Empty;
			break;
		}

		// Example: level 10 hits the default case and gets an empty name, so the level becomes 11,
		// wraps to 1, and a level-one item is rolled.
		if(incentiveName == string.Empty)
		{
			incentiveLevel++;
			if(incentiveLevel > 9)
			{
				incentiveLevel = 1;
			}
			incentiveName = getIncentiveName(incentiveLevel, out incentiveLevel);
		}

		returnNewIncentiveLevel = incentiveLevel;

		return incentiveName;
	}

	//------------------------------------------------------
	//Properties
	//------------------------------------------------------
	private DateTime currentTime
	{
		// Reads the device's local clock, not the time passed to
		// onCurrentTimeVerificationComplete.
		get{ return DateTime.Now;}
	}
}
