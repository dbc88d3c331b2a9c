using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Spawns prefabs through a cache of inactive instances, one ObjectCache per prefab, so that
/// enemies, projectiles and effects are reused instead of made and destroyed. Every spawned object
/// is also kept in a list for its tag, which is how the game finds its targets without searching
/// the scene; an object only appears there once spawned here or tagged by changeTagOnObject.
/// </summary>
public static class PrefabSpawner {
	/// <summary>
	/// The nav mesh layers that agents walk on: the first (default) layer only.
	/// </summary>
	public static int navMeshAgentWalkableMask = 1;

	// Objects are keyed by reference: a destroyed object compares equal to null.
	private static Dictionary<GameObject, ObjectCache> caches = new Dictionary<GameObject, ObjectCache>(ReferenceEqualityComparer.Instance);
	private static Dictionary<GameObject, CachedObjectData> spawnedObjects = new Dictionary<GameObject, CachedObjectData>(ReferenceEqualityComparer.Instance);
	private static Dictionary<string, TagKeeper> tagKeepers = new Dictionary<string, TagKeeper>();

	public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation) {
		if(prefab == null) {
			Debug.LogWarning("PrefabSpawner: Cannot spawn a null prefab.");
			return null;
		}

		ObjectCache cache = getCache(prefab);
		GameObject spawned = cache.takeObject();
		if(spawned == null) {
			spawned = Object.Instantiate(prefab, position, rotation) as GameObject;
			CachedObjectData data = new CachedObjectData();
			data.cacheObjectBelongsTo = cache;
			spawnedObjects[spawned] = data;
		} else {
			spawned.transform.position = position;
			spawned.transform.rotation = rotation;
			// OnEnable runs here, as it would for a new instance.
			spawned.SetActive(true);
		}
		spawnedObjects[spawned].isActive = true;
		addToTag(spawned, spawned.tag);
		return spawned;
	}

	/// <summary>
	/// A spawned object goes back, inactive, to its prefab's cache; anything else is destroyed.
	/// </summary>
	public static void Destroy(GameObject objectToDestroy) {
		if(objectToDestroy == null) {
			return;
		}

		CachedObjectData data;
		if(!spawnedObjects.TryGetValue(objectToDestroy, out data)) {
			Object.Destroy(objectToDestroy);
			return;
		}
		// Already waiting in its cache, so it is not listed twice.
		if(!data.isActive) {
			return;
		}

		data.isActive = false;
		removeFromTag(objectToDestroy, objectToDestroy.tag);
		objectToDestroy.SetActive(false);
		data.cacheObjectBelongsTo.cachedObjects.Add(objectToDestroy);
	}

	/// <summary>
	/// Makes instances of the prefab, one a frame, until its cache holds numToCache of them.
	/// </summary>
	public static IEnumerator PrePopulateCache(MonoBehaviour coRoutineObject, GameObject prefab, int numToCache) {
		if(prefab == null) {
			yield break;
		}

		ObjectCache cache = getCache(prefab);
		cache.cachedObjects.RemoveAll(cachedObject => cachedObject == null);
		int numToMake = numToCache - cache.cachedObjects.Count;
		for(int i = 0; i < numToMake; i++) {
			GameObject instance = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
			CachedObjectData data = new CachedObjectData();
			data.cacheObjectBelongsTo = cache;
			spawnedObjects[instance] = data;
			instance.SetActive(false);
			cache.cachedObjects.Add(instance);
			yield return null;
		}
	}

	/// <summary>
	/// Destroys every cached instance and forgets the caches, before a new scene loads. Objects
	/// still out in the scene are left to it: from then on Destroy simply destroys them.
	/// </summary>
	public static void EmptyCache(DeepThoughtBehaviour.ReturnFunction onComplete) {
		foreach(ObjectCache cache in caches.Values) {
			foreach(GameObject cachedObject in cache.cachedObjects) {
				if(cachedObject != null) {
					Object.Destroy(cachedObject);
				}
			}
			cache.cachedObjects.Clear();
		}
		caches.Clear();
		spawnedObjects.Clear();
		foreach(TagKeeper keeper in tagKeepers.Values) {
			keeper.objectsWithTag.RemoveAll(taggedObject => taggedObject == null);
		}

		if(onComplete != null) {
			onComplete();
		}
	}

	public static GameObject[] FindGameObjectsWithTag(string tag) {
		List<GameObject> found = new List<GameObject>();
		FindGameObjectsWithTag(tag, ref found);
		return found.ToArray();
	}

	public static GameObject[] FindGameObjectsWithTag(string[] tags) {
		List<GameObject> found = new List<GameObject>();
		FindGameObjectsWithTags(tags, ref found);
		return found.ToArray();
	}

	/// <summary>
	/// Adds the active objects with the tag to the list; the list is not cleared first.
	/// </summary>
	public static void FindGameObjectsWithTag(string tag, ref List<GameObject> found) {
		TagKeeper keeper;
		if(tag == null || !tagKeepers.TryGetValue(tag, out keeper)) {
			return;
		}
		keeper.objectsWithTag.RemoveAll(taggedObject => taggedObject == null);
		foreach(GameObject taggedObject in keeper.objectsWithTag) {
			if(taggedObject.activeInHierarchy && taggedObject.tag == tag) {
				found.Add(taggedObject);
			}
		}
	}

	public static void FindGameObjectsWithTags(string[] tags, ref List<GameObject> found) {
		if(tags == null) {
			return;
		}
		foreach(string tag in tags) {
			FindGameObjectsWithTag(tag, ref found);
		}
	}

	/// <summary>
	/// Retags an object and moves it to its new tag's list.
	/// </summary>
	public static void changeTagOnObject(GameObject objectToTag, string tag) {
		removeFromTag(objectToTag, objectToTag.tag);
		objectToTag.tag = tag;
		addToTag(objectToTag, tag);
	}

	private static ObjectCache getCache(GameObject prefab) {
		ObjectCache cache;
		if(!caches.TryGetValue(prefab, out cache)) {
			cache = new ObjectCache(prefab);
			caches[prefab] = cache;
		}
		return cache;
	}

	private static void addToTag(GameObject taggedObject, string tag) {
		TagKeeper keeper;
		if(!tagKeepers.TryGetValue(tag, out keeper)) {
			keeper = new TagKeeper();
			tagKeepers[tag] = keeper;
		}
		if(!keeper.objectsWithTag.Contains(taggedObject)) {
			keeper.objectsWithTag.Add(taggedObject);
		}
	}

	private static void removeFromTag(GameObject taggedObject, string tag) {
		TagKeeper keeper;
		if(tagKeepers.TryGetValue(tag, out keeper)) {
			keeper.objectsWithTag.Remove(taggedObject);
		}
	}
}
