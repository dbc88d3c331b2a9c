using UnityEngine;

// This class magnets you to points. Whatever tugs on you first controls your camera
// It's different as with other cameraZones, it gets the camera on the fly depending on position of the player
public class CameraZoneMagnet : CameraZone {
	// Can be null, which just defaults to the center of the trigger volume
	public Transform magnetPoint;
	public bool isNegative;
	
	private Transform gyroscope;
	private float distanceFromCenter;
	private Vector2 heightAndLateralDistancePoint;
	
	protected override void init() {
		base.init();
		displayName = "CAMERA ZONE MAGNET";
		
		// Per-zone pose that is returned to the follow script and rebuilt on every call.
		gyroscope = new GameObject().transform;
		gyroscope.parent = transform;
		gyroscope.position = transform.position;
		
		// IF no magnet point, make a target magnetPoint at the center of the trigger volume
		if (magnetPoint == null) {
			magnetPoint = new GameObject().transform;
			magnetPoint.position = collider.bounds.center;
			magnetPoint.parent = transform;
		}
		
		// Taking the max x/z dimensions and giving them a radius value for optimization
		Vector3 colliderSize = collider.bounds.size;
		// A 10 x 6 footprint gives a radius of 5. Points beyond it are treated as being at the
		// edge.
		distanceFromCenter = Mathf.Max(colliderSize.x, colliderSize.z) / 2f;
		
		// Used for Lerp of the height and lateral distance values
		heightAndLateralDistancePoint = new Vector2(0, mainCameraScript.heightAndLateralDistance.x + mainCameraScript.heightAndLateralDistance.y);
	}
	
	// Since this orients the camera in a special way, it can't take control of the camera as cameraZone.cs does
	// Instead it has to return a camera per zone camera in an ad-hoc way, or forego it altogether.
	public override Transform getCameraTransform() {
		if (!findPlayer()) {
			return gyroscope;
		}
		
		// Equals 0 at the radius edge and 1 at magnetPoint. Halfway out it gives 1 - cos 45° ≈
		// 0.29, so the pull grows quickly near the centre.
		float pull = 1f - Mathf.Cos((1-Mathf.Clamp01(Vector3.Distance(playerTransform.position, magnetPoint.position) / distanceFromCenter)) * 90f * Mathf.Deg2Rad); // inverted parabola
		// lerp script vars based on distance from the magnetPoint
		Vector2 lerpedHeightAndLateralDistance = Vector2.Lerp(mainCameraScript.heightAndLateralDistance, heightAndLateralDistancePoint, pull);
		// pull back toward player based on distance to player from the magnetPoint
		Vector3 behindPosition = playerTransform.position + playerTransform.forward * (mainCameraScript.distanceInFrontOfPlayerToFocus * (1f - pull));
		
		// In general the script should behave as center map pivot, but when the interior of the magnet zone is reached it should behave
		// like a standard follow camera.
		
		Vector3 centerMapPivot = isNegative ? behindPosition : magnetPoint.position;
		// Same pivot rule as the two centre-map styles. isNegative swaps which end of the line
		// holds the pivot.
		centerMapPivot.y = isNegative ? magnetPoint.position.y : behindPosition.y;
		gyroscope.position = centerMapPivot;
		gyroscope.LookAt(isNegative ? magnetPoint.position : behindPosition );
		
		// Do classic transitional Camera
		Vector3 newPosition = behindPosition;
		newPosition.y += lerpedHeightAndLateralDistance.y;
		// Subtracted along the facing axis, opposite to the follow script's addition.
		newPosition -= gyroscope.forward * lerpedHeightAndLateralDistance.x;
		
		gyroscope.position = newPosition;
		gyroscope.LookAt(behindPosition);
		
		return gyroscope;
	}
}
