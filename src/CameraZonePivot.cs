using UnityEngine;

//same concept as a cameraZone, but instead of zone cameras we have zone pivots
public class CameraZonePivot : CameraZone {
	protected override void init() {
		displayName = "CAMERA ZONE PIVOT";
	}
	
	/// <summary>
	/// The pivot camera stays where it is placed and only turns to face a point ahead of the
	/// player.
	/// </summary>
	public override Transform getCameraTransform() {
		if (!findPlayer()) return cameraTransform;
		
		Vector3 focusPoint = playerTransform.position + playerTransform.forward * mainCameraScript.distanceInFrontOfPlayerToFocus;
		cameraTransform.LookAt(focusPoint);
		
		return cameraTransform;
	}
}
