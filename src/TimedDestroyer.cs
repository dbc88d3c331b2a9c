/*
 * Destroys its object a set number of seconds after the timer starts, and can first shrink it to
 * zero scale; the timer starts from startTimer, or on Awake and on each OnEnable when
 * startTimerOnAwake is set.
 */
using UnityEngine;

public class TimedDestroyer : MonoBehaviour {
	public bool startTimerOnAwake;
	public float time;
	public bool doShrink;
	private float shrinkTime = .2f;
	private Vector3 shrinkVector;
	
	/// <summary>
	/// A value of -1 means no timer is running, so Update does nothing.
	/// </summary>
	private float startTime=-1;
	
	public void Awake(){
		if (startTimerOnAwake)
		{
			startTimer();
		}
	}
	
	public void OnEnable()
	{
		if (startTimerOnAwake)
		{
			startTimer();
		}
	}
	
	public void startTimer(float time, bool doShrink)
	{
		this.time = time;
		this.doShrink = doShrink;
		startTimer();
	}
	
	public void startTimer(){
		startTime = Time.time;
		// Each axis loses the current x scale once per shrinkTime, so with 0.2 s a scale of 1
		// reaches zero about 0.2 s after the delay ends.
		shrinkVector = (Vector3.one*(1/shrinkTime)*gameObject.transform.localScale.x);
	}
	
	private void Update(){
		
		if (startTime != -1 && Time.time > startTime+time)
		{
			if (doShrink)
			{
				gameObject.transform.localScale -= shrinkVector*Time.deltaTime;
				// All axes shrink at the x-based rate, so only x is checked.
				if (gameObject.transform.localScale.x <= 0)
				{
					destroy();
				}
			}
			else
			{	
				destroy();
			}
		}
	}
	
	private void destroy(){
		// Outside play mode the object is removed at once with DestroyImmediate.
		if (Application.isPlaying)
		{
			PrefabSpawner.Destroy(gameObject);
		}
		else
		{
			GameObject.DestroyImmediate(gameObject);
		}
	}
}
