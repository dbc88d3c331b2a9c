using UnityEngine;

public class CameraZone : MonoBehaviour {
	public Transform cameraTransform;
	public Camera zoneCamera;
	
	public float moveTime = .7f;
	public string displayName = "CAMERA ZONE";
	
	protected CameraFollowScript mainCameraScript;
	protected Transform playerTransform;

	void Start() {
		findPlayer();
		
		// Zones with only a transform have no Camera, so zoneCamera stays unset.
		if (cameraTransform != null) zoneCamera = cameraTransform.gameObject.camera;
		mainCameraScript = (CameraFollowScript)FindObjectOfType(typeof(CameraFollowScript));
		init();
		
		// Trigger enter does not fire for a player already inside at load, so it is invoked by
		// hand.
		if (playerTransform != null) {
			if (collider.bounds.Contains(playerTransform.position)) {
				OnTriggerEnter();
			}
		}
	}
	
	/// <summary>
	/// Hook for subclasses, called after mainCameraScript is found.
	/// </summary>
	protected virtual void init() {
		
	}
	
	// Called every frame, gets the camera saved at that player's position to the camera zone
	// Not like the others who have cameraTransform set onStart. See CameraZoneMagnet.cs for more details
	public virtual Transform getCameraTransform() {
		return cameraTransform;
	}
	
	/// <summary>
	/// Caches the first tagged player. Returns false while none exists.
	/// </summary>
	protected bool findPlayer() {
		if (playerTransform != null) {
			return true;
		}
		
		// PLAYER FINDING BLOCK
		GameObject[] playerObj = PrefabSpawner.FindGameObjectsWithTag("Player");
		if (playerObj == null || playerObj.Length == 0) return false;
		playerTransform = playerObj[0].transform;
		
		return playerTransform != null;
	}
	
	protected virtual void OnTriggerEnter() {
		mainCameraScript.enterZone(this);
	}

	protected virtual void OnTriggerExit() {
		mainCameraScript.exitZone(this);
	}
}
