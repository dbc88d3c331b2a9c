using UnityEngine;

public class AlwaysPointUp : MonoBehaviour {
	
// use this script for thruster flames and similar do-not-rotate-effects.

	private float transformDistance;

	void OnEnable() {
		// catch all invalid cases
		if (transform.parent == null) return;
		
		// determine the transform's distance to parent and save it to local y-pos
		transformDistance = Vector3.Distance(transform.parent.position, transform.position);
		
		// Keeps the same distance from the parent, placed straight along the parent's local up
		// axis.
		transform.localPosition = new Vector3(0, transformDistance, 0);
	}

	// Each frame, after the parent has moved and turned, the effect is put back that far straight
	// above the parent, upright.
	void LateUpdate() {
		if (transform.parent == null) return;
		transform.position = transform.parent.position + Vector3.up * transformDistance;
		transform.rotation = Quaternion.identity;
	}
}
