using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

//This Wave Manager takes an array of "EnemyWaveProperties" and a List of "PotentialEntryPoint's" and at run time
//converts the EnemyWaveProperties into WaveData, assigns potential entry point to each wave group, and starts the
//waves running [E.G. spawning objects at the appropriate times]
public class EnemyWaveManager : WaveManager
{		
	public string levelName;
	const int MINIMUM_NUMBER_OF_WAVES_BETWEEN_NAMED_ENEMIES = 3;
	const float TIME_BEFORE_NAMED_ENEMY_SPAWNS = 15.0f;
	
	const float DECIMAL_CHANCE_OF_SPAWNING_NAMED_ENEMY = 0.3f;
		
	private float _lastNamedEnemyTime;
	
	private float _repeatWaveTime;
	public float totalWaveTime {
		get { return _repeatWaveTime + currentWaveTime; }
	}
	
	public EnemyWaveDefinition[] waveDefinitions;
	public WaveEntryPoint[] potentialEntryPoints;
	static private EnemyWaveManager _instance;
	static public EnemyWaveManager Instance {
		get {
			if (_instance == null)
				_instance = FindObjectOfType(typeof(EnemyWaveManager)) as EnemyWaveManager;
			return _instance;
		}
	}
	
	int consecutiveWaves = 0;
	
	public float debugPlayerHealthRatio;
	public float debugExpectedPlayerHealthRatio;
	public float namedEnemyTimer = TIME_BEFORE_NAMED_ENEMY_SPAWNS;
	private List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
		
	void Start() {
		isActive = false;
		_instance = this;
		consecutiveWaves = 0;
	}
	
	public void initialise() {
		if(Facades<LevelSettingsFacade>.Instance != null && levelName.Length != 0) {
			if(Facades<GameFacade>.Instance != null) {
				Facades<GameFacade>.Instance.setLevelName(levelName);
			}
			LevelSetting levelSettings = Facades<LevelSettingsFacade>.Instance.getLevelSettings(levelName);
			if(levelSettings == null) {
				Debug.LogWarning("EnemyWaveManager: Level name specified, [" + levelName + "], was not found by LevelSettingsFacade. Unable to set wave definitions from XML.");
			} else {
				// Replaces any inspector-assigned definitions with one per wave from the level
				// settings.
				waveDefinitions = new EnemyWaveDefinition[levelSettings.numberOfWaves];
				for (int i = 0; i < waveDefinitions.Length; i++) {
					WaveSettings waveSettings = levelSettings.getWaveSettings(i);
					waveDefinitions[i] = waveSettings.getWaveDefinition();
				}
			}
		}
		// Sized from waveDefinitions as it stands here, whether the level settings replaced it or
		// the inspector array was kept, so waves and waveDefinitions always have the same length.
		waves = new Wave[waveDefinitions.Length];
	}
	
	void generateWaveFromDefinition(int waveIdx, EnemyWaveDefinition waveDef) {
		// Clamped so an index past the last definition builds the last wave again instead of
		// throwing.
		waveIdx = Mathf.Clamp(waveIdx, 0, waveDefinitions.Length - 1);
		
		waves[waveIdx] = new Wave();
		
		//Assign the correct number of groups to this wave
		List<WaveGroup> waveGroups = new List<WaveGroup>();
		
		float numHealthForWave = waveDef.waveHealthValue;
		int numSubWaves = waveDef.waveSubWaves;
		// Health is split evenly and rounded up, e.g. 100 health over 3 sub waves gives 34 each,
		// so the total can exceed waveHealthValue slightly. Zero sub waves gives no groups at all.
		int healthEachSubWave = Mathf.CeilToInt(numHealthForWave / numSubWaves);
		float durationOfEachSubWave = waveDef.waveSpawnDuration / numSubWaves;
		
		for(int j = 0; j < numSubWaves; j++) {
			//First step, generate the list of available enemy definitions to pick from at random
			List<EnemyDefinition> availableEnemyDefinitions = EnemyManager.Instance.getEnemiesRelativeToLevel(waveDef.waveDifficultyLevel);
			
			//Get the number of groups to have in this wave, but cap at the number of enemy definitions available
			int numGroups = Mathf.Min(waveDef.waveSubGroups, availableEnemyDefinitions.Count);
			
			//Get the amount of time that each sub wave should be spawned for.
			float spawnTimePerGroup = durationOfEachSubWave / numGroups;
			
			for(int i = 0; i < numGroups; i++) {
				WaveGroup newGroup = new WaveGroup();
				
				newGroup.doWaitTillPreviousGroupFinished = false;
				// Groups are spread across the wave duration, e.g. a 30s wave with 3 sub waves and
				// 2 groups starts groups at 0, 5, 10, 15, 20 and 25 seconds.
				newGroup.spawnTimeIndex = j*durationOfEachSubWave + i*spawnTimePerGroup;
				
				EnemyDefinition enemyDef = availableEnemyDefinitions[UnityEngine.Random.Range(0, availableEnemyDefinitions.Count)];
				// Removing the pick keeps each enemy type to one group per sub wave.
				availableEnemyDefinitions.Remove(enemyDef);
				newGroup.spawnDefinition = enemyDef;
				
				// Enough enemies to cover this group's share of health, e.g. 34 health over 2
				// groups with 20 health enemies gives ceil(0.85) = 1.
				newGroup.numToSpawn = Mathf.CeilToInt(((float)healthEachSubWave / numGroups / enemyDef.health));
				// Each group gets its own copy of the array, so changing one group's entry points
				// leaves the others alone.
				newGroup.potentialEntryPoints = potentialEntryPoints.Clone() as WaveEntryPoint[];
				newGroup.waveEntry = EEntryType.ALL_IN_ONE_RANDOM;
				
				waveGroups.Add(newGroup);
			}
		}
		
		waves[waveIdx].waveGroups = waveGroups.ToArray();
	}
	
	private int currentWaveDifficulty = -1;
	public float killHeight = -10.0f;
	
	protected override void Update() {
		if(!isActive) {
			return;
		}

		// True once the last wave is running; the level then loops that wave instead of ending.
		bool atEndOfLevel = waves != null && waves.Length > 0 && currentWaveIdx >= (waves.Length - 1);

		bool haveRanAllWavesThroughOnce = false;
		if (atEndOfLevel) {
			Wave w = waves[waves.Length - 1];
			// The last wave counts as finished once every group has been started.
			haveRanAllWavesThroughOnce = w.currentGroupIdx >= w.waveGroups.Length;
		}
		if (haveRanAllWavesThroughOnce)
		{
			_repeatWaveTime += currentWaveTime;
			currentWaveTime = 0;
			currentWaveClearTime = WAVE_CLEAR_TIME; //Delay before looping through again this number of seconds.

			//Reset this wave
			waves[currentWaveIdx] = null;
			StartCoroutine(prePopulateCache(null));
		}
		
		base.Update();
		
		//Named Enemies!
		if(Facades<GameFacade>.Instance == null || namedEnemyTimer <= 0 || Facades<GameFacade>.Instance.numberOfWavesBeforeNamedEnemyPossible > 0)
			return;
		
		//Checking to see if we should spawn a named boss, which is whenever the player hasn't taken damage for a while.
		if(PlayerController.Instance == null || PlayerController.Instance.IsDead || !isActive) {
			return;
		}
		float ratioTime = 0.0f;
		if( currentWaveDifficulty <= 0 || currentWaveIdx < 5 ) {
			return;
		}
		
		// Fraction of the spawn duration elapsed, e.g. 12s into a 30s wave gives 0.4; the first
		// 20% is ignored and the rest rescaled so 0.4 becomes 0.2.
		ratioTime = currentWaveTime / waveDefinitions[currentWaveIdx].waveSpawnDuration;
		if (ratioTime <= 0.2f ) {
			return;
		}
		
		ratioTime = Mathf.Clamp01(ratioTime - 0.2f);
		
		//IF in the first 20% of a wave, don't do anything.
		
		float expectedHealthRatio = 1.0f;
		// Higher cases let the expected health fall faster, so the player need only stay above a
		// lower bar; any difficulty above 3, including the last wave's 9999999, expects health to
		// drop linearly to 0.
		switch( currentWaveDifficulty ) {
			default:
				expectedHealthRatio -= 1f*ratioTime;
			break;
			case 1:
				expectedHealthRatio -= 0.1f*ratioTime;
			break;
			case 2:
				// Uses the 0.3 constant as a health slope, e.g. at ratio 0.5 expected health is
				// 0.85.
				expectedHealthRatio -= ( DECIMAL_CHANCE_OF_SPAWNING_NAMED_ENEMY * ratioTime );
			break;
			case 3:
				expectedHealthRatio -= 0.6f*ratioTime;
			break;
		}
		
		float playerHealthRatio = (float)PlayerController.Instance.currentHealth / PlayerController.Instance.startingHealth;
		debugPlayerHealthRatio = playerHealthRatio;
		debugExpectedPlayerHealthRatio = expectedHealthRatio;
		
		// On the last wave the timer always runs down, whatever the player's health.
		if(playerHealthRatio > expectedHealthRatio || atEndOfLevel) {//Start to tick down timer
			namedEnemyTimer -= Time.deltaTime;
		}
		
		// The timer is reset by SpawnNamedEnemy only on the last wave; elsewhere the wave
		// countdown set there stops further spawns this wave.
		if(namedEnemyTimer <= 0) {//Spawn "Brain 2"
			SpawnNamedEnemy(EnemyManager.Instance.getNamedEnemy());
		}
	}
		
	public void SpawnNamedEnemy(string namedEnemyName) {
		SpawnNamedEnemy( EnemyManager.Instance.getNamedEnemy(namedEnemyName) );
	}
	
	public void SpawnNamedEnemy(NamedEnemyDefinition namedEnemyDef) {
		if(!Application.isPlaying) {
			Debug.Log("EnemyWaveManager: Unable to spawn. The game is not running.");
			return;
		}
		if(namedEnemyDef == null) {
			Debug.Log("EnemyWaveManager: Unable to spawn. Named enemy does not exist!");
			return;
		}
		
		// Assumes the first entry point is player relative; readiness is ignored so a cooling point
		// can still be used.
		PlayerRelativeEntryPoint entryPoint = potentialEntryPoints[0] as PlayerRelativeEntryPoint;
		
		spawnPoints.Clear();
		entryPoint.getValidSpawnPoints(ref spawnPoints, false);
		if(spawnPoints.Count == 0) {
			Debug.Log("EnemyWaveManager: Unable to spawn. No spawn point is in range of the player.");
			return;
		}
		SpawnPoint sp = spawnPoints[UnityEngine.Random.Range(0,spawnPoints.Count)];			
		
		GameObject brain = namedEnemyDef.createNamedEnemy(sp.spawnTransform.position, sp.spawnTransform.rotation);
		objectsSpawned.Add( brain );
		// On the last wave named enemies stay possible and each repeat comes sooner: 15s, then
		// 13.5s, 12.15s and so on.
		if(waves != null && waves.Length > 0 && currentWaveIdx >= (waves.Length - 1)) {
			Facades<GameFacade>.Instance.numberOfWavesBeforeNamedEnemyPossible = 0;
			
			//Reduce the time between named enemy spawns, so that you can't run away from a named enemy so easily.
			if(_lastNamedEnemyTime == 0) {
				_lastNamedEnemyTime = TIME_BEFORE_NAMED_ENEMY_SPAWNS;
			} else {
				_lastNamedEnemyTime *= 0.9f;
			}
			namedEnemyTimer = _lastNamedEnemyTime;
		} else {
			Facades<GameFacade>.Instance.numberOfWavesBeforeNamedEnemyPossible = MINIMUM_NUMBER_OF_WAVES_BETWEEN_NAMED_ENEMIES;
		}
	}
	
	protected override void endOfWave() {
		if(Facades<GameFacade>.Instance != null) {
			//Make sure arrays are assigned before trying to clean stuff up.
			currentWave = waves[currentWaveIdx];
			//End the current wave via the game facade after cleaning up.
			reset();
			Facades<GameFacade>.Instance.endLevel(false);
		} else {
			base.endOfWave();
		}
	}
	
	public void startNextWave() {
		consecutiveWaves++;
		hasInformedHudOfWin = false;
		
		// Every fourth call drops the prefab caches and forces the current wave to be rebuilt.
		if(consecutiveWaves > 3) {
			EnemyManager.Instance.clearPrefabs();
			waves[currentWaveIdx] = null;
			consecutiveWaves = 0;
		}
		
		// The wave starts only after its prefabs are cached, via startCachedWave.
		StartCoroutine(prePopulateCache(startCachedWave));
	}
	
	public IEnumerator prePopulateCache(DeepThoughtBehaviour.ReturnFunction onComplete) {
		// A wave already built is reused without regenerating or recaching.
		if(waves[currentWaveIdx] == null) {
			generateWaveFromDefinition(currentWaveIdx, waveDefinitions[currentWaveIdx]);
			yield return new WaitForEndOfFrame();
			
			List<PrepopulateCache> objectsToCache = new List<PrepopulateCache>();
		
			// Merges groups sharing a prefab so each prefab is cached once with the summed count.
			foreach(WaveGroup wG in waves[currentWaveIdx].waveGroups) {
				wG.spawnPrefab = wG.spawnDefinition.enemyPrefab;
				bool isAlreadyListed = false;
				for(int i = 0; i < objectsToCache.Count; i++) {
					if(objectsToCache[i].objectToPrepopulate == wG.spawnPrefab) {
						objectsToCache[i].numToPrepopulate += wG.numToSpawn;
						isAlreadyListed = true;
						break;
					}
				}
				if(!isAlreadyListed) {
					PrepopulateCache newPrepopulate = new PrepopulateCache();
					newPrepopulate.objectToPrepopulate = wG.spawnPrefab;
					newPrepopulate.numToPrepopulate = wG.numToSpawn;
					newPrepopulate.enemyDefinition = wG.spawnDefinition;
					objectsToCache.Add(newPrepopulate);
				}
				yield return new WaitForEndOfFrame();
			}
			
			foreach(PrepopulateCache prePop in objectsToCache) {
				// Cache size is capped at 13 per prefab whatever the wave needs.
				yield return StartCoroutine(PrefabSpawner.PrePopulateCache(this, prePop.objectToPrepopulate, Mathf.Min(prePop.numToPrepopulate, MAX_ENEMY_CAP)));
				Debug.Log("IEnumerator: Prepopulated [" + Mathf.Min(prePop.numToPrepopulate, MAX_ENEMY_CAP) + "] enemies of type [" + prePop.objectToPrepopulate.name + "]");
				yield return new WaitForEndOfFrame();
				// Needs every enemy definition to have a primaryRangedAttack.
				yield return StartCoroutine(RangedAttack.prepopulateProjectiles(this, prePop.enemyDefinition.primaryRangedAttack, 1, prePop.enemyDefinition.primaryRangedAttack.rateOfFire));
			}
		}
		if(onComplete != null) {
			onComplete();
		}
	}
	
	public void startCachedWave() {
		currentWave = waves[currentWaveIdx];
		reset();
		// The wave's time starts again here, not in reset, so endLevel still reads the time of the
		// wave that reset ended.
		currentWaveTime = 0;
		_repeatWaveTime = 0;
		
		//Set the number of enemies to kill this wave
		totalNumber = 0;
		for(int j = 0; j < currentWave.waveGroups.Length; j++) {
			totalNumber += currentWave.waveGroups[j].numToSpawn;
		}
		// Objects left from named spawns and extra dead spawns also count towards the kill total.
		totalNumber += objectsSpawned.Count + additionalSpawnsDead;
		numUnspawned = totalNumber;
		numSpawnedAlive = 0;
		numSpawnedDead = 0;
		//Start the wave again.
	    isActive = true;
		
		// The last wave gets a huge difficulty so named enemy checks fall through to the default
		// case.
		currentWaveDifficulty = -100;
		if( currentWaveIdx >= (waveDefinitions.Length - 1) ) {//Last Level
			currentWaveDifficulty = 9999999;
		} else {
			currentWaveDifficulty = Facades<PlayerDataFacade>.Instance.difficultyLevel(waveDefinitions[currentWaveIdx].waveSetting.powerLevel);
		}
		
		namedEnemyTimer = TIME_BEFORE_NAMED_ENEMY_SPAWNS;
		// Counts down toward the next named enemy being allowed; it can go below zero.
		Facades<GameFacade>.Instance.numberOfWavesBeforeNamedEnemyPossible--;//Lower it
		// Zero makes the first last-wave named spawn start from the full 15s gap.
		_lastNamedEnemyTime = 0;
	}
	
	public void reset() {
		additionalSpawnsDead = 0;
		currentWaveClearTime = WAVE_CLEAR_TIME; //Delay before looping through again this number of seconds.
		
		foreach(WaveEntryPoint wp in GetAllEntryPointsUsedSoFarThisWave()) {
			wp.spawnQueue.Clear();
			wp.destroyAllSpawnedObjects();
		}
		
			
		// Backwards so RemoveAt does not skip items; actors die quietly, everything else is just
		// destroyed.
		for(int i = objectsSpawned.Count - 1; i >= 0; i--) {
				Actor brain = objectsSpawned[i].GetComponent<Actor>();
				if(brain != null) {
					brain.dieQuietly();
	            } else {
	            	PrefabSpawner.Destroy( objectsSpawned[i] );
	            }
            //do not detonate
            objectsSpawned.RemoveAt(i);
		}
		
		//Reset the waves
		foreach(Wave w in waves) {
			if(w != null) {
				w.currentGroupIdx = 0;
			}
		}
		
		// Leaves the manager idle until startCachedWave sets isActive again.
		isActive = false;
	}	
}
