using UnityEngine;

public class CameraZoneTunnel : CameraZone {

	public Transform[] waypoints;
	
	private float lastProgress;
	
	private bool isPlayerInside;
	private bool isBehindThePlayerInTermsOfProgress;
	
	public bool doShowGizmos = true;

	protected override void init() {
		base.init();
		
		displayName = "CAMERA ZONE TUNNEL";
		
		// The camera is a child of the zone and starts at its position until getCameraTransform
		// moves it.
		cameraTransform = new GameObject().transform;
		cameraTransform.parent = transform;
		cameraTransform.position = transform.position;;
	}
	
	public override Transform getCameraTransform() {
		
		if (!findPlayer()) return cameraTransform; // the player may spawn after the zone was entered
		//get floating point progress and use as index to iterpolate inbetween waypoints
		float progress = measureProgress(playerTransform);
		// Progress is a fractional waypoint index: 2.4 means 40% of the way from waypoint 2 to 3.
		// Ahead of the player, lower=2, upper=3, outer=4. Behind the player, lower=3, upper=2,
		// outer=1. The camera always trails or leads the player by one segment.
		int lowerIndex = isBehindThePlayerInTermsOfProgress ? Mathf.CeilToInt(progress) : Mathf.FloorToInt(progress);
		int upperIndex = isBehindThePlayerInTermsOfProgress ? Mathf.FloorToInt(progress) : Mathf.CeilToInt(progress);
		int outerIndex = Mathf.Clamp(isBehindThePlayerInTermsOfProgress ? upperIndex-1 : upperIndex+1, 0, waypoints.Length-1);
		
		//smooth progress value; ahead at a whole number it is 0, so the camera is on the outer waypoint
		float blendValue = isBehindThePlayerInTermsOfProgress ? progress-Mathf.Floor(progress) : Mathf.Ceil(progress)-progress;
		
		//setting position and target
		cameraTransform.position = Vector3.Lerp(waypoints[outerIndex].position, waypoints[upperIndex].position, blendValue);
		
		if( Debug.isDebugBuild ) Debug.Log("CameraZoneTunnel: Player progress along path ["+progress+"], isBehind ["+isBehindThePlayerInTermsOfProgress+"], front ["+lowerIndex+"], middle ["+upperIndex+"], back ["+outerIndex+"]");
		
		// A whole-number progress makes floor equal ceil, so lowerIndex cannot serve as a look
		// target. Look at the neighbour on the player's side instead.
		if ( lowerIndex == upperIndex ) //at an edge
			cameraTransform.LookAt( waypoints[ Mathf.Clamp( isBehindThePlayerInTermsOfProgress ? lowerIndex+1 : lowerIndex-1, 0, waypoints.Length-1 ) ].position);
		else	
			cameraTransform.LookAt( waypoints[lowerIndex].position);

			
		//cache values for editor gizmos
		lastProgress = progress;
		
		return cameraTransform;
	}

	protected override void OnTriggerEnter() {
		bool isPlayerFound = findPlayer(); // the player may spawn after Start
		base.OnTriggerEnter();
		isPlayerInside = true;
		// Entered before the player spawned: the player's own entry picks the side.
		if (!isPlayerFound) return;
		
		//figure out if we need to clamp from below or from above - whichi side is closer?
		int closestIndex = -1;
		float minDist = float.PositiveInfinity;
		for(int i=0; i<waypoints.Length; i++){
			float dist = Vector3.Distance(playerTransform.position, waypoints[i].position);
			if( dist < minDist){ minDist = dist; closestIndex = i; }
		}
		
		// Entering nearer the low-index end means the player travels towards higher indices, so
		// the camera follows from behind. Integer division: with 5 waypoints, only indices 0 and 1
		// count as behind.
		bool isBehind = closestIndex < waypoints.Length/2;
		isBehindThePlayerInTermsOfProgress = isBehind;
	}

	//measure decimal distance between and delegate
	private float measureProgress(Transform traveller) {
	
		float[] distance = new float[waypoints.Length];
		int bestIndex = -1;
		float minDist = float.PositiveInfinity;
		for(int i=0; i<waypoints.Length; i++){
			distance[i] = Vector3.Distance(traveller.position, waypoints[i].position);
			if( distance[i] < minDist){ minDist = distance[i]; bestIndex = i; }
		}
		
		//which index is above the closest and which is below?
		int lowerIndex = -1, upperIndex = -1;
		if( bestIndex == 0 ){
			lowerIndex = 0;
			upperIndex = 1;
		}
		else if( bestIndex == waypoints.Length-1 ){
			lowerIndex = waypoints.Length-2;
			upperIndex = waypoints.Length-1;
		}
		else
		{
			int other = distance[bestIndex+1] > distance[bestIndex-1] ? bestIndex-1 : bestIndex+1;
			lowerIndex = Mathf.Min(bestIndex, other);
			upperIndex = Mathf.Max(bestIndex, other);
		}
		
		return lowerIndex + measureDecimalBetween(waypoints[lowerIndex], waypoints[upperIndex], traveller);
	}
	
	private float measureDecimalBetween(Transform pointA, Transform pointB, Transform traveller) {
		
		//shortest distance from point to line is where we should be
		float distTraveled = Vector3.Distance(pointA.position, ClosestPointOnLine(traveller.position, pointA.position, pointB.position));;
		float distTotal = Vector3.Distance( pointA.position, pointB.position );
		
		return Mathf.Clamp01( distTraveled / distTotal );
	}
	
	private static Vector3 ClosestPointOnLine(Vector3 point, Vector3 lineStart, Vector3 lineEnd) {
	    Vector3 l = lineEnd - lineStart;   //Line
	    Vector3 v = point - lineStart;      //Vector from start of line to point
	
	    // Subtracting this from point gives lineStart + l * t, the foot of the perpendicular on
	    // the infinite line.
	    Vector3 proj = v - l * (Vector3.Dot(v, l) / l.sqrMagnitude);  //Projection of v onto l
		
		return ClampToSegmentBounds(point - proj, lineStart, lineEnd); //fix for end points of the line
	}
	
	/// <summary>
	/// Clamps each axis to the segment's bounding box. A point on the line beyond an end therefore
	/// snaps exactly to that end, which keeps the fraction inside 0..1.
	/// </summary>
	private static Vector3 ClampToSegmentBounds(Vector3 value, Vector3 a, Vector3 b) {
		value.x = Mathf.Clamp(value.x, Mathf.Min(a.x, b.x), Mathf.Max(a.x, b.x));
		value.y = Mathf.Clamp(value.y, Mathf.Min(a.y, b.y), Mathf.Max(a.y, b.y));
		value.z = Mathf.Clamp(value.z, Mathf.Min(a.z, b.z), Mathf.Max(a.z, b.z));
		return value;
	}

	protected override void OnTriggerExit() {
		base.OnTriggerExit();
		isPlayerInside = false;
	}
	
	private void OnDrawGizmos(){
		if ( ! doShowGizmos ) return;
		
		//editor debug stuff
		Gizmos.color = Color.yellow;
		for (int i=0; i<waypoints.Length; i++){
			Gizmos.DrawSphere(waypoints[i].position, 0.3f);
			if(i!=0) Gizmos.DrawLine(waypoints[i-1].position, waypoints[i].position);
		}
		
		// Draws from the cached progress, so it is stale whenever getCameraTransform is not being
		// called.
		if( isPlayerInside ){
			int lowerIndex = isBehindThePlayerInTermsOfProgress ? Mathf.FloorToInt(lastProgress) : Mathf.CeilToInt(lastProgress);
			int upperIndex = Mathf.Clamp(isBehindThePlayerInTermsOfProgress ? lowerIndex-1 : lowerIndex+1, 0, waypoints.Length-1);
		
			float blendValue = isBehindThePlayerInTermsOfProgress ? lastProgress-Mathf.Floor(lastProgress) : Mathf.Ceil(lastProgress)-lastProgress;
			Vector3 markerPosition = Vector3.Lerp(waypoints[upperIndex].position, waypoints[lowerIndex].position, blendValue);
						
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(markerPosition, 0.3f);
		}
	}
}
