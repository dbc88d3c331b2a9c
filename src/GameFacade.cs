/*
 * Runs one wave of a level and scores it. After the INITIALISE message it registers itself, reads
 * the build switches and subscribes to achievement notifications. startLevel resets the player,
 * starts the wave either through a scene's LevelStarter or directly through EnemyWaveManager, and
 * clears the per-wave counters. endLevel then stops play, turns time, health or kills, and pickups
 * into ranks from the threshold tables, averages them, updates statistics, currency and the save,
 * and follows a flow link. setLevelName and setWaveNumber feed the wave index and the statistic
 * keys, so they are set before startLevel.
 */
using UnityEngine;
using DeepThought;
using System;
using System.Collections.Generic;


[ObjectFactory("GameFacade")]
public class GameFacade : Neuron {
	
	public static bool DO_ENABLE_ADS = false;
	
	public static bool DO_ENABLE_ANALYTICS = false;
	
	public static bool DO_ENABLE_SIGN_IN = false;
	
	public static bool DO_ENABLE_INVITES = false;
	
	public static bool DO_ENABLE_UPGRADES = false;
	
	public static bool IS_DEMO_MODE = false;
	
	private string _currentLevelName;
	
	/// <summary>
	/// One-based. startLevel subtracts 1 to get the wave index, and endLevel formats it as a
	/// two-digit statistic key, so wave 3 becomes "wave03".
	/// </summary>
	private int _currentWaveNumber = 1;
	
	public int lastSurvivalRank = 0;
	
	public int lastTimeRank = 0;

	public int lastPickupRank = 0;
	
	public int lastOverallRank = 0;
	
	public int numberOfWavesBeforeNamedEnemyPossible = 1;
	
	public float lastProgress = 0f;
	
	private PlayerController playerScript;
	
	private Vector3 lastUsedPlayerSpawnPosition;
	
	private GUIScreenDock notificationScreenDock;

    private bool isInGame;

    private int pickupsCollected;

    public int currentWaveNumber { get { return _currentWaveNumber; } }

    /// <summary>
    /// True once the current index reaches the last wave entry; with 5 waves, index 4 counts as
    /// infinite.
    /// </summary>
    public bool IsInfiniteWave
    {
        get
        {
            if (EnemyWaveManager.Instance == null)
            {
                return false;
            }

            return EnemyWaveManager.Instance.currentWaveIdx >= EnemyWaveManager.Instance.waves.Length - 1;
        }
    }
	
	private List<Achievement> achievementsCompletedThisWave;
	
	/// <summary>
	/// Health ratios from best to worst. The first threshold at or below the ratio sets the rank.
	/// </summary>
	private static float[] healthRankThresholds = new float[] {
		0.75f,
		0.50f,
		0.25f,
		0.0001f
	};
	
	/// <summary>
	/// Finish times in seconds. The first threshold above the finish time sets the rank, and the
	/// two very large entries mean any finish of 110 seconds or more lands on the third entry.
	/// </summary>
	private static float[] timeRankThresholds = new float[] {
		90f,
		110f,
		100000000.0f,
		100000000.0f
	};
	
	private static float[] infiniteWaveTimeRankThresholds = new float[] {
		60f,
		120f,
		160f,
		100000000.0f
	};
	
	/// <summary>
	/// Kill counts from best to worst, compared with a strict greater-than.
	/// </summary>
	private static int[] infiniteWaveKillRankThresholds = new int[] {
		500,
		250,
		100,
		1
	};

	/// <summary>
	/// Pickup counts. Zero pickups still meets the last entry, so a scored wave always gets at
	/// least the lowest pickup rank.
	/// </summary>
	private static int[] pickupRankThresholds = new int[] {
		3,
		2,
		1,
		0		
	};
	
	public GameFacade (Neuron parent, CreationParameters parameters) : base(parent, parameters){
	}
	
	
	public override void onMessage (Neuron messageItem, Neuron resultItem)
	{
		base.onMessage (messageItem, resultItem);
		
		string messageName = messageItem.getName();
		
		switch (messageName)
		{
		case INITIALISE_STRING:
			
			intialise();
			
			break;
			
		// The achievement text is expected as "category.name" with at least one dot. The part
		// after the first dot is the name and the part before it is the category.
		case "onAchievementComplete":
				
			Neuron node = messageItem.getNeuron("achievementName");
			string[] splitString = node.Text.Split('.');
			achievementComplete(splitString[1], splitString[0]);
			
			break;
		}
	}
	
	/// <summary>
	/// Must run before startLevel, because the list of achievements for the wave is created here.
	/// </summary>
	private void intialise()
	{
        Facades<GameFacade>.Register(this);
		// The build's switches are settings of this node in the brain config.
		DO_ENABLE_SIGN_IN = getBoolean("DO_ENABLE_SIGN_IN");
		DO_ENABLE_UPGRADES = getBoolean("DO_ENABLE_UPGRADES");
		IS_DEMO_MODE = getBoolean("IS_DEMO_MODE");
		Facades<AchievementsFacade>.Instance.RegisterNotificationObject(this);
		achievementsCompletedThisWave = new List<Achievement>();
	}
	
	public void startLevel()
	{
	    if (EnemyWaveManager.Instance == null)
	    {
	        if (Debug.isDebugBuild) { Debug.LogWarning("GameFacade: Unable to find enemy wave manager GameObject. Cannot start level."); }
	        return; 
	    }
	    
        // Converts the one-based wave number into EnemyWaveManager's zero-based index before
        // anything starts the wave.
        EnemyWaveManager.Instance.currentWaveIdx = _currentWaveNumber - 1;
        
	    if (findPlayer())
	    {
	        playerScript.enabled = true;
	        // Vector3.zero is read as "no saved spawn". A real position is recorded only when a
	        // LevelStarter handled an earlier start.
	        if (lastUsedPlayerSpawnPosition != Vector3.zero) { playerScript.gameObject.transform.position = lastUsedPlayerSpawnPosition; }
            playerScript.gameObject.SetActiveRecursively(true);
            playerScript.init();
	        ArmourDefinition.addHeroIndicator(playerScript.gameObject);
	        playerScript.AutoFire = false;
	        
	        playerScript.resetHealth();
	        playerScript.setCanFire(true);
	        playerScript.setCanMelee(true);
	        playerScript.setCanMove(true);
	        
	        playerScript.clearAllSpecialEffects();
        }
	
	    ScreenManagerHUD.waveStart();
		
		LevelStarter levelStartScript = GameObject.FindObjectOfType(typeof(LevelStarter)) as LevelStarter;
		
		// With no LevelStarter in the scene, the wave and the ally are started here. With one, its
		// player start is remembered and it does the starting.
		if(levelStartScript == null)
		{
			LevelSetting settings = Facades<LevelSettingsFacade>.Instance.getLevelSettings( Facades<GameFacade>.Instance.getCurrentLevelName() );
			
			EnemyWaveManager.Instance.startNextWave();

			GameObject allyInstance = AllyManager.Instance.getAllyInstance();

			// The ally is spawned when there is none or it is inactive, and is then fetched again
			// so init below sees the new instance.
			if ((allyInstance == null || !allyInstance.active))
			{
				Facades<PlayerDataFacade>.Instance.spawnPlayerAlly();
                allyInstance = AllyManager.Instance.getAllyInstance();
            }

            // NOTE: the instance  may exist before the scene has been loaded (this is when the sqawn is called above), so the virtual method init is wont be called unless we do it here.
			// in LevelStarter this is handled deeper in the startLevel call chain.

            PlayerAlly ally = allyInstance.GetComponent<PlayerAlly>();

            if (ally != null)
            {
                ally.init();
            }

            if (IsInfiniteWave)
            {
                Facades<AudioFacade>.Instance.playNewMusicClip(ResourceLoader.Instance.infiniteBrainAttackMusic, true, 2f, true);
            }
		}
		else
		{
			lastUsedPlayerSpawnPosition = levelStartScript.playerStart.transform.position;
			levelStartScript.startLevel();
		}
		
		// Runs after either start path, so only the main ally remains and allies begin at their
		// reset positions.
		AllyManager.Instance.despawnAllAlliesExceptMainAlly();
		AllyManager.Instance.resetAllyPositions();
		
		if(CameraFollowScript.CurrentCamera != null){
			CameraFollowScript follow = CameraFollowScript.CurrentCamera.gameObject.GetComponent<CameraFollowScript>();
			if(follow != null){
				follow.clampToPosition();
			}
		}
		
		// Per-wave counters are reset so endLevel ranks only what happens in this wave.
		achievementsCompletedThisWave.Clear();

	    pickupsCollected = 0;
        isInGame = true;

        TrackingFacade trackingFacade = Facades<TrackingFacade>.Instance;
        trackingFacade.setMetricData("wave", _currentWaveNumber.ToString());
	    trackingFacade.setMetricData("level", Facades<PlayerDataFacade>.Instance.getRankKeyForLevel(Facades<PlayerDataFacade>.Instance.coreLevel));
        trackingFacade.LogCustomMetric("StartLevel");
	}
	
	/// <summary>
	/// Achievements are queued and recorded only once loading has finished and the flow is at the
	/// HUD. The popup dock is looked up once and cached, and if it cannot be found the achievement
	/// is neither shown nor added to the wave list.
	/// </summary>
	private void achievementComplete(string achievementName, string category)
	{
        if (DeepThoughtBehaviour.IsLoadFinished && Facades<FlowFacade>.Instance.CurrentLocation == "HUD")
        {
            if (notificationScreenDock == null)
            {
                notificationScreenDock = Facades<GUILayoutFacade>.Instance.GetDock("NotificationPopUp");
                if (notificationScreenDock == null) { return; }
            }
            
            ScreenManagerNotificationPopUp.queueNewAchievementNotification( achievementName, category );
            notificationScreenDock.active = true;
            achievementsCompletedThisWave.Add( Facades<AchievementsFacade>.Instance.GetAchievementByKey(category + "." + achievementName) );
        }
	}

    /// <summary>
    /// Uses the same cached dock lookup as achievements but has no HUD check, so it can queue from
    /// any screen.
    /// </summary>
    public void displayItemNotification(string itemGained)
    {
        if (notificationScreenDock == null)
        {
            notificationScreenDock = Facades<GUILayoutFacade>.Instance.GetDock("NotificationPopUp");
            if (notificationScreenDock == null) { return; }
        }

        ScreenManagerNotificationPopUp.queueNewItemNotification(itemGained);
        notificationScreenDock.active = true;
    }
	
	public void pickupCollected()
	{
		++pickupsCollected;
		Facades<StatisticsFacade>.Instance.modifyStat(_currentLevelName, "pickupsCollected", 1f);
		Facades<StatisticsFacade>.Instance.modifyStat("Global", "pickupsCollected", 1f);
	}
	
	/// <summary>
	/// Returns a copy, so callers can read or change the list without touching the wave's record.
	/// </summary>
	public List<Achievement> getAchievementsCompletedThisWave()
	{
		return new List<Achievement>(achievementsCompletedThisWave);	
	}
	
	/// <summary>
	/// Caches the first PlayerController found, and later calls reuse it without searching again.
	/// </summary>
	private bool findPlayer()
	{
        if (playerScript != null)
        {
            return true;
        }
        
        playerScript = GameObject.FindObjectOfType(typeof(PlayerController)) as PlayerController;
		return playerScript != null;
	}
	
	public void endLevel(bool didDie)
	{
		if (EnemyWaveManager.Instance == null || findPlayer() == false)
        {
            if (Debug.isDebugBuild) { Debug.LogWarning("GameFacade: Unable to find " + (EnemyWaveManager.Instance == null ? "enemy wave manager" : "player") + " GameObject. Cannot end level."); }
            return;
        }
        
        if (didDie)
        {
            EnemyWaveManager.Instance.reset();
        }
        
        bool isInfiniteWave = EnemyWaveManager.Instance.currentWaveIdx >= EnemyWaveManager.Instance.waves.Length - 1;

		Debug.Log("GameFacade: Is infinite wave [" + isInfiniteWave + "]");

        if (PlayerController.Instance != null && PlayerController.Instance.gameObject.activeInHierarchy)
        {
            PlayerController.Instance.setCanMove(false);
            PlayerController.Instance.setCanFire(false);
        }
		
		Turret[] allTurrets = GameObject.FindObjectsOfType(typeof(Turret)) as Turret[];
		if(allTurrets != null)
		{
			for(int i = allTurrets.Length - 1; i >= 0; --i)
			{
				allTurrets[i].dieQuietly();
			}
		}
		
        // On a win, rank = 4 - i for the first time threshold above currentWaveTime; 95 s hits 110
        // at i=1, giving 3. On a death in the infinite wave, rank = i + 1 against totalWaveTime,
        // so longer survival scores higher: 130 s hits 160 at i=2, giving 3. Any other death
        // leaves 0.
        lastTimeRank = 0;
        if (didDie == false)
		{
		    for (int i = 0; i < timeRankThresholds.Length; ++i)
		    {
		        if (timeRankThresholds[i] > EnemyWaveManager.Instance.currentWaveTime)
		        {
		            lastTimeRank += timeRankThresholds.Length - i;
		            break;
		        }
		    }
		    
		    Debug.Log("GameFacade: Speed rank acheieved [" + lastTimeRank + "]. Finish time [" + EnemyWaveManager.Instance.currentWaveTime + "]");
		}
		else if (isInfiniteWave)
		{
            for (int i = 0; i < infiniteWaveTimeRankThresholds.Length; ++i)
            {
                if (infiniteWaveTimeRankThresholds[i] > EnemyWaveManager.Instance.totalWaveTime)
                {
                    lastTimeRank = i + 1;
                    break;
                }
            }
		    if (Debug.isDebugBuild)
		    {
		        Debug.Log("GameFacade: Speed rank acheieved [" + lastTimeRank + "]. Finish time [" + EnemyWaveManager.Instance.totalWaveTime + "]");
		    }
		}
		
        // On a win the health ratio is ranked: 0.6 first meets 0.50 at i=1, giving 3. On a death
        // in the infinite wave kills are ranked instead: 300 kills first exceeds 250 at i=1,
        // giving 3.
        lastSurvivalRank = 0;
        if (didDie == false)
		{
		    float pcnt = Mathf.Clamp01( ((float)playerScript.currentHealth) / playerScript.startingHealth );
		    for (int i = 0; i < healthRankThresholds.Length; ++i)
		    {
		        if (healthRankThresholds[i] <= pcnt)
		        {
		            lastSurvivalRank += healthRankThresholds.Length - i;
		            break;
		        }
		    }
		    
            if (Debug.isDebugBuild) { Debug.Log("GameFacade: Survival rank acheieved [" + lastSurvivalRank + "]. Health ratio [" + pcnt + "]"); }
            
			playerScript.enabled = false;
        }
		else if (isInfiniteWave == true)
		{
            for (int i = 0; i < infiniteWaveKillRankThresholds.Length; ++i)
            {
                if (EnemyWaveManager.Instance.numSpawnedDead > infiniteWaveKillRankThresholds[i])
                {
                    lastSurvivalRank = infiniteWaveKillRankThresholds.Length - i;
                    break;
                }
            }
		    
		    Debug.Log("GameFacade: Survival (kill) rank acheieved [" + lastSurvivalRank + "]. Num kills [" + EnemyWaveManager.Instance.numSpawnedDead + "]");
		}

        // Scored on a win or in the infinite wave; 2 pickups first meet 2 at i=1, giving 3.
        lastPickupRank = 0;
        if (didDie == false || isInfiniteWave == true)
        {
            for (int i = 0; i < pickupRankThresholds.Length; ++i)
            {
                if (pickupRankThresholds[i] <= pickupsCollected)
                {
                    lastPickupRank += pickupRankThresholds.Length - i;
                    break;
                }
            }
            if (Debug.isDebugBuild) { Debug.Log("GameFacade: Pickup rank acheieved [" + lastPickupRank + "]. Pickups collected [" + pickupsCollected + "]"); }
        }

        // Each rank is clamped to 0..4 and then lowered by 1, so the final range is -1..3 and an
        // unscored category becomes -1.
        lastTimeRank = Mathf.Clamp(lastTimeRank, 0, timeRankThresholds.Length) - 1;
        lastSurvivalRank = Mathf.Clamp(lastSurvivalRank, 0, healthRankThresholds.Length) - 1;
        lastPickupRank = Mathf.Clamp(lastPickupRank, 0, pickupRankThresholds.Length) - 1;
        
        // Floor of the mean of the three ranks: 2, 2 and 3 give 7/3, which becomes 2. A death
        // outside the infinite wave gives -1, -1 and -1, so -1.
        lastOverallRank = Mathf.FloorToInt( (lastTimeRank + lastSurvivalRank + lastPickupRank) / 3f);
        
        if (Debug.isDebugBuild) { Debug.Log("GameFacade: Overall rank acheieved [" + lastOverallRank + "]"); }
        
		// Set the wave rank...
		if (Facades<StatisticsFacade>.Instance != null)
		{
			Facades<StatisticsFacade>.Instance.modifyStat(_currentLevelName, "wave" + _currentWaveNumber.ToString("D2"), lastOverallRank);
		}
		else
		{
		    if (Debug.isDebugBuild) { Debug.Log("GameFacade: Statistics facade was null. Cannot set wave rank."); }
		}
		
		// Read before progress is changed below, so lastProgress holds the level's progress from
		// before this wave.
		lastProgress = Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer(_currentLevelName, "progress").StatValue;
		
		// Rewards are given on a win, or on a death in the infinite wave after an adjusted time
		// rank above 1. That means totalWaveTime was at least 120 seconds: at exactly 120 the
		// first threshold above it is 160, giving raw 3 and adjusted 2.
		if (didDie == false || (isInfiniteWave == true && lastTimeRank > 1))
		{
            Facades<StatisticsFacade>.Instance.modifyStat(
                _currentLevelName,
                "progress",
                Facades<LevelSettingsFacade>.Instance.getWaveSettings(_currentLevelName, _currentWaveNumber - 1).completionValue);

            // Currency is 8 plus the overall rank plus floor of the fraction of waves reached
            // times 6. At index 2 of 5 waves, 0.6 * 6 = 3.6 gives 3, and with overall rank 2 the
            // total is 13.
            float percWavesCompleted = ((float)EnemyWaveManager.Instance.currentWaveIdx + 1) / EnemyWaveManager.Instance.waves.Length;

			int currency = 8;
			currency += lastOverallRank;
			currency += Mathf.FloorToInt(percWavesCompleted * 6f);
			
			Facades<PlayerDataFacade>.Instance.changeCurrency(currency);       
        }

        Facades<BrainUserAccountFacade>.Instance.SaveGame();

        Facades<TrackingFacade>.Instance.LogCustomMetric("EndLevel");
        
        Facades<TrackingFacade>.Instance.setMetricData("rank", lastOverallRank.ToString());
        
        Facades<TrackingFacade>.Instance.LogCustomMetric("Wave" + _currentWaveNumber.ToString("D2"));

        isInGame = false;
        

        // In demo mode gameEnded is not called at all and the flow always goes to EndOfWave.
        if(!IS_DEMO_MODE && ScreenManagerLeadAwayScreen.Instance.gameEnded(!didDie))
        {
            Facades<FlowFacade>.Instance.FollowLink("LeadAwayScreen");
        }
        else
        {
            Facades<FlowFacade>.Instance.FollowLink("EndOfWave");

        }
	}
	
	public void setLevelName(string levelName)
	{
		_currentLevelName = levelName;
	}
	
	public string getCurrentLevelName()
	{
		return _currentLevelName;
	}
	
	public int getCurrentLevelNumber()
	{
		return Facades<LevelSettingsFacade>.Instance.getLevelNumber(_currentLevelName);
	}
	
	public void setWaveNumber(int waveNumber)
	{
		_currentWaveNumber = waveNumber;
	}
	
	public int getCurrentWaveNumber()
	{
		return  _currentWaveNumber;
	}
}
