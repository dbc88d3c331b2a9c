/*
 * Scales the stored bounds' center and size component-wise by the local scale only, ignoring
 * rotation, position and parent scale.
 */
using UnityEngine;

public class WeaponBoundingCube : MonoBehaviour
{
	public Bounds bounds;
	
	public Bounds relativeBoundingCube
	{
		get 
		{
			Vector3 newSize = multiplyVector3(this.bounds.size, this.transform.localScale);
			Vector3 newCenter = multiplyVector3(this.bounds.center, this.transform.localScale);
			return new Bounds(newCenter, newSize);
		}
	}
	
	private Vector3 multiplyVector3(Vector3 a, Vector3 b){
		return new Vector3(a.x*b.x, a.y*b.y, a.z*b.z);
	}
}
