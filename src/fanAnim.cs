using UnityEngine;

public class fanAnim : MonoBehaviour {
	
	public bool xAxis;
	public bool yAxis = true;
	public bool zAxis;
	private string rotateAxis = "yAxis";
	public float fanSpeed = 1f;
	private Vector3 verticalaxis;
	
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
		// The last flag set wins, so with several axis flags ticked the order is z over y over x.
		// The axis is captured once in world space and does not follow later re-orientation.
		switch (rotateAxis) {
			case "xAxis":
        	verticalaxis = transform.TransformDirection(Vector3.left);
			break;
			case "yAxis":
	        verticalaxis = transform.TransformDirection(Vector3.up);
			break;
			case "zAxis":
	        verticalaxis = transform.TransformDirection(Vector3.forward);
			break;
		}
	}
	
	void Update () {
    	transform.RotateAround(transform.position, verticalaxis, fanSpeed * Time.deltaTime);
	}
}
