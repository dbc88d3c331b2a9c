/*
 * Chooses the idle, walk or run animation each frame from how far the object moved since the
 * previous frame and cross-fades to it; Start sets the idle clip to loop.
 */
using UnityEngine;

public class BasicAnimationControls : MonoBehaviour 
{
	public string idleAnimName;
	public string walkAnimName;
	public string runAnimName;
	public float walkAnimSpeed = 1.0f;
	public float walkAnimThreashhold = 0.01f;
	public float runAnimSpeed = 0.8f;
	public float runAnimThreashhold = 0.0455f;
	private Vector3 positionLastFrame;

	void Start()
	{
		AnimationState idleAnim = animation[idleAnimName];
		if(idleAnim != null )
		{
			idleAnim.wrapMode = WrapMode.Loop;
		}
	}

	void Update() 
	{
		Vector3 deltaPosition = positionLastFrame - transform.position;
		if(Mathf.Abs(deltaPosition.x) > walkAnimThreashhold || Mathf.Abs(deltaPosition.z) > walkAnimThreashhold)
		{
			// Only horizontal movement starts walking, but this run test uses the full distance
			// moved in one frame. With the default 0.0455, a 0.03 step walks and a 0.05 step runs.
			if(deltaPosition.magnitude < runAnimThreashhold)
			{
				animation[walkAnimName].speed = walkAnimSpeed;
				animation.CrossFade(walkAnimName);
			}
			else
			{
				animation[runAnimName].speed = runAnimSpeed;
				animation.CrossFade(runAnimName);
			}
		}
		else
		{
			animation.CrossFade(idleAnimName);
		}
		positionLastFrame = transform.position;
	}
}
