/*
 * Keeps the player's persistent profile (currency, equipped loadout, ally, experience, play time,
 * unlocks, and achievement and statistics text) as neurons under a persistent data root, and
 * exposes it to the game as a registered facade. Nothing is wired until an initialise message
 * reaches onMessage, which caches those neurons, builds the category handlers and reads the
 * experience level table. OnSavedDataLoaded pushes loaded achievement and statistics text into
 * their facades and re-applies the loadout. doPreSaveTasks writes that text back in escaped form,
 * with progress and play time, before a save. Core level and stats, power level, difficulty and
 * game progress are worked out again on every read from the experience levels and other facades.
 */
using UnityEngine;
using DeepThought;
using System.Collections.Generic;
using System;

/// <summary>
/// Player data facade for all player data, which will pull from neurons 
/// </summary>
[ObjectFactory("PlayerDataFacade")]
public class PlayerDataFacade : Neuron {

	#region attributes

	/// <summary>
	/// Base reward for the first click on an incentive; changeCurrency scales it by the currency
	/// multiplier before it is added.
	/// </summary>
	private const int CLICK_INCENTIVE_CURRENCY_BONUS = 5;
	private const int MAX_RANKS_FOR_WAVE = 7;

	private const string PLAYER_CURRENCY_NEURON_NAME = "earnings/currency";
	private const string CURRENT_WEAPON_ONE_NEURON_NAME = "settings/weaponOne";
	private const string CURRENT_WEAPON_TWO_NEURON_NAME = "settings/weaponTwo";
	private const string CURRENT_WEAPON_THREE_NEURON_NAME = "settings/weaponThree";
	private const string CURRENT_ARMOUR_NEURON_NAME = "settings/armour";
	private const string NAME_OF_LAST_ALLY_USED_NEURON_NAME = "settings/lastAlly";
	private const string CORE_XP_NAME = "earnings/coreXP";
	private const string EXPERIENCE_LEVELS_NAME = "experienceLevels";

	private const string PERSISTANT_DATA_ROOT_NEURON_NAME = "persistantData";
	public const string NO_OVERRIDE_KEY = "NoOverride";
	public const string NO_ALLY_KEY = "NoAlly";

	// localisation
	private const char OPEN_BRACKET = '^';
	private const char CLOSE_BRACKET = '~';
	private const char QUOTATION_MARK = '%';

	/// <summary>
	/// Filled in index order from the level_00, level_01, ... children during initialise; the index
	/// is the core level used by every level and stat lookup.
	/// </summary>
	private List<ExperienceLevel> experienceLevels;

	private Neuron persistantDataRoot;

	// category locking system
	private CategoryHandler incentivesClicked;
	/// <summary>
	/// Unlock flags per category, each backed by one stat neuron under purchases.
	/// </summary>
	private CategoryHandler weaponCategories;
	private CategoryHandler armourCategories;
	private CategoryHandler levelCategories;

	/// <summary>
	/// Stat neurons cached once in initialise; reads and writes go straight through them.
	/// </summary>
	private StatNeuron lastProgress;
	private StatNeuron achievementsString;
	private StatNeuron statisticsString;
	private StatNeuron lifetimePlayTime;
	private StatNeuron currency;
	private StatNeuron coreStatXP;

	private Neuron currentWeaponOneEquipped;
	private Neuron currentWeaponTwoEquipped;
	private Neuron currentArmourEquipped;
	private Neuron currentAlly;

	/// <summary>
	/// Fallback names returned by the loadout getters when the stored name is unknown to the armour
	/// or weapon facade. Initialise overwrites armour and weapon one from saved data; weapon two
	/// keeps this default until a valid weapon is set.
	/// </summary>
	private string lastValidWeaponOne = "Weapon_01";
	private string lastValidWeaponTwo = "Weapon_01";
	private string lastValidArmour = "Armour_05";

	/// <summary>
	/// When left equal to NO_OVERRIDE_KEY, getPlayer uses the equipped loadout; any other value
	/// replaces it for spawning only.
	/// </summary>
	private string weaponOverride = NO_OVERRIDE_KEY;
	private string armourOverride = NO_OVERRIDE_KEY;

	/// <summary>
	/// Seconds since startup that have already been added into storedLifetimePlayTime, so
	/// LifetimePlayTime subtracts them.
	/// </summary>
	private int timeAlreadyBankedModifier;
	private int storedLifetimePlayTime;

	// power variables
	private float damageMultiplier = 1.0f;
	/// <summary>
	/// Multipliers applied to the player's scaled power in difficultyLevel; a match at index i
	/// gives difficulty i+1, which indexes the five keys below, and no match gives 0.
	/// </summary>
	static float[] DIFFICULTY_LEVEL_RATIOS = {0.5f,1.0f,2.0f,3.0f};
	static string[] DIFFICULTY_LEVEL_KEYS = {"Trivial","Easy","Normal","Difficult","Hard"};
	
	// multiplier on currency earnings
	private float currencyMultiplier = 1.0f;

	#endregion
	#region setup

	/// <summary>
	/// The instance stays unwired until onMessage receives the initialise message.
	/// </summary>
	public PlayerDataFacade(Neuron parent, CreationParameters parameters) : base(parent,parameters) { }

	/// <summary>
	/// Runs once on the initialise message. LevelSettingsFacade must already be registered, because
	/// the level categories are read from it here.
	/// </summary>
	private void intialise() {

		// register for use as a facade
		Facades<PlayerDataFacade>.Register(this);

		// pull persistant data root
		persistantDataRoot = getNeuron(PERSISTANT_DATA_ROOT_NEURON_NAME);

		// player earnings and purchases
		currency = persistantDataRoot.getNeuron(PLAYER_CURRENCY_NEURON_NAME) as StatNeuron;

		// equipped player earnings
		currentWeaponOneEquipped = persistantDataRoot.getNeuron(CURRENT_WEAPON_ONE_NEURON_NAME);
		currentWeaponTwoEquipped = persistantDataRoot.getNeuron(CURRENT_WEAPON_TWO_NEURON_NAME);
		currentArmourEquipped = persistantDataRoot.getNeuron(CURRENT_ARMOUR_NEURON_NAME);

		// make sure last "valid" selections are remembered (as players can go into current selection)
		lastValidArmour = currentArmourEquipped.Text;
		lastValidWeaponOne = currentWeaponOneEquipped.Text;

		// pull details of last played level
		lastProgress = persistantDataRoot.getNeuron("settings/lastProgress") as StatNeuron;

		// core xp and level columns
		coreStatXP = persistantDataRoot.getNeuron(CORE_XP_NAME) as StatNeuron;

		// stats
		lifetimePlayTime = persistantDataRoot.getNeuron("levels/lifetimePlayTime") as StatNeuron;
		// Starts the play time base from the saved total; timeAlreadyBankedModifier is still zero
		// at this point.
		storedLifetimePlayTime = lifetimePlayTime.Value.Int;

		// achievements and statistics
		achievementsString = persistantDataRoot.getNeuron("achievementsAndStatistics/achievements") as StatNeuron;
		statisticsString = persistantDataRoot.getNeuron("achievementsAndStatistics/statistics")  as StatNeuron;

		// player ally
		currentAlly = persistantDataRoot.getNeuron(NAME_OF_LAST_ALLY_USED_NEURON_NAME);

		// locking system for incentives, levels, weapons and armour
		incentivesClicked = new CategoryHandler(persistantDataRoot.getNeuron("purchases/incentivesClicked") as StatNeuron,new string[0]);
		armourCategories = new CategoryHandler(getNeuron("purchases/armour") as StatNeuron,Armour.ARMOUR_CATEGORY_STRINGS);
		weaponCategories = new CategoryHandler(getNeuron("purchases/weapons") as StatNeuron,Weapon.WEAPON_CATEGORY_STRINGS);
		levelCategories = new CategoryHandler(getNeuron("purchases/levels") as StatNeuron,Facades<LevelSettingsFacade>.Instance.getLevelCategories().ToArray());

		experienceLevels = new List<ExperienceLevel>();

		Neuron current = null;
		// The first pass sees current as null and only looks up level_00. Each level found is
		// added on the following pass, and the loop stops at the first missing index, so levels
		// after a gap in the numbering are never read.
		Neuron root = Extensions.VerifyProperty(this,EXPERIENCE_LEVELS_NAME,string.Empty);
		int levelIndex = 0;

		// parse through and add all experience levels
		do {

			if(current != null)
				experienceLevels.Add(new ExperienceLevel(current));

			current = root.tryGetNeuron("level_"+levelIndex.ToString("D2"));
			levelIndex++;

		} while(current != null);
	}

	/// <summary>
	/// Call after saved data has been loaded into the neuron tree. Empty or null text is skipped,
	/// so the facades keep their current data.
	/// </summary>
	public void OnSavedDataLoaded() {

		// update this facades data
		string achievements = achievementsString.Value.getText();

		if (achievements != null && achievements.Length > 0) {
			string achievementsAsString = unEscapeXMLCharachters(achievements);
			Facades<AchievementsFacade>.Instance.AddSaveData(achievementsAsString,true);
		}

		string statistics = statisticsString.Value.getText();

		if (statistics != null && statistics.Length > 0) {
			string statisticsAsString = unEscapeXMLCharachters(statistics);
			Facades<StatisticsFacade>.Instance.mergeCurrentPlayerStatistics(statisticsAsString, true);
        }

		// Resets the play time base to the loaded total; seconds already banked this session are
		// still subtracted.
		storedLifetimePlayTime = lifetimePlayTime.Value.Int;

		// Going through the property setters re-checks each loaded name and updates the last valid
		// fallbacks where the name is owned or available.
		currentArmour = currentArmourEquipped.Text;
		currentWeaponOne = currentWeaponOneEquipped.Text;
		currentWeaponTwo = currentWeaponTwoEquipped.Text;
	}

	/// <summary>
	/// Call before saving so the neurons hold up to date achievements, statistics, game progress
	/// and play time.
	/// </summary>
	public void doPreSaveTasks() {
		achievementsString.Value.setText(escapeXMLCharachters(Facades<AchievementsFacade>.Instance.getCurrentPlayerAchievementsAsString()));
		statisticsString.Value.setText(escapeXMLCharachters(Facades<StatisticsFacade>.Instance.getCurrentPlayerStatisticsAsString()));

		// update game progress
		lastProgress.OverrideStat(getGameProgressDecimal());
		lifetimePlayTime.OverrideStat(LifetimePlayTime);

		// The saved total becomes the base, and the seconds since startup are marked as already
		// banked, so LifetimePlayTime does not count them a second time.
		storedLifetimePlayTime = lifetimePlayTime.Value.Int;
		timeAlreadyBankedModifier = (int)Time.realtimeSinceStartup;
	}

	/// <summary>
	/// Replaces characters that would break XML text with the bracket constants;
	/// unEscapeXMLCharachters reverses this.
	/// </summary>
	public static string escapeXMLCharachters(string stringToEscape) {
		return stringToEscape.Replace('<',OPEN_BRACKET).Replace('>',CLOSE_BRACKET).Replace('"',QUOTATION_MARK);
	}

	public static string unEscapeXMLCharachters(string stringToUnEscape) {
		// Besides reversing the escape, it turns every semicolon into a space, so a round trip of
		// text containing semicolons does not return the original.
		return stringToUnEscape.Replace(OPEN_BRACKET,'<').Replace(CLOSE_BRACKET,'>').Replace(QUOTATION_MARK,'"').Replace(';',' ');
	}

	#endregion
	#region access

	public bool hasClickedIncentive(string incentiveKey) {
		return incentivesClicked.getBoolForCategory(incentiveKey);
	}

	/// <summary>
	/// Awards the bonus and saves purchases only on the first click for a key; later clicks do
	/// nothing.
	/// </summary>
	public void clickedIncentive(string incentiveKey) {
		if(!incentivesClicked.getBoolForCategory(incentiveKey)) {
            changeCurrency(CLICK_INCENTIVE_CURRENCY_BONUS);
            incentivesClicked.setBoolForCategory(incentiveKey,true);
            Facades<SaveDataFacade>.Instance.Save("purchases");
		}
	}

	/// <summary>
	/// The flag is passed to CategoryHandler to pick between all categories and only the unlocked
	/// ones.
	/// </summary>
	public string[] getLevelCategories(bool doReturnOnlyAvalibleCategories) {
		return levelCategories.getCategories(doReturnOnlyAvalibleCategories);
	}
	
	public string[] getArmourCategories(bool doReturnOnlyAvalibleCategories) {
		return armourCategories.getCategories(doReturnOnlyAvalibleCategories);
	}
	
	public string[] getWeaponCategories(bool doReturnOnlyAvalibleCategories) {
		return weaponCategories.getCategories(doReturnOnlyAvalibleCategories);
	}
	
	/// <summary>
	/// Only sets the flag; nothing here saves it.
	/// </summary>
	public void unlockLevelCategory(string category) {
		levelCategories.setBoolForCategory(category,true);
	}
	
	public void unlockArmourCategory(string category) {
		armourCategories.setBoolForCategory(category,true);
	}
	
	public void unlockWeaponCategory(string category) {
		weaponCategories.setBoolForCategory(category,true);
	}

	public void setDamageMultiplier(float damageMultiplier) {
		this.damageMultiplier = damageMultiplier;
	}

	public float getDamageMultiplier() {
		return damageMultiplier;
	}

	public void setCurrencyMultiplier(float newMultiplier) {
		currencyMultiplier = newMultiplier;
	}

	/// <summary>
	/// Reads the balance through GetSafeInt on the currency stat.
	/// </summary>
	public int getCurrency() {
		return currency.GetSafeInt();
	}

	#endregion
	#region properties
	
	/// <summary>
	/// The getter returns the stored name only if the armour facade knows it, otherwise the last
	/// valid armour. The setter always stores the given name but remembers it as the fallback only
	/// when that armour is owned.
	/// </summary>
	public string currentArmour {
		get {
			ArmourDefinition validArmour = Facades<ArmourFacade>.Instance.GetArmour(currentArmourEquipped.Text);
            if (validArmour != null) {
                return currentArmourEquipped.Text;
			} else {
				return lastValidArmour;
			}
		}
		set {
			ArmourDefinition newArmour = Facades<ArmourFacade>.Instance.GetArmour(value);
			if (newArmour != null && newArmour.IsOwned) {
                lastValidArmour = value;
            }
            currentArmourEquipped.Text = value;
        }
    }

    /// <summary>
    /// Same pattern as currentArmour, but the fallback is updated when the weapon is available
    /// rather than owned.
    /// </summary>
    public string currentWeaponOne {
        get {
            WeaponDefinition validWeapon = Facades<WeaponFacade>.Instance.GetWeapon(currentWeaponOneEquipped.Text);
            if (validWeapon != null) {
                return currentWeaponOneEquipped.Text;
            } else {
                return lastValidWeaponOne;
            }
        }
        set {
            WeaponDefinition newWeapon = Facades<WeaponFacade>.Instance.GetWeapon(value);
            if (newWeapon != null && newWeapon.IsAvailible) {
                Debug.Log("PlayerDataFacade: New weapon one [" + value + "] *IS* valid.");
                lastValidWeaponOne = value;
            } else {
                Debug.Log("PlayerDataFacade: New weapon one [" + value + "] *IS NOT* valid.");
            }
            currentWeaponOneEquipped.Text = value;
        }
    }

    public string currentWeaponTwo {
        get {
            WeaponDefinition validWeapon = Facades<WeaponFacade>.Instance.GetWeapon(currentWeaponTwoEquipped.Text);
            if (validWeapon != null) {
                return currentWeaponTwoEquipped.Text;
            } else {
                return lastValidWeaponTwo;
            }
        }
        set {
            WeaponDefinition newWeapon = Facades<WeaponFacade>.Instance.GetWeapon(value);
            if (newWeapon != null && newWeapon.IsAvailible) {
                lastValidWeaponTwo = value;
            }
            currentWeaponTwoEquipped.Text = value;
        }
    }

	/// <summary>
	/// Passed through unchanged to the ally neuron; no check is made against AllyManager here.
	/// </summary>
	public string currentAllyName {
		
		// get - return last used Ally
		get {
			return currentAlly.Text;
        }

		// set - set last used Ally
		set {
			currentAlly.Text = value;
		}
	}

	/// <summary>
	/// The core stats are cumulative increases up to the current core level.
	/// </summary>
	public int coreArmour {
		get { return getArmourAtLevel(coreLevel); }
	}
	
	public int coreSpeed {
		get { return getSpeedAtLevel(coreLevel); }
	}
	
	public int corePower {
		get { return getPowerAtLevel(coreLevel); }
	}

	// current base stats
	public int coreLevel {
		get {
			int xp = coreXP;
			if (coreXP > experienceLevels[experienceLevels.Count-1].xpThreshold) {
				return experienceLevels.Count-1;
			}
			else {
				for (int i = (experienceLevels.Count-1); i >= 0; i--) {
					if (experienceLevels[i].xpThreshold <= xp) {
						return i;
					}
				}
			}
			return 0;
		}
	}

	public int coreXP {
		get {
			return coreStatXP.GetSafeInt();
		}
    }

	/// <summary>
	/// Example: 1000 saved seconds and 60 seconds running give 1060. After a save at 60 s the base
	/// is 1060 and 60 s are banked, so at 90 s it reads 1060 + 90 - 60 = 1090.
	/// </summary>
	public int LifetimePlayTime {
		get {
			return storedLifetimePlayTime + (int)Time.realtimeSinceStartup - timeAlreadyBankedModifier;
		}
	}

	/// <summary>
	/// True while the stored total minus the banked seconds is at most 0.1. On a fresh profile it
	/// stays true after a save in the first session, because the base and the banked seconds grow
	/// by the same amount.
	/// </summary>
	public bool IsFirstTimePlayingGame {
		get { return storedLifetimePlayTime - timeAlreadyBankedModifier <= 0.1f; }
	}

	/// <summary>
	/// Example: armour power 50, core armour 100 and speed 20 give (50 + 10 + 20) / 10 = 8. A best
	/// weapon power of 30 with core power 50 gives 30 + 15 = 45, times 8 = 360. The ally's power is
	/// then added to that.
	/// </summary>
	public float powerLevel {
		get {
			// armour power is a ratio 
			ArmourDefinition armour = Facades<ArmourFacade>.Instance.GetArmour(currentArmour);
			WeaponDefinition weaponOne = Facades<WeaponFacade>.Instance.GetWeapon(currentWeaponOne);
			WeaponDefinition weaponTwo = Facades<WeaponFacade>.Instance.GetWeapon(currentWeaponTwo);

			float armourPower = armour.armourPowerLevel;
			// Only the stronger of the two equipped weapons counts.
			float weaponPower = Mathf.Max(weaponOne.powerLevel,weaponTwo.powerLevel);

			// armour power is a gross total power level indicator
			float armourPowerLevel = (armourPower + (coreArmour * 0.1f) + coreSpeed)/10.0f;
			float playerPowerLevel = (weaponPower + (weaponPower * (Facades<PlayerDataFacade>.Instance.corePower * 0.01f))) * armourPowerLevel;

			AllyDefinition useAlly;
			useAlly = AllyManager.Instance.GetAlly(currentAllyName);
			playerPowerLevel += useAlly.powerLevel();
			
			return playerPowerLevel;
		}
	}

	#endregion
	#region weapon override

	/// <summary>
	/// Returns the level's progress stat capped at the total the level requires, or 0 when the
	/// player has no progress stat for that level.
	/// </summary>
	public float getLevelProgress(string levelName) {
		Statistic progressStat = Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer(levelName,"progress");
        
        if (progressStat == null) {
			if (Debug.isDebugBuild)
				Debug.Log("PlayerDataFacade: Unable to find progress stat for level ["+levelName+"]. Cannot get progress.");

			return 0.0f;
		}

		float progressForLevel = Facades<LevelSettingsFacade>.Instance.getTotalProgressRequiredForLevel(levelName);
		return Mathf.Min(progressStat.StatValue,progressForLevel);
	}

	public float getLevelProgressAsDecimal(string levelName) {
		float progress = getLevelProgress(levelName);
		float requiredProgress = Facades<LevelSettingsFacade>.Instance.getTotalProgressRequiredForLevel(levelName);
		// Example: progress 30 of a required 40 gives 0.75.
		return Mathf.Clamp01(progress / requiredProgress);
	}

	/// <summary>
	/// Counts every wave of every level whose waveNN statistic is above zero, then divides by the
	/// game's total required progress and clamps. Example: 12 waves cleared of 40 gives 0.3.
	/// </summary>
	public float getGameProgressDecimal() {
		float progressRequiredForGame = Facades<LevelSettingsFacade>.Instance.getTotalProgressRequiredForGame();
		float progressAgregate = 0.0f;

		List<string> levelNames = Facades<LevelSettingsFacade>.Instance.getLevelNames();

		foreach(string levelName in levelNames) {
			LevelSetting level = Facades<LevelSettingsFacade>.Instance.getLevelSettings(levelName);
			for (int i = 0; i < level.numberOfWaves; i++) {
				Statistic waveStat = Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer(levelName,"wave"+(i+1).ToString("D2"));
				if (waveStat.StatValue > 0) {
					progressAgregate++;
				}
			}
		}

		return Mathf.Clamp01(progressAgregate / progressRequiredForGame);
	}

	/// <summary>
	/// Passes in the entirety of a players statistics for parsing
	/// </summary>
	/// <returns>The game progress decimal calculated from the XML string</returns>
	public float getGameProgressDecimal(string xmlString) {
		// Null or empty input returns 0 before the statistics facade is asked to parse it.
		if (xmlString == null || xmlString == string.Empty) {
			Debug.LogWarning("No progress found in xml, returning 0f (err=i)");
			return 0f;
        }
		
		Neuron rootNeuron = Facades<StatisticsFacade>.Instance.GetChangeLogRoot(xmlString);
        
        if (rootNeuron == null) {
            Debug.LogWarning("No progress found in xml, returning 0f (err=ii)");
            return 0f;
        }
        
		float progressRequiredForGame = Facades<LevelSettingsFacade>.Instance.getTotalProgressRequiredForGame();
		float progressAgregate = 0.0f;
		
		List<string> levelNames = Facades<LevelSettingsFacade>.Instance.getLevelNames();
		string waveName;
		Neuron changeLog;
		Neuron waveInChangeLog;

		// Same count as the overload above, read from a parsed change log. Each wave looks up the
		// child named after the level, then its child named after the wave; a missing level or
		// wave counts as not cleared.
		foreach(string levelName in levelNames) {
			LevelSetting level = Facades<LevelSettingsFacade>.Instance.getLevelSettings(levelName);
			
			for (int j = 0; j < level.numberOfWaves; j++) {

                // Produces names like wave01, matching the statistic names used by the other
                // overload.
                waveName = string.Format("wave{0:D2}",(j+1));
                waveInChangeLog = null;
				
				changeLog = null;
				
				foreach(Neuron child in rootNeuron) {

                    if (levelName == child.getName()) {
                        changeLog = child;
                        break;
                    }
				}

				if(changeLog != null) {

                    foreach(Neuron stat in changeLog) {

						if (waveName == stat.getName()) {
							waveInChangeLog = stat;
                            break;
                        }
					}
				}

				if (waveInChangeLog != null && waveInChangeLog.Number > 0f) {
                    progressAgregate++;
				}
			}
		}
		
		return Mathf.Clamp01(progressAgregate / progressRequiredForGame);
	}

	/// <summary>
	/// Returns true if the core level rose. Tracking is told only when the rank key also changes,
	/// so climbing levels inside one rank logs nothing.
	/// </summary>
	public bool gainExperience(int experienceGained) {
		int oldLevel = coreLevel;
		int oldXP = coreXP;

		int newXP = oldXP + experienceGained;
		// Passes the summed total oldXP + experienceGained to ModifyStat, and coreLevel is read
		// again afterwards to compare.
		coreStatXP.ModifyStat(newXP,EStatisticsRule.NO_RULE);

		int newLevel = coreLevel;

		if (oldLevel < newLevel) {

			// only fire achievements if upgrading past a rank
			if(getRankKeyForLevel(oldLevel) != getRankKeyForLevel(newLevel)) {
				Facades<TrackingFacade>.Instance.setMetricData("level",getRankKeyForLevel(newLevel));
				Facades<TrackingFacade>.Instance.LogCustomMetric("levelup");
            }
            return true;
        } else {
            return false;
        }
    }

	public string getRankKeyForLevel(int level) {
		return experienceLevels[level].rankKey;
	}

	/// <summary>
	/// Finds the band the XP falls in and returns the fraction of it covered. Example: thresholds
	/// 100 and 250 with 180 XP give 80 / 150 ≈ 0.53. XP at or above the last threshold, or below
	/// the first, gives 0.
	/// </summary>
	public float getProgressToNextExperienceLevelAsDecimal() {
		int coreXp = coreXP;

		for(int i = 0; i < (experienceLevels.Count - 1); i++) {
			if (coreXp >= experienceLevels[i].xpThreshold && coreXp < experienceLevels[i+1].xpThreshold) {
				float totalXPRequired = experienceLevels[i+1].xpThreshold - experienceLevels[i].xpThreshold;
				float currentXPForCurrentLevel = coreXp - experienceLevels[i].xpThreshold;

                return Mathf.Clamp01(currentXPForCurrentLevel / totalXPRequired);
			}
		}

		return 0.0f;
	}

	/// <summary>
	/// Wave 1 is never locked. A later wave is locked while the previous wave's unlockedAtProgress
	/// is above the level's progress. Example: wave 2 unlocks at 20 and progress is 15, so wave 3
	/// is locked. A missing statistics facade or missing previous wave settings leaves the wave
	/// unlocked.
	/// </summary>
	public bool getIsWaveLocked(int waveNumber, string levelName) {
		if (waveNumber == 1)
			return false;

		if (Facades<StatisticsFacade>.Instance == null)
			return false;

		float progressForLevel = getLevelProgress(levelName);
        WaveSettings previousWaveSettings = Facades<LevelSettingsFacade>.Instance.getWaveSettings(levelName,waveNumber-1);

		if (previousWaveSettings == null)
			return false;

		return previousWaveSettings.unlockedAtProgress > progressForLevel;
	}
	
	#endregion
	#region overidden Neuron methods

	public override void onMessage(Neuron messageItem,Neuron resultItem) {
		// The base class handles the message first; only the initialise selector is acted on here.
		base.onMessage(messageItem,resultItem);
		string selector = messageItem.getName();
		switch(selector) {
		case INITIALISE_STRING:
			intialise();
			break;
		default:
			break;
		}
	}

	#endregion
	#region loadout upgrade

	/// <summary>
	/// The threshold for ratio index i is ratio × (power × 0.1 + 500), checked from the highest
	/// ratio down. Example: power 1000 gives a base of 600 and thresholds 300, 600, 1200 and 1800,
	/// so an enemy power of 700 gives 2 (Normal), and anything below 300 gives 0 (Trivial).
	/// </summary>
	public int difficultyLevel(float enemyWavePowerLevel) {
		float currentPowerLevel = this.powerLevel;
		for(int i = PlayerDataFacade.DIFFICULTY_LEVEL_RATIOS.Length-1; i >= 0; i--)
			if (enemyWavePowerLevel >= (PlayerDataFacade.DIFFICULTY_LEVEL_RATIOS[i] * ((currentPowerLevel*0.1f)+500.0f)) ) {
				return i+1;
			}
		
		return 0;
	}
	
	public string difficultyLevelKey(float enemyWavePowerLevel) {
		return PlayerDataFacade.DIFFICULTY_LEVEL_KEYS[difficultyLevel(enemyWavePowerLevel)];
	}

	/// <summary>
	/// Slots 0 and 1 map to the two weapon properties; any other slot reads as an empty string, and
	/// setWeapon ignores it.
	/// </summary>
	public string getWeapon(int slot) {
		switch(slot) {
		case 0:
			return currentWeaponOne;
		case 1:
			return currentWeaponTwo;
		default:
			return string.Empty;
		}
	}

	public void setWeapon(int slot,string weaponName) {
		Debug.Log("PlayerDataFacade: Setting weapon in slot ["+slot+"] to weapon ["+weaponName+"]");

		switch(slot) {
		case 0:
			currentWeaponOne = weaponName;
			break;
		case 1:
			currentWeaponTwo = weaponName;
			break;
		}
	}

	/// <summary>
	/// Sums the increases of levels 0 through the given level inclusive, capped at the last defined
	/// level. Example: increases 5, 5 and 10 give 10 at level 1. The speed and power versions below
	/// work the same way.
	/// </summary>
	public int getArmourAtLevel(int level) {
		int cumulativeArmourIncrease = 0;

		for(int i = 0; i <= Mathf.Min(experienceLevels.Count-1,level); i++)
			cumulativeArmourIncrease += experienceLevels[i].coreArmourIncrease;

		return cumulativeArmourIncrease;
	}

	public int getSpeedAtLevel(int level) {
		int cumulativeSpeedIncrease = 0;
		
		for(int i = 0; i <= Mathf.Min(experienceLevels.Count-1,level); i++)
			cumulativeSpeedIncrease += experienceLevels[i].coreSpeedIncrease;
		
		return cumulativeSpeedIncrease;
	}

	public int getPowerAtLevel(int level) {
		int cumulativePowerIncrease = 0;
		
		for(int i = 0; i <= Mathf.Min(experienceLevels.Count-1,level); i++)
			cumulativePowerIncrease += experienceLevels[i].corePowerIncrease;
		
		return cumulativePowerIncrease;
	}

	#endregion
	#region instantiate player

	/// <summary>
	/// The balance check uses the unscaled amount, so a spend that would go below zero is refused
	/// and nothing changes. Only gains are scaled by the currency multiplier; spends are applied as
	/// given. Example: with a multiplier of 2, a gain of 5 adds 10.
	/// </summary>
	public bool changeCurrency(int ammountToChange) {

		// ensure successful purchase
		if((getCurrency() + ammountToChange) >= 0) {
			if (ammountToChange > 0) {
				ammountToChange = Mathf.RoundToInt(ammountToChange*currencyMultiplier);
			}

			currency.ModifyStat(ammountToChange,EStatisticsRule.NO_RULE);
            return true;
        } else {
            return false;
        }
    }

	/// <summary>
	/// Overrides stay set until changed again; pass NO_OVERRIDE_KEY to go back to the equipped
	/// loadout.
	/// </summary>
	public void setArmourOverride(string newArmourOverride) {
		armourOverride = newArmourOverride;
	}

	public string getArmourOverride() {
		return armourOverride;
	}

	public void setWeaponOverride(string newWeaponOverride) {
		weaponOverride = newWeaponOverride;
	}

	public string getWeaponOverride() {
		return weaponOverride;
	}

	/// <summary>
	/// Spawns the armour's player object at the transform and gives its PlayerController the
	/// primary weapon's projectile. It returns null when the armour is unknown, and skips the
	/// projectile step when the weapon is unknown.
	/// </summary>
	public GameObject getPlayer(Transform position) {

		string useArmour = (armourOverride == NO_OVERRIDE_KEY) ? currentArmour : armourOverride;

		ArmourDefinition currentUserArmour = Facades<ArmourFacade>.Instance.GetArmour(useArmour);
		if (currentUserArmour == null) {
			Debug.LogWarning("Armour Definition not found!");
            return null;
        }

		GameObject player = currentUserArmour.getInstance(position.position,position.rotation);

		WeaponDefinition primaryWeapon = Facades<WeaponFacade>.Instance.GetWeapon((weaponOverride == NO_OVERRIDE_KEY) ? currentWeaponOne : weaponOverride);

		// Primary weapon
		if (primaryWeapon != null) {
			GameObject primaryWeaponProjectile = primaryWeapon.getInstance();
			PlayerController pc = player.GetComponent<PlayerController>();
			pc.SetPrimaryProjectile(primaryWeaponProjectile);
		}

		return player;
	}

	public GameObject spawnPlayerAlly() {
		return AllyManager.Instance.Spawn(currentAllyName);
    }

    /// <summary>
    /// Destroys each follower shadow before its owner. The player is removed only if it exists and
    /// its object is active; the ally is removed whenever AllyManager holds an instance.
    /// </summary>
    public void destroyPlayerAndAlly() {

        if ((PlayerController.Instance != null) && (PlayerController.Instance.gameObject.active)) {            
            if (PlayerController.Instance.followerShadow != null) {
                PrefabSpawner.Destroy(PlayerController.Instance.followerShadow.gameObject);
            }
            PrefabSpawner.Destroy(PlayerController.Instance.gameObject);
        }

        GameObject allyInstance = AllyManager.Instance.getAllyInstance();
        if (allyInstance != null) {
            PlayerAlly playerAlly = allyInstance.GetComponent<PlayerAlly>();
            if (playerAlly.followerShadow != null) {
                PrefabSpawner.Destroy(playerAlly.followerShadow.gameObject);
            }
            PrefabSpawner.Destroy(allyInstance);
        }

    }

    #endregion
}
