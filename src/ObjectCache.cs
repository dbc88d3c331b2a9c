using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The inactive instances of one prefab, waiting in PrefabSpawner to be spawned again.
/// </summary>
public class ObjectCache {
	public GameObject prefab;
	public List<GameObject> cachedObjects = new List<GameObject>();

	public ObjectCache(GameObject prefab) {
		this.prefab = prefab;
	}

	/// <summary>
	/// Takes an instance out of the cache, or null when none is left. Instances destroyed while
	/// waiting (by a level load) are dropped on the way.
	/// </summary>
	public GameObject takeObject() {
		while(cachedObjects.Count > 0) {
			GameObject cachedObject = cachedObjects[cachedObjects.Count - 1];
			cachedObjects.RemoveAt(cachedObjects.Count - 1);
			if(cachedObject != null) {
				return cachedObject;
			}
		}
		return null;
	}
}
