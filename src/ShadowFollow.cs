using UnityEngine;

/// <summary>
/// Keeps a blob shadow (or the hero indicator) under a moving body: it follows transformToFollow
/// across the ground and stays at the height of heightMarkTransform.
/// </summary>
public class ShadowFollow : MonoBehaviour {
	public Transform transformToFollow;
	public Transform heightMarkTransform;
	public Vector3 offset;

	void LateUpdate() {
		if(transformToFollow == null) {
			return;
		}
		Vector3 position = transformToFollow.position + offset;
		if(heightMarkTransform != null) {
			position.y = heightMarkTransform.position.y + offset.y;
		}
		transform.position = position;
	}
}
