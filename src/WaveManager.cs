using UnityEngine;
using System.Collections.Generic;


public class WaveManager : MonoBehaviour
{
	protected const float WAVE_CLEAR_TIME = 2.0f;
	/// <summary>
	/// No new group is released while this many or more enemies are alive, and the wave timer also
	/// pauses.
	/// </summary>
	protected const int MAX_ENEMY_CAP = 13;
	
	public Wave[] waves;
	public int currentWaveIdx = 0;
	public float currentWaveTime = 0.0f;
 	public int additionalSpawnsDead = 0;
	public int totalNumber = 0;
	public int numSpawnedAlive = 0;
	public int numSpawnedDead = 0;
	/// <summary>
	/// These counters are recomputed every frame for the HUD.
	/// </summary>
	public int numUnspawned = 0; 
	
	protected bool hasInformedHudOfWin = false;
	[System.NonSerialized]
	public List<GameObject> objectsSpawned = new List<GameObject>();
	protected Wave currentWave;

	protected float currentWaveClearTime = WAVE_CLEAR_TIME;
	
	public bool isActive = true;
	
	
	private int getNumUnspawnedObjects() {
		// No waves at all, nothing else here
		if ((waves.Length == 0) || (currentWaveIdx >= waves.Length))
		{
			return 0;
		}
		
		// Group numToSpawn are easy, because they haven't spawned a single one yet,
		// but the attack waves are tricky at the moment,
		// Can be spawning across multiple EPs
		int count = 0;
		for (int i = 0; i < currentWave.waveGroups.Length; i++)
		{
			// Counts groups whose index is currentGroupIdx or later; earlier groups are already
			// queued at entry points.
			if (i > currentWave.currentGroupIdx - 1)
			{
				count += currentWave.waveGroups[i].numToSpawn;
			}
		}
		
		// iterate over all EPs for remaining spawnQueues
		foreach (WaveEntryPoint curEntryPoint in GetAllEntryPointsUsedSoFarThisWave())
		{
			count += curEntryPoint.spawnQueue.Count;
		}

		return count;
	}
	
	private int getNumSpawnedAlive() {
		// No waves at all, nothing else here
		if ((waves.Length == 0) || (currentWaveIdx >= waves.Length))
		{
			return 0;
		}
		
		int count = 0;
		// iterate over all EPs		
		foreach (WaveEntryPoint curEntryPoint in GetAllEntryPointsUsedSoFarThisWave())
		{
			count += curEntryPoint.NumSpawnedObjects;
		}
		count += objectsSpawned.Count;
		return count;
	}
	
	/// <summary>
	/// Entry points of released groups, each listed once even if several groups share it, so queues
	/// are not counted twice.
	/// </summary>
	protected List<WaveEntryPoint> GetAllEntryPointsUsedSoFarThisWave()
	{
		List<WaveEntryPoint> entryPointList = new List<WaveEntryPoint>();
		if (currentWave != null)
		{
			for (int i = 0; i < currentWave.waveGroups.Length; i++)
			{
				if (i <= currentWave.currentGroupIdx - 1)
				{
					foreach (WaveEntryPoint curEntryPoint in currentWave.waveGroups[i].potentialEntryPoints)
					{
						if (! entryPointList.Contains(curEntryPoint))
						{
							entryPointList.Add(curEntryPoint);
						}
					}
				}
			}
		}
		return entryPointList;
	}
	
	private int getNumSpawnedDead() {
		// No waves at all, nothing else here
		if ((waves.Length == 0) || (currentWaveIdx >= waves.Length))
		{
			return 0;
		}

		// iterate over all EPs
		int count = 0;
		foreach (WaveEntryPoint curEntryPoint in GetAllEntryPointsUsedSoFarThisWave())
		{
			count += curEntryPoint.NumSpawnedDeadOrDisabled;
		}
		count += additionalSpawnsDead;
		return count;
	}
	
	protected virtual void Update() {
		
		if (!isActive)
			return;
		
		if (waves == null || currentWaveIdx >= waves.Length)
			return;
		currentWave = waves[currentWaveIdx];


		// handle cleanup for stuff that might be destroyed/disabled outside the WaveManager
		for (int i = objectsSpawned.Count - 1; i >= 0; i--)
		{
			// Objects destroyed or disabled elsewhere are counted as dead and dropped from the
			// managed list.
			if ((objectsSpawned[i] == null) || (! objectsSpawned[i].active))
			{
				additionalSpawnsDead++;
				objectsSpawned.RemoveAt(i);
			}
		}


		// update info for HUD
		totalNumber = 0;
		for (int i = 0; i < currentWave.waveGroups.Length; i++) {
			totalNumber += currentWave.waveGroups[i].numToSpawn;
		}
		// Additional objects count toward the wave total, alive or dead.
		totalNumber += objectsSpawned.Count + additionalSpawnsDead;
		
		numUnspawned = getNumUnspawnedObjects();
		numSpawnedAlive = getNumSpawnedAlive();
		numSpawnedDead = getNumSpawnedDead();
		
		// if we have more enemies than we can handle, don't spawn anyone else at all
		if (numSpawnedAlive >= MAX_ENEMY_CAP)
		{
			return;
		}
		
		// Time advances only below the cap, so spawn times are measured in uncapped time.
		currentWaveTime += Time.deltaTime;
		
		if(currentWave.currentGroupIdx >= currentWave.waveGroups.Length) {
			// See if we're done with the wave
			checkForEndOfWave();
			return;
		}
		
		WaveGroup curGroup = currentWave.waveGroups[currentWave.currentGroupIdx];
		
		// Group 0 has no previous group and never waits.
		if(currentWave.currentGroupIdx > 0 && curGroup.doWaitTillPreviousGroupFinished) {
			// Check all my entry points
			foreach(WaveEntryPoint curEP in currentWave.waveGroups[(currentWave.currentGroupIdx-1)].potentialEntryPoints) {
				if(!curEP.AreAllSpawnedObjectsDeadOrDisabled)
				   return;
			}
		}
		
		if(currentWaveTime > (currentWave.waveStartDelay+curGroup.spawnTimeIndex)) {
			WaveEntryPoint curEntryPoint = null;
			switch(curGroup.waveEntry) {
			case EEntryType.ALL_IN_ONE_RANDOM:
				// An empty array fails here.
				int index = UnityEngine.Random.Range(0, curGroup.potentialEntryPoints.Length);
				// Put this here to adjust spawn points dynamically (random extra enemies)
				curEntryPoint = curGroup.potentialEntryPoints[index];
				curEntryPoint.ConfigureSpawnPoints();
				curEntryPoint.Spawn(curGroup);
				break;
			case EEntryType.SPREAD_EVENLY:
				for(int i = 0; i < curGroup.numToSpawn; i++) {
					// Round-robin: five enemies over two points go 0,1,0,1,0.
					index = (i % curGroup.potentialEntryPoints.Length);
					// Put this here to adjust spawn points dynamically (random extra enemies)
					curEntryPoint = curGroup.potentialEntryPoints[index];
					curEntryPoint.ConfigureSpawnPoints();
					curEntryPoint.Spawn(curGroup.spawnPrefab);
				}
				break;
			case EEntryType.SPREAD_RANDOMLY:
				for(int i = 0; i < curGroup.numToSpawn; i++) {
					index = UnityEngine.Random.Range(0, curGroup.potentialEntryPoints.Length);
					// Put this here to adjust spawn points dynamically (random extra enemies)
					curEntryPoint = curGroup.potentialEntryPoints[index];
					curEntryPoint.ConfigureSpawnPoints();
					curEntryPoint.Spawn(curGroup.spawnPrefab);
				}
				break;
			}
			// Go ahead and increment the wave index
			currentWave.currentGroupIdx++;
		}
	}
	
	// use this function to put additional enemies into the level which are not covered by the normal wave-scheme
	// (e.g. bonus objects, replacement rednecks after their ice-shell-prison was destroyed, ...)
	public void spawnAdditionalObject(GameObject objectToSpawn, Vector3 position, Quaternion rotation) {
		GameObject actorGameObject = PrefabSpawner.Spawn(objectToSpawn, position, rotation);
		// Make actor work once spawned from WaveManager
		Actor actor = actorGameObject.GetComponent<Actor>();
		if (actor != null)
		{
			actor.init();
		}

		// put spawned object into 'managed' list
		objectsSpawned.Add(actorGameObject);
	}
	
	protected virtual void checkForEndOfWave() {
		
		// The HUD is told once, then the wave holds for WAVE_CLEAR_TIME seconds before moving on.
		if ((numUnspawned <= 0) && (numSpawnedAlive <= 0))
		{
			if (! hasInformedHudOfWin)
			{
				ScreenManagerHUD hud = FindObjectOfType(typeof(ScreenManagerHUD)) as ScreenManagerHUD;
				if (hud != null)
				{
					hud.waveComplete();
				}
				hasInformedHudOfWin = true;
			}
			
			if (currentWaveClearTime > 0.0f)
			{
				currentWaveClearTime -= Time.deltaTime;
			}
			else
			{
				endOfWave();
			}
			
		}
	}
	
	protected virtual void endOfWave()
	{
		// Resets per-wave state; currentGroupIdx lives on the Wave and is not touched here.
		hasInformedHudOfWin = false;
		additionalSpawnsDead = 0;
		currentWaveIdx++;
		currentWaveTime = 0.0f;
		
		currentWaveClearTime = WAVE_CLEAR_TIME;
	}
	
}
