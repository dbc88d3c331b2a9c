using UnityEngine;

public class SelectAreaPlanarInputTracker {
	private const float SWIPE_TIME = .7f;
	public delegate void SwipeDirectionReturnFunction();
	
	private SwipeDirectionReturnFunction onUpFunction;
	private SwipeDirectionReturnFunction onDownFunction;
	private SwipeDirectionReturnFunction onLeftFunction;
	private SwipeDirectionReturnFunction onRightFunction;

	private bool wasMouseDown = false;
	
	private Vector2 previousTouchPos = new Vector2();
	private Vector2 touchStartPos = new Vector2();
	private Vector2 mouseStartPos = new Vector2();
	
	private float fingerTouchStartTime = 0;
	private float mousePressStartTime = 0;
	private int touchTracked = -1;

	/// <summary>
	/// Returns drag ratios from -1 to 1 on each axis. Mouse input is checked before touch. Zero
	/// means nothing is being dragged, or the press is still inside the swipe window.
	/// </summary>
	public Vector2 update(Rect screenRectToTrackIn)
	{
		// Try to track mouse clicks.
		Vector2 ratios = trackMouse(screenRectToTrackIn);
		if (ratios != Vector2.zero)
		{
			// We were successful at tracking mouse clicks and can stop here!
			return ratios;
		}
		
		// Try to track touches.
		ratios = trackTouches(screenRectToTrackIn);
		if (ratios != Vector2.zero)
		{
			// We were successful at tracking touches and can stop here!
			return ratios;
		}	
		
		// Couldn't track anything
		return Vector2.zero;
	}
	
	/// <summary>
	/// A press that ends, or leaves the rect, within SWIPE_TIME counts as a swipe. Its direction
	/// runs from the start point to the current mouse position.
	/// </summary>
	private Vector2 trackMouse(Rect screenRectToTrackIn)
	{
		// Make sure that the mouse is held down and in the viewport rect.
		if (!Input.GetMouseButton(0) || !screenRectToTrackIn.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
		{
			if (wasMouseDown && Time.realtimeSinceStartup - mousePressStartTime < SWIPE_TIME)
			{
				inputSwipe(((new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)) - mouseStartPos).normalized);
			}
			// Any frame without a held button inside the rect resets the press, so the next press
			// starts a new timer.
			wasMouseDown = false;
			// Mouse is not down! We really can't track anything.
			return Vector2.zero;
		}
		
		// The mouse was not down before, but is down now.
		// This is the first frame that the mouse was pressed, so lets save the press position and return 0,0
		if (!wasMouseDown)
		{
			// Position uses Screen.height minus y, so the mouse start point has the same
			// orientation as the later drag positions.
			wasMouseDown = true;
			mousePressStartTime = Time.realtimeSinceStartup;
			mouseStartPos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			return Vector2.zero;
		}
		
		// Not enough time has passed to be allow for a swipe drag.
		if (Time.realtimeSinceStartup - mousePressStartTime < SWIPE_TIME)
		{
			return Vector2.zero;
		}
		
		// The mouse was down before, so now it is a drag.
		return ratioByRect(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y), 
									mouseStartPos, 
									screenRectToTrackIn);
	}
	
	/// <summary>
	/// Only one finger, matched by fingerId, is tracked at a time. Other touches are ignored until
	/// it lifts.
	/// </summary>
	private Vector2 trackTouches(Rect screenRectToTrackIn)
	{
		// If we are tracking a touch, then don't allow other touches to be tracked.
		if (touchTracked != -1)
		{
			// Check to see if the finger is still pressing.
			bool isBeingTracked = false;
			foreach (Touch touch in Input.touches)
			{
				if (touch.fingerId == touchTracked)
				{
					isBeingTracked = true;
					break;
				}
			}
			
			// If the finger is no longer being tracked, then make sure that we check for swipes and reset our tracker
			if (!isBeingTracked)
			{
				// The lifted finger is no longer in Input.touches. The swipe direction therefore
				// uses the last position seen while it was down.
				touchTracked = -1;
				
				if (Time.realtimeSinceStartup - fingerTouchStartTime < SWIPE_TIME)
				{
					inputSwipe((previousTouchPos-touchStartPos).normalized);
				}
			}
		}
	
		// Loop through all of the finger touches, and return once you find one that you are tracking.
		foreach (Touch touch in Input.touches)
		{			
			// Touches, as the mouse above, are flipped to the rect's top-down space.
			Vector2 touchPos = new Vector2(touch.position.x, Screen.height - touch.position.y);
			// A lot of conditionals basically say this.
			// If we are not currently tracking a touch, then we can track this one.
			// If it is our finger being tracked, then update the ratios and return.
			// Otherwise, move on to the next.
			if (touch.fingerId != touchTracked && 
				(touchTracked != -1 || !screenRectToTrackIn.Contains(touchPos)))
			{
				continue;
			}
			
			// The start point and start time are saved only when a new touch is first adopted.
			if (touchTracked == -1)
			{
				// We must not be tracking this touch yet.
				// Save the position when we started touching and save it as our tracked touch index.
				touchStartPos = touchPos;
				fingerTouchStartTime = Time.realtimeSinceStartup;
			}
			touchTracked = touch.fingerId;
			
			// Save the previous touch position for our dragging calculations.
			previousTouchPos = touchPos;
			
			// We need enough time to pass to signify that it could be a drag.
			if (Time.realtimeSinceStartup - fingerTouchStartTime < SWIPE_TIME)
			{
				// return zero because we havent tracked enough time for it to be a drag.
				// This is so that we can test for swiping.
				return Vector2.zero;
			}
			
			return ratioByRect(previousTouchPos, touchStartPos, screenRectToTrackIn);
		}
		
		// We are not tracking any finger presses.
		return Vector2.zero;
	}
	
	/// <summary>
	/// Each axis maps to 0..1 toward the far edge and to -1..0 toward the near edge, both measured
	/// from the start point. Example: rect x 0, width 100, start 40. Position 70 gives 30/60 = 0.5.
	/// Position 20 gives 20/40 - 1 = -0.5.
	/// </summary>
	private Vector2 ratioByRect(Vector2 position, Vector2 start, Rect containingRect)
	{
		Vector2 ratios = Vector2.zero;
		
		if (position.x > start.x)
		{
			float trackingWidth = containingRect.width - (start.x - containingRect.x);
			ratios.x = Mathf.Clamp01((position.x - start.x)/(trackingWidth));
		}
		else
		{
			float trackingWidth = start.x - containingRect.x;
			ratios.x = Mathf.Clamp01((position.x - containingRect.x)/trackingWidth) - 1;
		}
		
		if (position.y > start.y)
		{
			float trackingHeight = containingRect.height - (start.y - containingRect.y);
			ratios.y = Mathf.Clamp01((position.y - start.y)/trackingHeight);
		}
		else
		{
			float trackingHeight = start.y - containingRect.y;
			ratios.y = Mathf.Clamp01((position.y - containingRect.y)/trackingHeight) - 1;
		}
		
		return ratios;
	}
	
	/// <summary>
	/// x is tested before y, and a component must exceed .75. A diagonal swipe at 45 degrees has
	/// components of about .707, so it fires no handler.
	/// </summary>
	private void inputSwipe(Vector2 swipeNormal)
	{
		if (swipeNormal.x > .75f)
		{
			if (onLeftFunction != null) 
				onLeftFunction();
		}
		else if (swipeNormal.x < -.75f)
		{
			if (onRightFunction != null) 
				onRightFunction();
		}
		else if (swipeNormal.y > .75f)
		{
			if (onUpFunction != null)
				onUpFunction();
		}
		else if (swipeNormal.y < -.75f)
		{
			if (onDownFunction != null)
				onDownFunction();
		}
	}
	
	/// <summary>
	/// Clears both mouse and touch state without firing a swipe.
	/// </summary>
	public void stopTracking()
	{
		touchTracked = -1;
		wasMouseDown = false;
	}
	
	public void setOnLeftSwipeFunction(SwipeDirectionReturnFunction onLeftFunction)
	{
		this.onLeftFunction = onLeftFunction;
	}
	
	public void setOnRightSwipeFunction(SwipeDirectionReturnFunction onRightFunction)
	{
		this.onRightFunction = onRightFunction;
	}
	
	public void setOnUpSwipeFunction(SwipeDirectionReturnFunction onUpFunction)
	{
		this.onUpFunction = onUpFunction;
	}
	
	public void setOnDownSwipeFunction(SwipeDirectionReturnFunction onDownFunction)
	{
		this.onDownFunction = onDownFunction;
	}
}
