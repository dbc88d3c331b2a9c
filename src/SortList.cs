using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Orders candidate targets by their squared distance from an object.
/// </summary>
public static class SortList {
	/// <summary>
	/// Null and destroyed objects are left out. Closest first unless isClosestFirst is false.
	/// </summary>
	public static List<GameObjectAndDistance> SortListByDistance(List<GameObject> objects, GameObject distanceFrom, bool isClosestFirst) {
		List<GameObjectAndDistance> sorted = new List<GameObjectAndDistance>();
		foreach(GameObject candidate in objects) {
			if(candidate != null) {
				sorted.Add(new GameObjectAndDistance(candidate, distanceFrom));
			}
		}
		sorted.Sort((a, b) => isClosestFirst ? a.squareDistanceToObject.CompareTo(b.squareDistanceToObject) : b.squareDistanceToObject.CompareTo(a.squareDistanceToObject));
		return sorted;
	}

	/// <summary>
	/// As SortListByDistance, keeping only living targets within the range. The range is squared,
	/// as the distances are.
	/// </summary>
	public static List<GameObjectAndDistance> GetTargetsInRangeSorted(List<GameObject> objects, GameObject distanceFrom, float squareRange, bool isClosestFirst) {
		List<GameObjectAndDistance> sorted = SortListByDistance(objects, distanceFrom, isClosestFirst);
		for(int i = sorted.Count - 1; i >= 0; i--) {
			Actor actor = sorted[i].objectInQuestion.GetComponent<Actor>();
			if(sorted[i].squareDistanceToObject > squareRange || (actor != null && actor.IsDead)) {
				sorted.RemoveAt(i);
			}
		}
		return sorted;
	}
}
