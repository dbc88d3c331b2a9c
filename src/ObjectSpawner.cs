using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

//A place where you can spawn objects.
public class PlayerRelativeEntryPoint : WaveEntryPoint
{
	public float minDistanceFromPlayer;
	public float maxDistanceFromPlayer;
	public ESpawnBehaviour entryPointBehavior;
	public EDistributionMode enemyDistribution;
	
	private Transform playerTransform;
	private float maxDistanceSquared;
	private float minDistanceSquared;
	
	public void Start() {
		spawnQueue = new Queue<GameObject>();
		findPlayer();
		// Squared limits let range checks use sqrMagnitude without a square root.
		maxDistanceSquared = maxDistanceFromPlayer * maxDistanceFromPlayer;
		minDistanceSquared = minDistanceFromPlayer * minDistanceFromPlayer;
	}

	/// <summary>
	/// This function tries to assign the player transform.
	/// </summary>
	/// <returns>
	/// Returns true if it successfully assigned the player transform.
	/// </returns>
	private bool findPlayer() {
		if(playerTransform != null) {
			return true;
		}
		
		GameObject[] players = PrefabSpawner.FindGameObjectsWithTag("Player");
		// Tag lookup first; the type search below runs only when that fails.
		if(players.Length > 0 && players[0] != null && players[0].active) {
			playerTransform = players[0].transform;
			return true;
		}
		
		//If not found above, then try to find it the very slow way!
		PlayerController pc = FindObjectOfType(typeof(PlayerController)) as PlayerController;
		if(pc != null) {
			playerTransform = pc.gameObject.transform;
			return true;
		}
		return false;
	}
	
	// Update is called once per frame
	void Update () {
		
		//If we cannot find the player, don't bother!
		if(playerTransform == null && !findPlayer()) {
			return;
		}
		
		hasSetPointsThisFrame = false;
		
		foreach(SpawnPoint spawnPoint in spawnPoints) {
			spawnPoint.Update();
		}
		
		// With RANDOMISE_DISTRIBUTION a new mode is picked whenever the queue length changes to a
		// non-zero value.
		if(previousSpawnQueueLength != spawnQueue.Count && spawnQueue.Count != 0) {
			if(entryPointBehavior == ESpawnBehaviour.RANDOMISE_DISTRIBUTION) {
				enemyDistribution = UnityEngine.Random.value > 0.5f ? EDistributionMode.GROUP : EDistributionMode.SCATTERED;
			}
		}
		previousSpawnQueueLength = spawnQueue.Count;
		
		if(spawnQueue.Count == 0) {
			return;
		}
		
		
		//Work out if any spawn points are ready to spawn
		if(validSpawnPoints.Count == 0) {
			ConfigureSpawnPoints();
			return;
		}
		
		// Group mode puts the whole queue on one point; the point's own queue releases one object
		// per frame.
		if(enemyDistribution == EDistributionMode.GROUP) {
			//Get the spawn point
			SpawnPoint spawnOn = validSpawnPoints[UnityEngine.Random.Range(0, validSpawnPoints.Count)];
			do {
				//spawn!!!!
				spawnOn.spawn(spawnQueue.Dequeue());
			} while(spawnQueue.Count != 0);
		} else {//SCATTER
			//Spawn until there is nothing left to spawn on, or until out of spawnQueue
			do {
				//Get the spawn point
				SpawnPoint spawnOn = validSpawnPoints[UnityEngine.Random.Range(0, validSpawnPoints.Count)];
				
				//spawn!!!!
				spawnOn.spawn(spawnQueue.Dequeue());
				
				//Remove it from validSpawnPoints so that it doesn't get chosen again
				validSpawnPoints.Remove(spawnOn);
			} while(validSpawnPoints.Count != 0 && spawnQueue.Count != 0);
		}
	}
	
	private int previousSpawnQueueLength;
	
	private List<SpawnPoint> validSpawnPoints = new List<SpawnPoint>();
	private bool hasSetPointsThisFrame = false;
		
	/// <summary>
	/// Adds to the list without clearing it; callers clear first. Range is exclusive at both ends.
	/// </summary>
	public void getValidSpawnPoints(ref List<SpawnPoint> validSpawnPoints, bool doRequireReadiness=true) {
		if(!findPlayer()) {
			return;
		}
		foreach(SpawnPoint spawnPoint in spawnPoints ) {
			//First work out if we are in range of anything
			float dist = (playerTransform.position - spawnPoint.spawnTransform.position).sqrMagnitude;
				if(!doRequireReadiness || spawnPoint.isReadyToSpawn) {
					if(dist > minDistanceSquared && dist < maxDistanceSquared) {
						validSpawnPoints.Add(spawnPoint);
						continue;
					}
				}
		}
	}
	
	public override void ConfigureSpawnPoints() {
		//Nothing to calculate because we don't have the Player known from a 
		if(hasSetPointsThisFrame || !findPlayer()) {
			return;
		}
		
		//Get the spawn points that are within the right range
		validSpawnPoints.Clear();
		getValidSpawnPoints(ref validSpawnPoints, true);
		
		//If that's not enough valid SPs, then stop trying.
		if(validSpawnPoints.Count < 2) {
			return;
		}
		
		NavMeshHit hit;
		NavMeshPath path = new NavMeshPath();
		Vector2 totalPath = Vector2.zero;
		for(int i = validSpawnPoints.Count - 1; i >= 0; i--) {
			if(!NavMesh.SamplePosition(validSpawnPoints[i].spawnTransform.position, out hit, 2.0f, PrefabSpawner.navMeshAgentWalkableMask)) {
				validSpawnPoints.RemoveAt(i);
				continue;
			} else {
				path = new NavMeshPath();
				// A sampled position exactly at the origin is treated as a failed sample.
				if(hit.position == Vector3.zero || !NavMesh.CalculatePath(hit.position, playerTransform.position, PrefabSpawner.navMeshAgentWalkableMask, path)) {
					validSpawnPoints.RemoveAt(i);
					continue;
				} else {
					totalPath = Vector2.zero;
					// Sums per-leg x and z distances, and the squared length of that sum orders
					// points; e.g. legs (3,0) and (0,4) give (3,4), value 25.
					for(int j = 0; j < path.corners.Length - 1; j++) {
						totalPath += new Vector2( Mathf.Abs(path.corners[j].x - path.corners[j+1].x), Mathf.Abs(path.corners[j].z - path.corners[j+1].z) );
					}
					validSpawnPoints[i].distanceToPlayer = totalPath.sqrMagnitude;
				}
			}
		}
		
		// If the path checks reject everything, fall back to the in-range points without path
		// data.
		if(validSpawnPoints.Count == 0) {
			Debug.Log("No valid spawn points D:");
			getValidSpawnPoints(ref validSpawnPoints, true);
		} else if(validSpawnPoints.Count > 1) {
			//Sort the valid spawn points, looping until they are sorted
			bool orderedCorrectly = false;
			do {
				orderedCorrectly = true;
				SpawnPoint orderTemp;
				for(int i = 0; i < validSpawnPoints.Count - 1; i++) {
					if(validSpawnPoints[i].distanceToPlayer > validSpawnPoints[i+1].distanceToPlayer) {
						orderTemp = validSpawnPoints[i];
						validSpawnPoints[i] = validSpawnPoints[i+1];
						validSpawnPoints[i+1] = orderTemp;
						orderedCorrectly = false;
					}
				}
			} while(!orderedCorrectly);
			
			//Trim the validSpawnPointsToTwo
			while(validSpawnPoints.Count > 2) {
				// Keeps the two closest by path.
				validSpawnPoints.RemoveAt(validSpawnPoints.Count - 1);
			}
		}
		// Stops ConfigureSpawnPoints redoing the navmesh work more than once per frame.
		hasSetPointsThisFrame = true;
	}		
	
	private void setSpawnPoints() {
		// Outside play mode spawn points are rebuilt from child transforms only for drawing.
		spawnPoints = new SpawnPoint[transform.childCount];
		for(int i = 0; i < transform.childCount; i++) {
			spawnPoints[i] = new SpawnPoint();
			spawnPoints[i].spawnTransform = transform.GetChild(i);
			spawnPoints[i].spawnPointCooldown = 1.0f;
		}
	}
	

	/// <summary>
	/// This function will ONLY be executed in the editor, not in the application.
	/// </summary>
	private void OnDrawGizmosSelected() {
		findPlayer();
		foreach(SpawnPoint spawnPoint in spawnPoints) {
			if(playerTransform == null) {
				Gizmos.color = Color.yellow;
			} else {
				float dist = Vector3.Distance(playerTransform.position, spawnPoint.spawnTransform.position);
				Gizmos.color = dist > minDistanceFromPlayer && dist < maxDistanceFromPlayer ? Color.green : Color.red;
			}
			Gizmos.DrawSphere(spawnPoint.spawnTransform.position, 0.5f);
		}
		
		if(playerTransform == null) {
			return;
		}
		
		if(!Application.isPlaying) {
			setSpawnPoints();
		}
		
		// A temporary object is rotated to trace the circle and destroyed before returning.
		Transform drawingGyro = new GameObject().transform;
		drawingGyro.gameObject.name = "TempTargetingGyro";
		drawCircle(drawingGyro, minDistanceFromPlayer, playerTransform, 60, Color.red);
		drawCircle(drawingGyro, maxDistanceFromPlayer, playerTransform, 60, Color.green);
		DestroyImmediate(drawingGyro.gameObject);
	}
	
	public static void drawCircle(Transform tempDrawingGyro, float radius, Transform origin, int numSegments, Color colour) {
		drawCircle (tempDrawingGyro, radius, origin, numSegments, colour, new Vector3(0, 4, 0));
	}
	
	public static void drawCircle(Transform tempDrawingGyro, float radius, Transform origin, int numSegments, Color colour, Vector3 offset) {
		tempDrawingGyro.position = origin.position + offset;
		
		tempDrawingGyro.parent = origin;
		tempDrawingGyro.LookAt(tempDrawingGyro.position + origin.forward);
    	Gizmos.color = colour;
		float angleBetweenSegments = 360f / numSegments;
    	// Draws numSegments minus one lines, so the circle is left with one gap.
    	for(int i = 0; i < numSegments-1; i++) {
			//Draw first line
			Vector3 pos1 = tempDrawingGyro.position + tempDrawingGyro.forward * radius;
			tempDrawingGyro.eulerAngles += new Vector3(0,angleBetweenSegments,0);
			Vector3 pos2 = tempDrawingGyro.position + tempDrawingGyro.forward * radius;
			
			Gizmos.DrawLine (pos1, pos2);
		}
	}
}

[System.Serializable]
public class SpawnPoint {
	public Transform spawnTransform;
	[System.NonSerialized]
	public float distanceToPlayer;
	private float currentSpawnCooldown;
	private List<GameObject> spawnQueue;
	private bool hasSpawnedThisFrame;
	private int _numSpawnedDeadOrDisabled;
	[System.NonSerialized]
	public List<GameObject> objectsSpawned;
	public float spawnPointCooldown = 1.0f;
	[System.NonSerialized]
	public bool isReadyToSpawn = true;
	
	public SpawnPoint() {
		objectsSpawned = new List<GameObject>();
		// Uses the field initialiser's 1.0 since that runs before the constructor body.
		currentSpawnCooldown = spawnPointCooldown;
		spawnQueue = new List<GameObject>();
	}
	
	public int NumSpawnedDeadOrDisabled {
		get { return _numSpawnedDeadOrDisabled; }
		set { _numSpawnedDeadOrDisabled = value; }
	}
	
	public void Update() {
		//Forget about spawned objects that have been destroyed or disabled
		for(int i = objectsSpawned.Count - 1; i >= 0; i--) {
			// Destroyed or inactive objects are counted once and then forgotten.
			if(objectsSpawned[i] == null || !objectsSpawned[i].active) {
				objectsSpawned.RemoveAt(i);
				_numSpawnedDeadOrDisabled++;
			}
		}
		
		hasSpawnedThisFrame = false;
		
		//Spawn one queued object per frame
		if(spawnQueue.Count > 0) {
			// At most one queued object per frame; spawn below queues again if one already spawned
			// this frame.
			spawn(spawnQueue[0]);
			spawnQueue.RemoveAt(0);
		}
		
		if(isReadyToSpawn) {
			return;
		}
		
		if(currentSpawnCooldown > 0) {
			currentSpawnCooldown -= Time.deltaTime;
		} else {
			isReadyToSpawn = true;
		}
	}
	
	public void spawn(GameObject prefab) {
		if(prefab == null) {
			Debug.LogWarning("SpawnPoint cannot spawn null object.");
			return;
		}
		
		//Only one spawn per frame, queue the rest
		if(hasSpawnedThisFrame) {
			spawnQueue.Add(prefab);
			return;
		}
		
		GameObject spawned = PrefabSpawner.Spawn(prefab, spawnTransform.position, spawnTransform.rotation);
		Actor actor = spawned.GetComponent<Actor>();
		if(actor != null) {
			actor.init();
		}
		objectsSpawned.Add(spawned);
		
		// A point that just spawned is not ready until its cooldown runs out.
		isReadyToSpawn = false;
		currentSpawnCooldown = spawnPointCooldown;
		hasSpawnedThisFrame = true;
	}
}

[System.Serializable]
public class Wave {
	public float waveStartDelay;
	public WaveGroup[] waveGroups;
	private string[] waveGroupTags;
	
	public int currentGroupIdx = 0;
	
	public string[] waveTags() {
		// Tags are built on first call and cached, so later changes to waveGroups are not seen.
		if(waveGroupTags != null) {
			return waveGroupTags;
		}
		
		List<string> tags = new List<string>();
		
		foreach(WaveGroup wg in waveGroups) {
			if(!tags.Contains(wg.spawnPrefab.tag)) {
				tags.Add(wg.spawnPrefab.tag);
			}
		}
		
		waveGroupTags = tags.ToArray();
		
		return waveGroupTags;
	}
}
