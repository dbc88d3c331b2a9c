using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// An Entry point is something that can spawn a wave
public class WaveEntryPoint : MonoBehaviour 
{
	/// <summary>
	/// Each spawn point releases at most one queued prefab per frame, and only while it reports
	/// isReadyToSpawn.
	/// </summary>
	public SpawnPoint[] spawnPoints;
	/// <summary>
	/// Created in Start, so reading IsSpawning or queueing a spawn before Start has run will throw.
	/// </summary>
	public Queue<GameObject> spawnQueue;
	
	public bool IsSpawning {
		get {
			return spawnQueue.Count > 0;
		}
	}
	
	public int NumSpawnedObjects {
		get {
			int numSpawned = 0;
			foreach (SpawnPoint spawnPoint in spawnPoints)
			{
				numSpawned += spawnPoint.objectsSpawned.Count;
			}
			return numSpawned;
		}
	}
	
	public int NumSpawnedDeadOrDisabled {
		get {
			int numSpawned = 0;
			foreach (SpawnPoint spawnPoint in spawnPoints)
			{
				numSpawned += spawnPoint.NumSpawnedDeadOrDisabled;
			}
			return numSpawned;
		}
	}
	
	/// <summary>
	/// True only when nothing is still queued and no spawn point holds a tracked object.
	/// </summary>
	public bool AreAllSpawnedObjectsDeadOrDisabled {
		get {
			if(!IsSpawning && NumSpawnedObjects <= 0)
				return true;
			return false;
		}
	}
	
	public void Start() {
		spawnQueue = new Queue<GameObject>();
	}
	
	// Override to customize in child class
	public virtual void ConfigureSpawnPoints() {}
	
	/// <summary>
	/// Spawn a wave with this entry point
	/// </summary>
	public virtual void Spawn(WaveGroup groupToSpawn) {
		// A null prefab would put null entries in the queue, so the whole group is refused.
		if (groupToSpawn.spawnPrefab == null)
		{
			Debug.LogWarning("EntryPoint: Cannot spawn null prefab!");
			return;
		}
		// Spawn a wave by putting it into this entry point's spawn queue
		for(int i = 0; i < groupToSpawn.numToSpawn; i++) {
			spawnQueue.Enqueue(groupToSpawn.spawnPrefab);
		}
	}
	
	/// <summary>
	/// Spawn an object with this entry point
	/// </summary>
	public virtual void Spawn(GameObject individualPrefabToSpawn) {
		if (individualPrefabToSpawn == null)
		{
			Debug.LogWarning("EntryPoint: Cannot spawn null prefab!");
			return;
		}
		// Spawn a singular surprise using the spawn queue
		spawnQueue.Enqueue(individualPrefabToSpawn);
	}
	
	public virtual void destroyAllSpawnedObjects() {
		foreach (SpawnPoint curSpawnPoint in spawnPoints)
		{
			// Walks backwards so the list can change while dying actors are handled; it is cleared
			// afterwards anyway.
			for (int i = curSpawnPoint.objectsSpawned.Count - 1; i >= 0; i--)
			{				
				Actor actor = curSpawnPoint.objectsSpawned[i].GetComponent<Actor>();
				if (actor != null)
				{
					actor.dieQuietly();
				}
				else
				{
					PrefabSpawner.Destroy(curSpawnPoint.objectsSpawned[i]);
				}
			}
			// Resetting the dead count too keeps NumSpawnedDeadOrDisabled from carrying old deaths
			// into the next wave.
			curSpawnPoint.objectsSpawned.Clear();
			curSpawnPoint.NumSpawnedDeadOrDisabled = 0;
		}
	}
	
	/// <summary>
	/// In one frame, with two ready points and three queued prefabs, two are released and the third
	/// waits.
	/// </summary>
	void Update() {
		// Update all spawn points to see who is ready to spawn again
		foreach (SpawnPoint spawnPoint in spawnPoints) {
			spawnPoint.Update();
			
			// Check and see if anyone has spawned
			if(spawnQueue.Count > 0 && spawnPoint.isReadyToSpawn) {
				spawnPoint.spawn(spawnQueue.Dequeue());
			}
		}
	}
}
