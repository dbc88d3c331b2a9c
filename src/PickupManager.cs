/*
 * One shared instance places pickups at spawn points supplied by a PlayerRelativeEntryPoint and
 * holds the single item the player carries. Prefabs load from Resources on the first placement,
 * and special prefabs can be appended. useStoredItem either applies a matching SpecialEffectPickup
 * prefab or hands the name to PlayerController, then clears the stored item.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PickupManager {
	public static string[] PICKUP_NAMES = {"HealthPickup", "PowerPickup", "ItemPickup",  "SpeedPickup"};
	public static string[] SPECIAL_PICKUPS = {"InvincibilityPickup" };
	public static PickupManager Instance = new PickupManager();
	public const int NUMBER_OF_SIMULTANEOUS_PICKUPS = 1;
	public const string NO_ITEM_STORED = "noItem";
	private bool hasAllpickupPrefabs;
	List<GameObject> pickupPrefabs = new List<GameObject>();
	List<GameObject> pickupInstances = new List<GameObject>();
	private string 	defaultItem = NO_ITEM_STORED;
	/// <summary>
	/// Holds NO_ITEM_STORED when empty; setItemToDefault copies defaultItem back in.
	/// </summary>
	private string 	currentItem = NO_ITEM_STORED;
	private List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
	private PlayerRelativeEntryPoint pREP;
	
	public void setPlayerRelativeEntryPoint(PlayerRelativeEntryPoint pREP) {
		this.pREP = pREP;
	}
	
	public void placePickup()
	{
		// Nothing can spawn until setPlayerRelativeEntryPoint has been called.
		if( pREP == null ) {
			if( Debug.isDebugBuild ) Debug.Log("PickupManager: PlayerRelativeEntryPoint not set. Cannot spawn pick up.");	
			return;
		}
		// Standard prefabs load once; after that, addSpecialPickups is the only way the list
		// grows.
		if ( !hasAllpickupPrefabs ) {
			getAllPickupPrefabsImmediate();
		}
		
		spawnPoints.Clear();
		pREP.ConfigureSpawnPoints();
		pREP.getValidSpawnPoints(ref spawnPoints, false );
		
		// Remove invalid pickup instances.
		for ( int i = pickupInstances.Count-1; i >= 0; i-- ) {
			// Destroyed or deactivated pickups are dropped so they no longer block spawn points.
			if ( pickupInstances[i] == null || !pickupInstances[i].active  ) {
				pickupInstances.RemoveAt ( i );
			}
		}
		
		// Remove invalid spawnpoints 
		for ( int i = spawnPoints.Count-1; i >= 0; i-- ) {
			for ( int j = 0; j < pickupInstances.Count; j++ ) {
				// A spawn point within 1 unit of any live pickup is dropped so pickups do not
				// stack; iterating backwards keeps the indexes valid after RemoveAt.
				if ( Vector3.Distance( pickupInstances[j].transform.position, spawnPoints[i].spawnTransform.position ) < 1.0f 
					) 
				{
					spawnPoints.RemoveAt( i );
					break;
				}
			}
		}
		
		//spawn
		if ( null == spawnPoints || spawnPoints.Count == 0 ) {
			if( Debug.isDebugBuild ) Debug.Log ( "PickupManager: No valid spawn points. Cannot spawn pickup." );
			return;
		}
		
		Transform spawnTransform = spawnPoints[ UnityEngine.Random.Range(0, spawnPoints.Count) ].spawnTransform;
		// The spawn point and the prefab are each chosen uniformly at random; Random.Range with
		// int bounds excludes the upper bound.
		pickupInstances.Add ( PrefabSpawner.Spawn( pickupPrefabs[ UnityEngine.Random.Range( 0, pickupPrefabs.Count ) ], spawnTransform.position, Quaternion.identity ) );
		
	}
	
	public void addSpecialPickups() {
		for ( int i = 0; i < SPECIAL_PICKUPS.Length; i++ ) {
			GameObject specialPickup = Resources.Load( SPECIAL_PICKUPS[i] ) as GameObject;
			if ( null != specialPickup ) {
				pickupPrefabs.Add ( specialPickup );
			}
		}
	}
	
	private void getAllPickupPrefabsImmediate(){
		for ( int i = 0; i < PICKUP_NAMES.Length; i++ ) {
			GameObject p = Resources.Load(PICKUP_NAMES[i]) as GameObject;
			if ( null != p ) {
				pickupPrefabs.Add ( p );
			}
		}
		
		hasAllpickupPrefabs = true;
	}
	
	public void setDefaultItem ( string defaultItem ) {
		this.defaultItem = defaultItem;
	}
	
	public void setItemToDefault() {
		currentItem = defaultItem;
	}
	
	public void setItemStored( string itemToStore ) {
		currentItem = itemToStore;
	}
	
	public string getCurrentItemName() {
		return currentItem;
	}
			
	public void useStoredItem(GameObject player) {
		if ( currentItem == NO_ITEM_STORED ) {
			if( Debug.isDebugBuild ) Debug.Log ( "PickupManager: No item stored. Cannot use item." );
			return;
		}
		
		foreach ( GameObject go in pickupPrefabs ) {
			// Matching is on the prefab name, which SpecialEffectPickup's Start makes equal by
			// stripping the (Clone) suffix from its instance name.
			if ( currentItem == go.name ) {
				SpecialEffectPickup sep = go.GetComponent<SpecialEffectPickup>();
				sep.useItem( player );
				currentItem = NO_ITEM_STORED;
				return;
			}
		}
		
		// Names that match no prefab go to PlayerController instead.
		PlayerController.Instance.useItem ( currentItem );
		
		// Other wise just let it go through.
		currentItem = NO_ITEM_STORED; 
		
	}
}
