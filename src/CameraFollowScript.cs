/*
 * Moves the camera after a player-tagged object each frame. The current follow style first writes
 * a target pose onto a helper transform, and the real transform then eases toward that pose. The
 * eased position is clamped on the ground plane to the containment areas and, if set, to a height
 * cap. A second helper, the gyroscope, gives the orientation for the behind and pivot styles;
 * after each move it is reset behind the camera so the public forward and right vectors follow the
 * camera's horizontal heading. Camera zones take control through enterZone and exitZone, which
 * keep a list of the zones the player is in. Scenery between the camera and the player is either
 * faded out through CameraObstruction entries or avoided by steepening the camera's elevation.
 * Start creates both helpers and the zone list, so it must run before Update or any zone call.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CameraFollowScript : MonoBehaviour {
	/// <summary>
	/// Set to Camera.main in Start, swapped to a zone's own camera by enterZone, and restored by
	/// exitZone.
	/// </summary>
	public static Camera CurrentCamera;

	private static Vector2 WEB_CAMERA = new Vector2(-4.4f, 12.36f);
	private static Vector2 IPHONE_CAMERA = new Vector2(-4.4f, 12.36f);

	// Convenience var to set the height/distance of the camera to look at the player
	public Transform centerOfMap;
	public Transform target;
	/// <summary>
	/// The Vector2 fills x and y and leaves z at 0. y is the height above the focus point, and x is
	/// the offset along the gyroscope's forward, so -4.4 puts the camera 4.4 units back from it.
	/// Start overwrites this value.
	/// </summary>
	public Vector3 heightAndLateralDistance = WEB_CAMERA;
	/// <summary>
	/// Baseline taken in Start after any mirroring. The UP avoid mode keeps this magnitude and the
	/// sign of this x.
	/// </summary>
	public Vector3 initHeightAndLateralDistance;
	public bool doInvertX;
	/// <summary>
	/// Zero means no height cap.
	/// </summary>
	public float maximumYPosition;
	
	public EFollowStyle defaultStyle = EFollowStyle.SMOOTH_BEHIND_MOTION_THROTTLED;
	public EFollowStyle currentStyle = EFollowStyle.SMOOTH_BEHIND_MOTION_THROTTLED;
	public float distanceInFrontOfPlayerToFocus = 1;
	/// <summary>
	/// Ground-plane areas, with x and z stored as x and y. The camera may move freely inside any
	/// one of them; outside all of them it is pulled to the nearest clamped point.
	/// </summary>
	public CameraContainemntArea[] cameraLimits;
	
	// CACHE VARS
	private Quaternion lastRotation;
	private Quaternion initialRotation;
	/// <summary>
	/// Focus point from the previous frame. The distance from it gives the player's speed for the
	/// motion-throttled blends.
	/// </summary>
	private Vector3 targetLastPosition;
	private Transform desiredCameraTransform;
	private Transform gyroscope;

	public CameraZone currentCameraZone;
	/// <summary>
	/// Zones in the order they were entered; exitZone falls back to the first one left in the list.
	/// </summary>
	private List<CameraZone> occupiedZones;

	/// <summary>
	/// Holds one entry per faded material. Entries remove themselves from this list once their
	/// material is restored.
	/// </summary>
	internal List<CameraObstruction> cameraObstructions = new List<CameraObstruction>();

	public EAvoidType avoidType = EAvoidType.TRANSPARENT;
	private float initHeightAngle;
	private float heightAngle;
	private bool showKeys;

	void Start() {
		// The platform choice is made before the mirroring below, so the sign flip applies to
		// whichever value is chosen.
		heightAndLateralDistance = Application.isEditor || Application.isWebPlayer || Application.platform == RuntimePlatform.IPhonePlayer ? WEB_CAMERA : IPHONE_CAMERA;
		if (doInvertX) {
			// Mirrors the camera to the other side of the player. heightAngle below is the same
			// on either side.
			heightAndLateralDistance.x = -heightAndLateralDistance.x;
		}
		initHeightAndLateralDistance = heightAndLateralDistance;
		// Elevation of the camera above the player, measured from its own side. With x = ±4.4
		// and y = 12.36 this is atan2(12.36, 4.4) ≈ 1.23 rad (about 70°). The UP avoid mode
		// raises this angle from here and lowers it back to here.
		heightAngle = initHeightAngle = Mathf.Atan2(heightAndLateralDistance.y, Mathf.Abs(heightAndLateralDistance.x));
		currentStyle = defaultStyle;

		CurrentCamera = Camera.main;
		initialRotation = transform.rotation;
		lastRotation = transform.rotation;

		// CACHE INIT
		gyroscope = new GameObject().transform;
		gyroscope.parent = transform;
		gyroscope.position = transform.position;
		gyroscope.gameObject.name = "Gyroscope";
		
		// The style logic writes the target pose here every frame, and the real transform eases
		// toward it. The UP avoid mode raycasts from this target pose rather than from the current
		// one. It sits beside the camera, not under it, so the camera's own moves leave it as
		// written.
		desiredCameraTransform = new GameObject().transform;
		desiredCameraTransform.parent = transform.parent;
		desiredCameraTransform.position = transform.position;
		desiredCameraTransform.rotation = transform.rotation;
		desiredCameraTransform.gameObject.name = "Desired Camera Position";

		occupiedZones = new List<CameraZone>();

		updateCameraLimitAreaDetection();
	}

	/// <summary>
	/// A point distanceInFrontOfPlayerToFocus ahead of the player along its desired facing. For
	/// example, with the default 1, a player at the origin facing +z gives (0, 0, 1). With no
	/// player controller or target, it is a point ahead of the camera itself.
	/// </summary>
	private Vector3 targetFocusPoint {
		get {
			if (PlayerController.Instance == null || target == null) {
				return transform.position + transform.forward * distanceInFrontOfPlayerToFocus;
			}
			return target.position + PlayerController.Instance.desiredFacingDirection * distanceInFrontOfPlayerToFocus;
		}
	}

	void Update() {
		// IF no tranform return
		if (!target) {
			// The tag is searched every frame until a player is found.
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			if (player) {
				target = player.transform;
			} else {
				return;
			}
		}

		// A frame with no time (the game paused) leaves the camera as it is: the styles below
		// divide by the frame's time.
		if (Time.deltaTime == 0) {
			return;
		}

		// Fraction of the remaining gap to close this frame. At 60 fps, 0.0167 / 0.25 ≈ 0.067, so
		// about 6.7% per frame; a frame of 0.25 s or longer snaps all the way.
		float time = Mathf.Clamp01(Time.deltaTime / 0.25f);
		switch (currentStyle) {
			case EFollowStyle.STATIC:
				desiredCameraTransform.position = targetFocusPoint + heightAndLateralDistance;
				desiredCameraTransform.LookAt(targetFocusPoint);
				break;
			case EFollowStyle.ZONE_CONTROLLED:
				// The zone's moveTime replaces 0.25 as the easing span. This needs
				// currentCameraZone to be set, which enterZone does.
				time = Mathf.Clamp01(Time.deltaTime / currentCameraZone.moveTime);

				Transform camTransform = currentCameraZone.getCameraTransform();
				desiredCameraTransform.position = camTransform.position;
				desiredCameraTransform.rotation = camTransform.rotation;
				break;
			case EFollowStyle.SMOOTH_BEHIND:
			case EFollowStyle.SMOOTH_BEHIND_MOTION_THROTTLED:
				Vector3 playerPosition = targetFocusPoint;
				// Player speed divided by 4 and clamped: 2 units/s gives 0.5, and 4 units/s or
				// more gives 1. A still player gives 0.
				float motionMagnitude = Mathf.Clamp01(Vector3.Distance(targetLastPosition, playerPosition) / (4f * Time.deltaTime));
				// The heading blends toward the player's rotation at a quarter of the easing rate.
				// In the throttled style it is also scaled by speed, so a still player leaves the
				// camera angle where it is.
				Quaternion rot = Quaternion.Lerp(lastRotation, target.rotation, currentStyle == EFollowStyle.SMOOTH_BEHIND_MOTION_THROTTLED ? time * motionMagnitude * .25f : time * .25f);
				gyroscope.rotation = rot;

				Vector3 desiredPos = playerPosition;
				desiredPos.y += heightAndLateralDistance.y;
				// With a negative x this places the camera behind the blended heading.
				desiredPos += gyroscope.forward * heightAndLateralDistance.x;
				desiredCameraTransform.position = desiredPos;
				desiredCameraTransform.LookAt(playerPosition);

				lastRotation = rot;
				targetLastPosition = playerPosition;
				break;
			case EFollowStyle.CENTER_MAP_PIVOT:
			case EFollowStyle.INVERTED_CENTER_MAP_PIVOT:
				Vector3 playerPosition2 = targetFocusPoint;

				// CENTER_MAP_PIVOT puts the gyroscope at the map center, at player height, facing
				// the player, so a negative x sets the camera back toward the center. INVERTED
				// puts it at the player, at center height, facing the center, so the camera ends
				// up on the far side from the center.
				Vector3 gyroscopePosition = currentStyle == EFollowStyle.INVERTED_CENTER_MAP_PIVOT ? playerPosition2 : centerOfMap.position;
				gyroscopePosition.y = currentStyle == EFollowStyle.INVERTED_CENTER_MAP_PIVOT ? centerOfMap.position.y : playerPosition2.y;
				gyroscope.position = gyroscopePosition;
				gyroscope.LookAt(currentStyle == EFollowStyle.INVERTED_CENTER_MAP_PIVOT ? centerOfMap.transform : target);
				
				Vector3 desiredPos2 = playerPosition2;
				desiredPos2.y += heightAndLateralDistance.y;
				desiredPos2 += gyroscope.forward * heightAndLateralDistance.x;
				desiredCameraTransform.position = desiredPos2;
				desiredCameraTransform.LookAt(playerPosition2);
				break;
			case EFollowStyle.TAG_CONTEXTUAL_CLOSEST:
			case EFollowStyle.TAG_CONTEXTUAL_AVERAGE:
				// When a dead enemy is removed, i-- makes the element that shifted into slot i get
				// checked too.
				List<GameObject> enemies = new List<GameObject>(PrefabSpawner.FindGameObjectsWithTag("Enemy"));
				for (int i = 0; i < enemies.Count; i++) {
					Actor enemy = enemies[i].GetComponent<Actor>();
					if (enemy != null && enemy.IsDead) {
						enemies.RemoveAt(i);
						i--;
					}
				}
				Vector3 focusPoint = Vector3.zero;
				// With no living enemies, only the heading is blended as in the throttled style,
				// and the focus stays on the usual point ahead of the player.
				if (!(enemies != null && enemies.Count > 0)) {
					// follow smoothbehind on enemies not found
					focusPoint = targetFocusPoint;
					float motionMagnitude2 = Mathf.Clamp01(Vector3.Distance(targetLastPosition, focusPoint) / (4f * Time.deltaTime));
					Quaternion rot2 = Quaternion.Lerp(lastRotation, target.rotation, time * motionMagnitude2 * .25f);
					gyroscope.rotation = rot2;
				} else {
					// compute swings
					Vector3 meanPosition = Vector3.zero;
					// The code below treats index 0 as the nearest enemy and the last index as the
					// farthest, using squared distances.
					List<GameObjectAndDistance> gameObjectDistances = SortList.SortListByDistance(enemies, target.gameObject, true);
					if (currentStyle == EFollowStyle.TAG_CONTEXTUAL_CLOSEST || gameObjectDistances.Count == 1) {
						meanPosition = gameObjectDistances[0].objectInQuestion.transform.position - target.position;
					} else { 
						// Weights are linear in squared distance, nearest 1 and farthest 0. For
						// example, 4, 9 and 16 give a span of 12 and weights 1, about 0.58, and 0.
						float minDist = gameObjectDistances[0].squareDistanceToObject;
						float maxDist = gameObjectDistances[gameObjectDistances.Count - 1].squareDistanceToObject - minDist;
						foreach (GameObjectAndDistance gab in gameObjectDistances) {
							meanPosition += (gab.objectInQuestion.transform.position - target.position) * (1f - ((gab.squareDistanceToObject - minDist) / maxDist));
						}
					}
					// Flattened to the ground plane and reduced to a direction.
					meanPosition.y = 0;
					meanPosition.Normalize();
					
					focusPoint = target.position;
					// The gyroscope still sits behind the camera, where the end of the previous
					// frame put it. It looks at a point offset from the camera toward the enemies,
					// so its forward mixes the camera's flat heading with the enemy direction.
					gyroscope.LookAt(transform.position + meanPosition * distanceInFrontOfPlayerToFocus);
				}

				Vector3 desiredPos3 = focusPoint;
				desiredPos3.y += heightAndLateralDistance.y;
				desiredPos3 += gyroscope.forward * heightAndLateralDistance.x;
				desiredCameraTransform.position = desiredPos3;
				desiredCameraTransform.LookAt(focusPoint);

				lastRotation = gyroscope.rotation;
				targetLastPosition = focusPoint;

				// The enemy-aware styles ease three times slower than the others.
				time /= 3f;
				break;
		}

		transform.rotation = Quaternion.Lerp(transform.rotation, desiredCameraTransform.rotation, time);
		transform.position = Vector3.Lerp(transform.position, desiredCameraTransform.position, time);
		Vector3 newPosition = transform.position;
		// Only x and z are clamped; the Vector2's y carries z.
		Vector2 positionAfterClamping = clampNewPosition(new Vector2(newPosition.x, newPosition.z));
		newPosition.x = positionAfterClamping.x;
		newPosition.z = positionAfterClamping.y;
		if (maximumYPosition != 0) {
			newPosition.y = Mathf.Min(maximumYPosition, newPosition.y);
		}

		transform.position = newPosition;
		// Refreshes each area's inside flag, which the gizmo colors read.
		updateCameraLimitAreaDetection();

		// Puts the gyroscope behind the camera at the camera's height and aims it at the camera.
		// getForwardVector and getRightVector then give the camera's heading flattened to
		// horizontal.
		Vector3 pos = transform.position - transform.forward;
		pos.y = transform.position.y;
		gyroscope.position = pos;
		gyroscope.LookAt(transform.position);

		switch(avoidType) {
			case EAvoidType.TRANSPARENT:
				// TAKE RAYCAST HITS
				foreach (RaycastHit hit in getObstructionRaycastHits(transform)) {
					foreach(Material mat in hit.collider.renderer.materials) {
						bool alreadyObstructing = false;
						foreach(CameraObstruction co in cameraObstructions) {
							if (co.material == mat) {
								alreadyObstructing = true;
								break;
							}
						}
						if (!alreadyObstructing) {
							cameraObstructions.Add(new CameraObstruction(mat));
						}
					}
				}
				// UPDATE ALL COLLIDING OBJECTS
				for (int i = cameraObstructions.Count - 1; i >= 0; i--) {
					cameraObstructions[i].update();
				}
				break;
			case EAvoidType.UP:
				// The ray starts from the target pose, not the eased one. The angle rises at π/2
				// rad per second while blocked, up to vertical, and falls back to the start angle
				// when clear. From about 1.23 rad, reaching vertical takes about 0.22 s.
				if (getObstructionRaycastHits(desiredCameraTransform).Length > 0 && heightAngle < Mathf.PI / 2) {
					heightAngle += Time.deltaTime * Mathf.PI / 2;
				}
				if (getObstructionRaycastHits(desiredCameraTransform).Length == 0 && heightAngle > initHeightAngle) {
					heightAngle -= Time.deltaTime * Mathf.PI / 2;
				}
				// Keeps the camera at the original distance from the player, about 13.1 units for
				// (-4.4, 12.36), and on its own side, and only changes the angle.
				heightAndLateralDistance.y = Mathf.Sin(heightAngle) * initHeightAndLateralDistance.magnitude;
				heightAndLateralDistance.x = Mathf.Sign(initHeightAndLateralDistance.x) * Mathf.Cos(heightAngle) * initHeightAndLateralDistance.magnitude;
				break;
		}
	}

	/// <summary>
	/// Only the STATIC style snaps here, moving the camera at once with no easing; the other styles
	/// are left untouched.
	/// </summary>
	public void clampToPosition() {
		switch (currentStyle) {
			case EFollowStyle.STATIC:
				desiredCameraTransform.position = targetFocusPoint + heightAndLateralDistance;
				desiredCameraTransform.LookAt(targetFocusPoint);
				transform.position = desiredCameraTransform.position;
				transform.rotation = desiredCameraTransform.rotation;
				break;
		}	
	}

	/// <summary>
	/// Returns the proposal unchanged when there are no limits or when it lies inside any area.
	/// Otherwise it clamps the proposal into each area and keeps the candidate nearest to it. For
	/// example, a rectangle spanning x 0..10 turns (12, 5) into (9.999, 5).
	/// </summary>
	private Vector2 clampNewPosition(Vector2 proposedNewPosition) {
		if (cameraLimits == null || cameraLimits.Length == 0) {
			return proposedNewPosition;
		}
		foreach(CameraContainemntArea area in cameraLimits) {
			if (isPositionInArea(area, proposedNewPosition)) {
				return proposedNewPosition;
			}
		}

		List<Vector2> clampedPositions = new List<Vector2>();
		foreach(CameraContainemntArea area in cameraLimits) {
			Vector2 clampedPosition = new Vector2();
			if (area.isCircle) {
				Vector2 offsetFromCenter = proposedNewPosition - area.circleCenter;
				// A circle pulls the point along the line from its center to just inside the
				// radius.
				clampedPosition = area.circleCenter + offsetFromCenter.normalized * area.circleRadius * .9999f; // results of normalized vectors can be .99... so there might be artifacts happening here
			} else {
				// top vals can be -.00000x so there might be edge cases here
				clampedPosition.x = Mathf.Clamp(proposedNewPosition.x, area.squareArea.x, area.squareArea.x + area.squareArea.width * .9999f); 
				clampedPosition.y = Mathf.Clamp(proposedNewPosition.y, area.squareArea.y, area.squareArea.y + area.squareArea.height * .9999f);
			}
			
			clampedPositions.Add(clampedPosition);
		}

		// Vector2.zero marks that no candidate has been chosen yet, so the first candidate is
		// always taken.
		Vector2 closestPosition = Vector2.zero;
		for (int i = 0; i < clampedPositions.Count; i++) {
			if (closestPosition == Vector2.zero || Vector2.Distance(proposedNewPosition, closestPosition) > Vector2.Distance(proposedNewPosition, clampedPositions[i])) {
				closestPosition = clampedPositions[i];
			}
		}

		return closestPosition;
	}
	
	/// <summary>
	/// Tests the camera's ground-plane position against every area and stores the result in each
	/// area's flag.
	/// </summary>
	void updateCameraLimitAreaDetection() {
		Vector2 camPos = new Vector2(transform.position.x, transform.position.z);
		foreach(CameraContainemntArea area in cameraLimits) {
			area.isCameraInArea = isPositionInArea(area, camPos);
		}
	}
	
	/// <summary>
	/// A circle includes its edge; a rectangle uses Rect.Contains with x and z as x and y.
	/// </summary>
	bool isPositionInArea(CameraContainemntArea area, Vector2 position) {
		if (area.isCircle) {
			return Vector2.Distance(position, area.circleCenter) <= area.circleRadius;
		}
		return area.squareArea.Contains(position);
	}

	public Vector3 getForwardVector() {
		return gyroscope.forward;
	}

	public Vector3 getRightVector() {
		return gyroscope.right;
	}

	/// <summary>
	/// The zone entered last takes control. Each call appends, so a zone entered twice is listed
	/// twice and needs two exits to leave.
	/// </summary>
	public void enterZone(CameraZone camZoneEntered) {
		currentCameraZone = camZoneEntered;
		
		// If the camera zone has a camera object, take control of it
		if (currentCameraZone.zoneCamera != null) {
			CurrentCamera = currentCameraZone.zoneCamera;
		}
		
		currentStyle = EFollowStyle.ZONE_CONTROLLED;
		
		occupiedZones.Add(camZoneEntered);
	}

	/// <summary>
	/// Leaving a zone that is not in control only drops it from the list. Leaving the controlling
	/// zone hands control to the earliest remaining zone, or restores the default style and camera.
	/// </summary>
	public void exitZone(CameraZone camZoneExited) {
		occupiedZones.Remove(camZoneExited);
		
		if (camZoneExited != currentCameraZone) return;
		
		if (occupiedZones.Count != 0) {
			currentCameraZone = occupiedZones[0];
			CurrentCamera = occupiedZones[0].zoneCamera != null ? occupiedZones[0].zoneCamera : Camera.main;
			currentStyle = EFollowStyle.ZONE_CONTROLLED;
		} else {
			currentCameraZone = null;
			CurrentCamera = Camera.main;
			currentStyle = defaultStyle;
			// Resets the blend start to the player's heading, so the smooth styles do not ease
			// from a stale angle. This needs a target.
			lastRotation = target.rotation;
		}
	}
	
	/// <summary>
	/// Cycles STATIC, SMOOTH_BEHIND, throttled, center pivot, inverted pivot, tag average and back
	/// to STATIC. It also sets the default, so leaving a zone returns to the chosen style.
	/// ZONE_CONTROLLED and TAG_CONTEXTUAL_CLOSEST match no case and stay as they are.
	/// </summary>
	public void cycleFollowStyle() {
		switch (currentStyle) {
			case EFollowStyle.STATIC:
				currentStyle = EFollowStyle.SMOOTH_BEHIND;
				defaultStyle = EFollowStyle.SMOOTH_BEHIND;
				// Starts the heading blend from where the camera points now.
				lastRotation = transform.rotation;
				break;
			case EFollowStyle.SMOOTH_BEHIND:
				currentStyle = EFollowStyle.SMOOTH_BEHIND_MOTION_THROTTLED;
				defaultStyle = EFollowStyle.SMOOTH_BEHIND_MOTION_THROTTLED;
				break;
			case EFollowStyle.SMOOTH_BEHIND_MOTION_THROTTLED:
				currentStyle = EFollowStyle.CENTER_MAP_PIVOT;
				defaultStyle = EFollowStyle.CENTER_MAP_PIVOT;
				break;
			case EFollowStyle.CENTER_MAP_PIVOT:
				currentStyle = EFollowStyle.INVERTED_CENTER_MAP_PIVOT;
				defaultStyle = EFollowStyle.INVERTED_CENTER_MAP_PIVOT;
				break;
			case EFollowStyle.INVERTED_CENTER_MAP_PIVOT:
				currentStyle = EFollowStyle.TAG_CONTEXTUAL_AVERAGE;
				defaultStyle = EFollowStyle.TAG_CONTEXTUAL_AVERAGE;
				break;
			case EFollowStyle.TAG_CONTEXTUAL_AVERAGE:
				currentStyle = EFollowStyle.STATIC;
				defaultStyle = EFollowStyle.STATIC;
				transform.rotation = initialRotation;
				break;
		}
	}

	/// <summary>
	/// Casts from the given transform toward the center of the target collider's bounds, as far as
	/// the target's pivot, against the Scenery layer only. It keeps only hits that have a renderer
	/// and needs a target with a collider.
	/// </summary>
	public RaycastHit[] getObstructionRaycastHits(Transform from) {
		// SORT HITS AND REMOVE HITS WITHOUT RENDER COMPONENTS
		List<RaycastHit> obstructingHits = new List<RaycastHit>();
		foreach (RaycastHit hit in Physics.RaycastAll (from.position, 
														target.collider.bounds.center - from.position,
														Vector3.Distance (from.position, target.position),
														1 << LayerMask.NameToLayer ("Scenery"))) {
			if (hit.collider.renderer) {
				obstructingHits.Add(hit);
			}
		}
		return obstructingHits.ToArray();
	}

	/// <summary>
	/// Draws each area 15 units above the camera, green when the camera is inside it and red
	/// otherwise. It uses a temporary object that is destroyed before returning.
	/// </summary>
	void OnDrawGizmosSelected() {
		if (cameraLimits == null || cameraLimits.Length == 0) {
			return;
		}
		updateCameraLimitAreaDetection();

		Transform graphTransform = new GameObject().transform;
		foreach(CameraContainemntArea area in cameraLimits) {
			Gizmos.color = area.isCameraInArea ? Color.green : Color.red;
			if (area.isCircle) {
				graphTransform.position = new Vector3(area.circleCenter.x, transform.position.y + 15, area.circleCenter.y);

				Actor.drawArc(graphTransform, graphTransform.position + graphTransform.forward, area.circleRadius, graphTransform, 180, 36, Gizmos.color);
			} else {
				// draws a square
				float maxX = area.squareArea.x + area.squareArea.width;
				float maxZ = area.squareArea.y + area.squareArea.height;
				float minX = area.squareArea.x;
				float minZ = area.squareArea.y;
				Gizmos.DrawLine(new Vector3(maxX, transform.position.y + 15, maxZ), new Vector3(minX, transform.position.y + 15, maxZ));
				Gizmos.DrawLine(new Vector3(minX, transform.position.y + 15, maxZ), new Vector3(minX, transform.position.y + 15, minZ));
				Gizmos.DrawLine(new Vector3(minX, transform.position.y + 15, minZ), new Vector3(maxX, transform.position.y + 15, minZ));
				Gizmos.DrawLine(new Vector3(maxX, transform.position.y + 15, minZ), new Vector3(maxX, transform.position.y + 15, maxZ));
			}
		}
		DestroyImmediate(graphTransform.gameObject);
	}
}

/// <summary>
/// On construction, switches a material to a fade shader and records the material's starting alpha.
/// Each update() fades the material down while the camera's ray still hits it and back up when it
/// does not. At the starting alpha, it restores the shader and removes itself from the camera's
/// list.
/// </summary>
internal class CameraObstruction {
	private const float MIN_ALPHA = 0f;

	public Material material;
	private Shader originalShader;
	private CameraFollowScript cam;

	private float currentAlpha = 1f;
	/// <summary>
	/// Taken from the alpha of _Color when the material has that property, otherwise left at 1.
	/// </summary>
	private float initialAlpha = 1f;
	private const float FADE_TIME = .35f;

	public CameraObstruction(Material material) {
		this.material = material;
		
		if (material.HasProperty("_Color")) {
			initialAlpha = material.color.a;
		}
		currentAlpha = initialAlpha;
		originalShader = material.shader;
		// Requires that the main camera carries CameraFollowScript; a zone's own camera does not.
		cam = Camera.main.GetComponent<CameraFollowScript>();
		
		// INIT ALPHA SHADER
		Shader alphaShader = Shader.Find("Custom/FadeOut");
		if (material.shader.name == "Custom/TextureAtlas/Diffuse") {
			alphaShader = Shader.Find("Custom/TextureAtlas/Fadeout");
		}
		material.shader = alphaShader;
	}

	/// <summary>
	/// With a starting alpha of 1, each step at 60 fps is about 0.048, so a full fade takes 0.35 s.
	/// The limit is checked before subtracting, so alpha can end slightly below 0.
	/// </summary>
	public void update() {
		// CHECK IF TARGET IS STILL COLLIDING WITH THIS
		if (isColliding) {
			if (currentAlpha > MIN_ALPHA) {
				currentAlpha -= fadeAmount;
			}
		} else {
			// IF it's NOT colliding, raise back to base
			currentAlpha += fadeAmount;
		}

		// RELEASE THIS OBJECT IF IT'S BACK TO DEFAULT
		if (currentAlpha >= initialAlpha) {
			// After release, the alpha is still written once more to the material under its
			// original shader.
			material.shader = originalShader;
			cam.cameraObstructions.Remove(this);
		}

		// SET ALPHA BASED ON THE CURRENT CALC
		material.SetFloat("_Alpha", currentAlpha);
	}

	/// <summary>
	/// Scaled by the starting alpha, so a fade from any starting value spans FADE_TIME.
	/// </summary>
	private float fadeAmount {
		get {
			return Time.deltaTime * initialAlpha / FADE_TIME;
		}
	}

	/// <summary>
	/// Casts again from the camera's own transform, so every entry adds one raycast per frame.
	/// </summary>
	private bool isColliding {
		get {
			foreach (RaycastHit hit in cam.getObstructionRaycastHits(cam.transform)) {
				foreach (Material mat in hit.collider.renderer.materials) {
					if (mat == material) return true;
				}
			}
			return false;
		}
	}
}
