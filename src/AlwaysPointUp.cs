using UnityEngine;

public class AlwaysPointUp : MonoBehaviour {
	
// use this script for thruster flames and similar do-not-rotate-effects.

	void OnEnable() {
		// catch all invalid cases
		if (transform.parent == null) return;
		
		// determine the transform's distance to parent and save it to local y-pos
		float transformDistance = Vector3.Distance(transform.parent.position, transform.position);
		
		// Keeps the same distance from the parent, placed straight along the parent's local up
		// axis.
		transform.localPosition = new Vector3(0, transformDistance, 0);
	}
}
