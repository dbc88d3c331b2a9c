/*
 * Holds plain data: a list of game objects, and a serializable record of an object's cache and
 * active flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class TagKeeper {
	public List<GameObject> objectsWithTag = new List<GameObject>();

	public TagKeeper () {

	}
}
[System.Serializable]
public class CachedObjectData {
	public ObjectCache cacheObjectBelongsTo;
	public bool isActive;

	public CachedObjectData () {

	}
}
