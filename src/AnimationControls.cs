/*
 * Plays looping run and idle animations based on how far the object moved since the last frame,
 * with the lower body on layer 1 and the upper body on layer 2. Update measures horizontal speed,
 * sets run playback speeds and crossfades the lower body. LateUpdate then crossfades the upper
 * body unless stopAnimatingUpper has turned that off.
 */
using UnityEngine;

public class AnimationControls : MonoBehaviour {
	
	public Vector3 positionLastFrame;
	
	private bool doRun = false;
	
	private AnimationState lowerRun;
	private AnimationState lowerIdle;
	
	private AnimationState upperRun;
	private AnimationState upperIdle;
	
	public float lowerRunAnimSpeed = 1.2f;
	public float lowerIdleAnimSpeed = 1f;
	public string lowerIdleAnimName = "idle_02";
	public string lowerRunAnimName = "run_lower";
	
	public float upperRunAnimSpeed = 1.2f;
	public float upperIdleAnimSpeed = 1f;
	public string upperIdleAnimName = string.Empty; // optional
	public string upperRunAnimName = "run_upper";
	
	public float movementAnimSpeedRatio = 4f;
	
	private bool doAnimateUpper = true;
	
	// Use this for initialization
	void Start () {
		lowerIdle = setUpAnim(lowerIdleAnimName, 1);
		lowerRun = setUpAnim(lowerRunAnimName, 1);

		upperIdle = setUpAnim(upperIdleAnimName, 2);
		upperRun = setUpAnim(upperRunAnimName, 2);
			
	}
	
	/// <summary>
	/// Returns null for a missing clip; later playback checks these states before crossfading, so
	/// any clip may be absent.
	/// </summary>
	private AnimationState setUpAnim( string animName, int animLayer )
	{
		AnimationState animState = animation[animName];
		if( animState == null ) return null;
		
		
		animState.wrapMode = WrapMode.Loop;
		animState.layer = animLayer;
		
		return animState;
	}
	
	// Update is called once per frame
	void Update () {
		
		float dX = Mathf.Abs(positionLastFrame.x - transform.localPosition.x);
		float dZ = Mathf.Abs(positionLastFrame.z - transform.localPosition.z);
		
		// last frames position for next frame
		positionLastFrame = transform.localPosition;
		
		// Speed here is the sum of x and z change per second in local space, not the straight-line
		// distance.
		float vel = (dX + dZ) / Time.deltaTime;
		
		doRun = vel > .2f;
		
		if( doRun ) {
			// With speed 8 and ratio 4 the factor is 2, so the lower run plays at 2 * 1.2 = 2.4;
			// the clamp keeps slow runs at a factor of at least 0.2.
			float ratioValue = Mathf.Clamp(vel/movementAnimSpeedRatio, .2f, 99f);
			
			if( upperRun != null ) upperRun.speed = ratioValue * upperRunAnimSpeed;
			if( lowerRun != null ) lowerRun.speed = ratioValue * lowerRunAnimSpeed;
			
			
		}
		
		updateLowerMovement();
	}
	
	void LateUpdate()
	{
		updateUpperMovement();
	}
	
	private void updateUpperMovement()
	{
		if( !doAnimateUpper ) return;
		
		if( doRun ) {
			if( upperRun != null ) animation.CrossFade(upperRunAnimName);
			
		} else if( upperIdle != null ) {
			animation.CrossFade(upperIdleAnimName);
		} else if( upperRun != null ) {
			animation.Stop(upperRunAnimName);
		}
	}
	
	private void updateLowerMovement()
	{
		if( doRun ) {
			if( lowerRun != null )
				animation.CrossFade(lowerRunAnimName);
		} else if( lowerIdle != null ) {
			animation.CrossFade(lowerIdleAnimName);
		}
	}
	
	public void startAnimatingUpper()
	{
		doAnimateUpper = true;
	}
	
	/// <summary>
	/// Stops both upper clips at once and blocks the LateUpdate crossfades until
	/// startAnimatingUpper is called.
	/// </summary>
	public void stopAnimatingUpper()
	{
		animation.Stop(upperRunAnimName);
		animation.Stop(upperIdleAnimName);
		
		doAnimateUpper = false;
	}
}
