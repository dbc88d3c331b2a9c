/*
 * Records each direct child's local position and rotation once at Start and restores them whenever
 * the object is enabled again, through one PositionAndRotation snapshot per child.
 */
using UnityEngine;

public class OnEnabledChildResetter : MonoBehaviour
{
	PositionAndRotation[] childPositions;
	
	void Start ()
	{
		childPositions = new PositionAndRotation[transform.childCount];
		for (int i = 0; i < transform.childCount; i++)
		{
			childPositions[i] = new PositionAndRotation(transform.GetChild (i));
		}
	}

	void OnEnable ()
	{
		// childPositions is null when the object is enabled before Start has run
		if (childPositions == null) return;

		for (int i = 0; i < transform.childCount; i++)
		{
			// Index i must still be the child captured at Start, so reordering children restores
			// the wrong ones.
			childPositions[i].reset();
		}
	}
}

public class PositionAndRotation 
{
	Vector3 initialPosition;
	Quaternion initialRotation;
	
	Transform transformManaged;
	
	public PositionAndRotation(Transform transformManaged) {
		this.transformManaged = transformManaged;
		
		initialPosition = transformManaged.localPosition;
		initialRotation = transformManaged.localRotation;
	}
	
	public void reset() {
		transformManaged.localPosition = initialPosition;
		transformManaged.localRotation = initialRotation;
	}
}
