/*
 * Drives the end-of-wave results screen, which the game is paused under while it shows. onShow
 * reads the level, progress, ranks and achievements from the game facades. It sets the screen's
 * images, labels, medal icons and up to three achievement bars. It also reduces the old and new
 * progress to fractions of a single wave bar. updateScreen then fills that bar over real time and
 * swaps in an unlock message and flash once it reaches full. Button handlers wait out a short
 * click delay set on each show, then either restart play or route through the building screen with
 * a remembered destination.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScreenManagerEndOfWave : ScreenManagerBase {
	
	private const string LEVEL_IMAGE_RESOURCE_LOCATION = "{0}ResultsImg";
	
	private const string PATH_TO_VISIBILITY_NEURON = "BackgroundHolder/Background";
	private const string PATH_TO_NEXT_WAVE_BUTTON_VISIBILITY_NEURON = "NextLevelButton";
	private const string PATH_TO_NEXT_WAVE_BUTTON_INPUT_BUTTON_ENABLED_NEURON = "NextLevelButton/button";
	private const string PATH_TO_NEXT_WAVE_BUTTON_TEXT_VISIBILITY_NEURON = "NextLevelButton/Label";

	private const string PATH_TO_SURVIVAL_RANK_TEXT_NEURON = "BackgroundHolder/Background/SurvivalRankValue";
	private const string PATH_TO_TIME_RANK_TEXT_NEURON = "BackgroundHolder/Background/TimeRankValue";
	private const string PATH_TO_SOMETHING_RANK_TEXT_NEURON = "BackgroundHolder/Background/SomethingRankValue";
	private const string PATH_TO_OVERALL_RANK_TEXT_NEURON = "BackgroundHolder/Background/OverallRankValue";
	private const string PATH_TO_LEVEL_NAME_TEXT_NEURON = "BackgroundHolder/Background/LevelName";
	private const string PATH_TO_PERCENT_TEXT_NEURON = "BackgroundHolder/Background/LevelPercent";

	/// <summary>
	/// Count of achievement bars and also of medals per rank row; both arrays are built and filled
	/// with this size.
	/// </summary>
	private const int NUM_ACH_BARS = 3;
	private static string[] RANKS = { "-", "D", "C", "B", "A" };
	/// <summary>
	/// Used both as the seconds buttons stay ignored after onShow and as the bar fill rate, a third
	/// of a wave per real second.
	/// </summary>
	private const float CLICK_DELAY = 0.333f;

	private ButtonManager nextWaveButtonDisabledManager;
	private ButtonManager nextWaveButtonManager;

	private GUIEd_Object levelNameObj;
	private GUIEd_Object percentObj;
	private GUIEd_Object[] overallMedalsVisibilityObjs;
    private GUIEd_Object[] pickupMedalsVisibilityObjs;
    private GUIEd_Object[] survivalMedalsVisibilityObjs;
    private GUIEd_Object[] timeMedalsVisibilityObjs;

    private ButtonManager menuButton;

	private AchievementBar[] achBars;
	private TopBarManager topBarManager;

	private GUIEd_Object levelImageObject;

	/// <summary>
	/// Seconds left before input is accepted; while above zero, every button handler returns at
	/// once and updateScreen only counts it down.
	/// </summary>
	private float clickDelay;

	/// <summary>
	/// After onShow these two hold the bar's start and end as fractions of the current wave, not
	/// absolute wave numbers; updateScreen moves lastWave toward currentWave.
	/// </summary>
	private float lastWave;
	private float currentWave;
	/// <summary>
	/// Wave number shown in the unlock text, two past the whole part of the starting progress.
	/// </summary>
	private int displayWave;

	/// <summary>
	/// Destination passed to the building screen by startNavigation; set by each handler just
	/// before it calls startNavigation.
	/// </summary>
	private string nextFlowLocation = string.Empty;
	private bool isNextWaveLocked;
	private bool doOneFramePause;
	private bool hasLevelled;

	protected override void initialise() {
		base.initialise();

		nextWaveButtonManager = new ButtonManager(_screen.GetGUIObject(PATH_TO_NEXT_WAVE_BUTTON_VISIBILITY_NEURON));
		nextWaveButtonDisabledManager = new ButtonManager(_screen.GetGUIObject("NextLevelDisabledButton"));

		levelNameObj = _screen.GetGUIObject(PATH_TO_LEVEL_NAME_TEXT_NEURON);
		percentObj = _screen.GetGUIObject(PATH_TO_PERCENT_TEXT_NEURON);

		topBarManager = new TopBarManager(_screen.GetGUIObject("titleBar"));
		menuButton = new ButtonManager(_screen.GetGUIObject("MainMenuButton"));

		achBars = new AchievementBar[NUM_ACH_BARS];
		for (int ii = 0; ii < NUM_ACH_BARS; ii++) {
			// Objects are named with a two-digit suffix, so the bars are AchievementBar01 to
			// AchievementBar03.
			achBars[ii] = new AchievementBar(_screen.GetGUIObject("BackgroundHolder/AchievementBar" + (ii + 1).ToString("D2")));
		}

		levelImageObject = _screen.GetGUIObject("Background/statArea/levelStatsSectionTint/level_image");

        setMedalVisibiltyArray("Overall", out overallMedalsVisibilityObjs);
        setMedalVisibiltyArray("Pickup", out pickupMedalsVisibilityObjs);
        setMedalVisibiltyArray("Survival", out survivalMedalsVisibilityObjs);
        setMedalVisibiltyArray("Time", out timeMedalsVisibilityObjs);
    }

    /// <summary>
    /// Collects one rank row's medal objects, e.g. "Overall" gives
    /// BackgroundHolder/Background/OverallMedal_01 to _03, index 0 being the first medal.
    /// </summary>
    private void setMedalVisibiltyArray(string medalName, out GUIEd_Object[] medalArray)
    {
        medalArray = new GUIEd_Object[NUM_ACH_BARS];
        for (int ii = 0; ii < NUM_ACH_BARS; ii++)
        {
            medalArray[ii] = _screen.GetGUIObject(string.Format("BackgroundHolder/Background/{0}Medal_{1:D2}", medalName, ii + 1));
        }
    }

    public void onMainMenuButtonPressed() {
		if (clickDelay > 0) {
			return;
		}

        if (GUISounds.Instance != null) {
			GUISounds.Instance.PlaySound("gui_back");
		}
        nextFlowLocation = "Exit";
		startNavigation();
	}

	public void onShopButtonPressed() {
		if (clickDelay > 0) {
			return;
		}
        
        if (GUISounds.Instance != null) {
            GUISounds.Instance.PlaySound("gui_navigate");
		}
        nextFlowLocation = "Shop";
        startNavigation();
	}

    /// <summary>
    /// Shared exit for the menu-bound buttons: fades the music over half a second, then tells the
    /// building screen which menu to open. Only after that does it follow the link there, so
    /// nextFlowLocation must already be set.
    /// </summary>
    private void startNavigation()
    {
        Facades<AudioFacade>.Instance.fadeOutMusic(0.5f);
        OnNavigateButtonRelease();
		ScreenManagerBuildingScreen.setForMenuLoad(nextFlowLocation);

        // Navigate to the Building Screen
        Facades<FlowFacade>.Instance.FollowLink("BuildingScreen");
	}
	
	/// <summary>
	/// The three achievement bar handlers are identical: in demo mode or when no account is signed
	/// in they do nothing, otherwise they open the achievements menu via the building screen.
	/// </summary>
	public void OnAchievementBarOnePressed() {
		if (clickDelay > 0) {
			return;
		}
        
        if(GameFacade.IS_DEMO_MODE || !Facades<BrainUserAccountFacade>.Instance.isSignedIn) {
        	return;
        }
        nextFlowLocation = "Achievements";
        startNavigation();
	}
	
	public void OnAchievementBarTwoPressed() {
		if (clickDelay > 0) {
			return;
		}
        
        if(GameFacade.IS_DEMO_MODE || !Facades<BrainUserAccountFacade>.Instance.isSignedIn) {
        	return;
        }
        nextFlowLocation = "Achievements";
        startNavigation();
	}
	
	public void OnAchievementBarThreePressed() {
		if (clickDelay > 0) {
			return;
		}
        
        if(GameFacade.IS_DEMO_MODE || !Facades<BrainUserAccountFacade>.Instance.isSignedIn) {
        	return;
        }
        nextFlowLocation = "Achievements";
        startNavigation();
	}

	public void onNextButtonPressed() {
		if (clickDelay > 0) {
			return;
		}

		// Set in onShow, so a locked or final wave turns the button into a no-op even if it were
		// pressed.
		if (isNextWaveLocked) {
			return;
		}

        if (GUISounds.Instance != null) {
			GUISounds.Instance.PlaySound("gui_navigate");
		}

        // Advances the stored wave number before startLevel so the level starts on the next wave,
        // unlike onReplayButtonPressed which restarts the same one.
        Facades<GameFacade>.Instance.setWaveNumber(Facades<GameFacade>.Instance.currentWaveNumber + 1);
        Facades<GameFacade>.Instance.startLevel();
        Facades<FlowFacade>.Instance.FollowLink("ResumeGame");
	}
	
	public void onReplayButtonPressed() {
		if (clickDelay > 0) {
			return;
		}
        if (GUISounds.Instance != null) {
			GUISounds.Instance.PlaySound("gui_navigate");
		}
        Facades<GameFacade>.Instance.startLevel();
        Facades<FlowFacade>.Instance.FollowLink("ResumeGame");
	}

	protected override void onShow() {
        // Pauses the game under the results screen; onHide restores the time scale to 1.
        Time.timeScale = 0;
        // This local shadows the float field of the same name; the field is reached through
        // this.currentWave below.
        int currentWave = Facades<GameFacade>.Instance.getCurrentWaveNumber();
        string currentLevel = Facades<GameFacade>.Instance.getCurrentLevelName();
        
		changeGUIObjectTexture(levelImageObject, string.Format(LEVEL_IMAGE_RESOURCE_LOCATION, currentLevel.ToLower()));
        

        // On the last wave index there is no next wave to unlock, so the button is locked without
        // asking player data.
        if (EnemyWaveManager.Instance.currentWaveIdx >= EnemyWaveManager.Instance.waves.Length - 1) {
            isNextWaveLocked = true;
        } else {
            isNextWaveLocked = Facades<PlayerDataFacade>.Instance.getIsWaveLocked(currentWave + 1, currentLevel);
        }
		nextWaveButtonManager.isVisible = !isNextWaveLocked;
		nextWaveButtonDisabledManager.isVisible = isNextWaveLocked;

		topBarManager.updateCurrency();

		levelNameObj.textid = Facades<LocalisationFacade>.Instance.GetString("Level/" + currentLevel);
		levelNameObj.PollTextProperties();

		float finalProgress = Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer(currentLevel,
			"progress").StatValue;

		// Both progress values are turned into fractional wave positions, e.g. last 2.4 and final
		// 3.7 cross a whole wave, so hasLevelled is true.
		lastWave = Facades<LevelSettingsFacade>.Instance.getWaveByProgress(currentLevel, Facades<GameFacade>.Instance.lastProgress);
		this.currentWave = Facades<LevelSettingsFacade>.Instance.getWaveByProgress(currentLevel, finalProgress);
		hasLevelled = (Mathf.FloorToInt(lastWave) < Mathf.FloorToInt(this.currentWave));
		if (Debug.isDebugBuild) {
			Debug.Log("Last Progress [" + Facades<GameFacade>.Instance.lastProgress + "], current progress [" + finalProgress + "]. " + 
				"Last wave [" + lastWave + "], current wave [" + this.currentWave + "], has levelled? [" + hasLevelled + "]");
		}
		// When a wave was crossed the bar target stops at the whole number: 3.7 becomes 3.0, then
		// both values drop by floor(2.4)=2, giving a fill from 0.4 to 1.0. Without levelling, e.g.
		// 2.4 to 2.7, it fills from 0.4 to 0.7.
		if (hasLevelled) {
			this.currentWave = Mathf.Floor(this.currentWave);
		}
		displayWave = Mathf.FloorToInt(lastWave) + 2;

		this.currentWave -= Mathf.Floor(lastWave);
		lastWave -= Mathf.Floor(lastWave);

		// With lastWave 2.4 displayWave is 4; if that exceeds the wave count the "all unlocked"
		// text is shown and updateScreen never animates the bar.
		if (displayWave > EnemyWaveManager.Instance.waves.Length) {
			percentObj.textid = Facades<LocalisationFacade>.Instance.GetString("Results/AllWavesUnlocked");
			percentObj.PollTextProperties();
		} else {
			string percentText = Facades<LocalisationFacade>.Instance.GetString("Results/WaveUnlockedPercent");
			percentText = percentText.Replace("[waveNumber]", displayWave.ToString("D2"));
			// lastWave is already reduced to its fraction here, so 0.4 shows as 40.
			percentText = percentText.Replace("[percent]", Mathf.FloorToInt((lastWave % 1) * 100).ToString());
			percentObj.textid = percentText;
			percentObj.PollTextProperties();
		}
        
        // Makes updateScreen skip one more update after the click delay before starting the fill.
        doOneFramePause = true;

		var achievements = Facades<GameFacade>.Instance.getAchievementsCompletedThisWave();
        List<Achievement> consolationachievements = new List<Achievement>();

        // Completed achievements fill the bars first; only when fewer than three were completed
        // are the uncompleted Global and current-level achievements gathered as fillers.
        if (achievements.Count < NUM_ACH_BARS) {
            // We need to set up the consolation achievements
            consolationachievements.AddRange(Facades<AchievementsFacade>.Instance.GetAchievementsByCategory("Global"));
            consolationachievements.AddRange(Facades<AchievementsFacade>.Instance.GetAchievementsByCategory(Facades<GameFacade>.Instance.getCurrentLevelName()));

            // Decrements ii after each removal so the element that slides into that index is
            // checked too.
            for (int ii = 0; ii < consolationachievements.Count; ii++) {
                if (consolationachievements[ii].HasCompleted) {
                    consolationachievements.RemoveAt(ii);
                    ii--;
                }
            }

            // Bubble sort by Progress, highest first; here swapped means a pass made no swap, so
            // the loop repeats until a full pass finds the list in order.
            bool swapped;
            do {
                swapped = true;
                for (int ii = 0; ii < consolationachievements.Count - 1; ii++) {
                    if (consolationachievements[ii].Progress < consolationachievements[ii + 1].Progress) {
                        Achievement swap = consolationachievements[ii];
                        consolationachievements[ii] = consolationachievements[ii + 1];
                        consolationachievements[ii + 1] = swap;
                        swapped = false;
                    }
                }
            } while (!swapped);
        }

		// Each bar takes the next completed achievement, else the most advanced uncompleted one,
		// and bars left with nothing are disabled.
		for (int ii = 0; ii < NUM_ACH_BARS; ii++) {
			if (achievements.Count > 0) {
                achBars[ii].enableDisable(true);
                achBars[ii].displayAchievement(achievements[0]);
                achievements.RemoveAt(0);
            } else if(consolationachievements.Count > 0) {
                achBars[ii].enableDisable(true);
                achBars[ii].displayAchievement(consolationachievements[0]);
                consolationachievements.RemoveAt(0);
			} else {
				achBars[ii].enableDisable(false);
			}
		}
       
        // Ranks are 1-based while medal arrays are 0-based, so rank 3 shows the third medal and
        // rank 0 gives -1, which hides every medal in the row.
        setMedalsVisibility(Facades<GameFacade>.Instance.lastSurvivalRank - 1, ref survivalMedalsVisibilityObjs);
        setMedalsVisibility(Facades<GameFacade>.Instance.lastTimeRank -1, ref timeMedalsVisibilityObjs);
        setMedalsVisibility(Facades<GameFacade>.Instance.lastPickupRank -1, ref pickupMedalsVisibilityObjs);
        setMedalsVisibility(Facades<GameFacade>.Instance.lastOverallRank -1, ref overallMedalsVisibilityObjs);

        clickDelay = CLICK_DELAY;
	}

    /// <summary>
    /// Shows at most the single medal at the given index and hides the rest; an index outside the
    /// array hides them all.
    /// </summary>
    private void setMedalsVisibility(int medalIndexToShow, ref GUIEd_Object[] medalVisibilityObjArray)
    {
        for (int i = 0; i < medalVisibilityObjArray.Length; i++)
            medalVisibilityObjArray[i].isVisible = (i == medalIndexToShow);
    }

	protected override void onHide() {
        Time.timeScale = 1;

        // Swaps the level image back to the black texture while the screen is hidden.
        changeGUIObjectTexture(levelImageObject, BLACK_TEXTURE_RESOURCES_LOCATION);
    }

	protected override void updateScreen() {
		if (clickDelay > 0) {
			// Uses AudioFacade.REAL_DELTA_TIME instead of Time.deltaTime, which is zero while
			// timeScale is 0.
			clickDelay -= AudioFacade.REAL_DELTA_TIME;
			return;
		}

		if (doOneFramePause) {
			doOneFramePause = false;
			return;
		}

		// Fills only while the bar is behind its target and the displayed wave exists; the clamp
		// stops lastWave at currentWave, which ends the fill.
		if (lastWave < currentWave && displayWave <= EnemyWaveManager.Instance.waves.Length) {
			lastWave = Mathf.Clamp(lastWave + AudioFacade.REAL_DELTA_TIME * CLICK_DELAY, 0, currentWave);
			// Reaching a full bar means the wave at displayWave is unlocked, so the percentage
			// text gives way to the unlock message and the flash animation.
			if (lastWave >= 1) {
				if (displayWave > EnemyWaveManager.Instance.waves.Length) {
					percentObj.textid = Facades<LocalisationFacade>.Instance.GetString("Results/AllWavesUnlocked");
					percentObj.PollTextProperties();
				} else {
					string percentText = Facades<LocalisationFacade>.Instance.GetString("Results/WaveUnlocked");
					percentObj.textid = percentText.Replace("[waveNumber]", displayWave.ToString("D2"));
					percentObj.PollTextProperties();
					_screen.GetGUIObject("Background/statArea/levelStatsSectionTint/unlockFlash").OnPlayAnimation(1f);
				}
			} else {
				string percentText = Facades<LocalisationFacade>.Instance.GetString("Results/WaveUnlockedPercent");
				percentText = percentText.Replace("[waveNumber]", displayWave.ToString("D2"));
				percentText = percentText.Replace("[percent]", Mathf.FloorToInt((lastWave % 1) * 100).ToString());
				percentObj.textid = percentText;
				percentObj.PollTextProperties();
			}
		}
	}
}
