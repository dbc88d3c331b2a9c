/*
 * Swings a link like a pendulum around a pivot point. Start creates a helper transform at the
 * pivot, parents it to the link's parent, and records the link's distance from it. Each frame the
 * helper is turned one step forward and one step back by the current angular velocity. The link
 * moves to whichever of the two points along the helper's forward axis is lower, copies the
 * helper's angles, and speeds up in that direction.
 */
using UnityEngine;

public class ChainLink : MonoBehaviour 
{
	private const float MAX_Y_DIFF = 0.0026f;
	public Vector3 pivot = Vector3.zero;
	public bool doXRotation;
	public bool doYRotation;
	public bool doZRotation;
	public float angularSpeed = 180;
	private Transform rotationalGyro;
	private Vector3 angularVelocity = Vector3.zero;
	private bool wasLastMovePositive = false;
	private float distance;
	private float nextRatio = 1.0f;

	private void Start()
	{
		if(rotationalGyro == null)
		{
			rotationalGyro = new GameObject().transform;
			rotationalGyro.name = "RotationalGyro";
			rotationalGyro.position = transform.position + pivot;
			rotationalGyro.rotation = transform.rotation;
			rotationalGyro.parent = transform.parent;
		}
		distance = Vector3.Distance(rotationalGyro.position, transform.position);
	}

	private void Update()
	{
		Vector3 positiveTargetPosition = Vector3.zero;
		Vector3 negativeTargetPosition = Vector3.zero;
		Vector3 currentRotation = rotationalGyro.localEulerAngles;

		// Both trial rotations start from the same saved angles, so each candidate is one velocity
		// step away from where the helper was, in opposite directions.
		rotationalGyro.localEulerAngles = currentRotation + angularVelocity * Time.deltaTime;
		positiveTargetPosition = rotationalGyro.position + rotationalGyro.forward * distance;

		rotationalGyro.localEulerAngles = currentRotation - angularVelocity * Time.deltaTime;
		negativeTargetPosition = rotationalGyro.position + rotationalGyro.forward * distance;

		float maxYDiff = Mathf.Max(Mathf.Abs(positiveTargetPosition.y- transform.position.y), Mathf.Abs(negativeTargetPosition.y- transform.position.y));
		// The larger height change is compared with MAX_Y_DIFF scaled by frame time. At deltaTime
		// 0.02 that scale is 0.000052, so a change of 0.000026 gives a ratio of 0.5.
		nextRatio = Mathf.Clamp01(maxYDiff / (MAX_Y_DIFF * Time.deltaTime));

		if(nextRatio < 0.0055f)
		{
			//we don't want them to look completely vertical..
			angularVelocity *= 0.95f;
			return;
		}

		if(negativeTargetPosition.y > positiveTargetPosition.y)
		{
			rotationalGyro.localEulerAngles = currentRotation + angularVelocity * Time.deltaTime;
			transform.position = positiveTargetPosition;
			transform.localEulerAngles = rotationalGyro.localEulerAngles;
			// Only one axis gains speed: X if it is enabled, otherwise Y, and Z whenever neither
			// flag is set.
			if(doXRotation)
			{
				angularVelocity.x += angularSpeed * Time.deltaTime;
			}
			else if(doYRotation)
			{
				angularVelocity.y += angularSpeed * Time.deltaTime;
			}
			else
			{
				angularVelocity.z += angularSpeed * Time.deltaTime;
			}
		}
		else
		{
			rotationalGyro.localEulerAngles = currentRotation - angularVelocity * Time.deltaTime;
			transform.position = negativeTargetPosition;
			transform.localEulerAngles = rotationalGyro.localEulerAngles;
			if(doXRotation)
			{
				angularVelocity.x -= angularSpeed * Time.deltaTime;
			}
			else if(doYRotation)
			{
				angularVelocity.y -= angularSpeed * Time.deltaTime;
			}
			else
			{
				angularVelocity.z -= angularSpeed * Time.deltaTime;
			}
		}
	}
	
	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(transform.position + pivot, 0.01f);
	}
}
