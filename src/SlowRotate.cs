/*
 * Spins the object about the Y axis at 90 degrees per second, whatever the frame rate.
 */
using UnityEngine;

public class SlowRotate : MonoBehaviour {

	void Update () {
		Vector3 euler = transform.eulerAngles;
		euler.y += Time.deltaTime * 90;
		transform.eulerAngles = euler;
	}
}
