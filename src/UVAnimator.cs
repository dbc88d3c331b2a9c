using UnityEngine;

public class UVAnimator : MonoBehaviour {
	
	float	uvXPos;
	float	uvYPos;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	uvXPos= Random.Range(0.0f,1.0f);
	// Always zero, so only the horizontal offset jumps each frame.
	uvYPos = Random.Range(0.0f,0.0f);
	
	// renderer.material gives this renderer its own material instance.
	renderer.material.mainTextureOffset = new Vector2(uvXPos, uvYPos);
	}
}
