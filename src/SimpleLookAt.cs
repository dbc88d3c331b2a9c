/*
 * Turns this object to face target at Start and every frame.
 */
using UnityEngine;

public class SimpleLookAt : MonoBehaviour {
	
	public Transform target;
	
	void Start() {
		transform.LookAt(target);
	}
	
	void Update() {
		transform.LookAt(target);
	}
}
