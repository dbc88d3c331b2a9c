using UnityEngine;
using System.Collections;

/// <summary>
/// Cycles a 4x2 sprite sheet: offsetX steps 0..3 by quarters, offsetY steps 0..1 by halves.
/// </summary>
public class FlameThrowerAnimCycle : MonoBehaviour {
	public int offsetX = 0;
	public int offsetY = 0;
	/// <summary>
	/// Set by the coroutine; Update clears it and starts the next wait, so only one timer runs at a
	/// time.
	/// </summary>
	private bool _doUpdate;
	public float frameDelay = 1f;
		
	void Start () {
		StartCoroutine(WaitForNextFrame());
	}
	
	// Update is called once per frame
	void Update () {
		if(_doUpdate) {
			_doUpdate = false;
			//upload new data to texture buffer
			renderer.material.mainTextureOffset = new Vector2((offsetX/4f), (offsetY/2f));
			//doing next step
			offsetX++;
			//if we have last frame in line
			if(offsetX > 3) {
				//change to next line
				offsetX = 0;
				offsetY++;
				//if we have last line
				if(offsetY > 1) {
					offsetY = 0;
				}
			}
			StartCoroutine(WaitForNextFrame());
		}
	}
		
	IEnumerator WaitForNextFrame() {
		yield return new WaitForSeconds(frameDelay);
		_doUpdate = true;
	}
}
