/*
 * Stores a per-object offset vector, zero unless set in the inspector.
 */
using UnityEngine;

public class ObjectPositionOffset : MonoBehaviour {
	public Vector3 offset = Vector3.zero;
}
