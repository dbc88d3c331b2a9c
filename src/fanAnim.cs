/*
 * Spins the object continuously around one of its own local axes at fanSpeed degrees per second.
 */
using UnityEngine;

public class fanAnim : MonoBehaviour {
	
	public bool xAxis;
	public bool yAxis = true;
	public bool zAxis;
	private string rotateAxis = "yAxis";
	public float fanSpeed = 1f;
	private Vector3 spinAxis;
	
	/// <summary>
	/// When several axis flags are set, z wins over y and y over x; the chosen axis is fixed in
	/// world space at Start.
	/// </summary>
	void Start () {
		if (xAxis == true) {
			rotateAxis = "xAxis";
		}
		if (yAxis == true) {
			rotateAxis = "yAxis";
		}
		if (zAxis == true) {
			rotateAxis = "zAxis";
		}
		switch (rotateAxis) {
			case "xAxis":
        	spinAxis = transform.TransformDirection(Vector3.left);
			break;
			case "yAxis":
	        spinAxis = transform.TransformDirection(Vector3.up);
			break;
			case "zAxis":
	        spinAxis = transform.TransformDirection(Vector3.forward);
			break;
		}
	}
	
	void Update () {
    	transform.RotateAround(transform.position, spinAxis, fanSpeed * Time.deltaTime);
	}
}
