using System;
using DeepThought;
using UnityEngine;

/// <summary>
/// Virtual thumb stick. Input is taken relative to where the touch began inside the control area,
/// not relative to the centre of the area.
/// </summary>
public class ControlStickManager {

    public ControlStickManager(GUIObject controlArea, GUIObject stickObject)
    {
        this.controlArea = controlArea;
        this.stickObject = stickObject;

        Rect bounds = stickObject.bounds.rect;
        stickSize = new Vector2(bounds.width, bounds.height);
        stickCenter = new Vector2(bounds.x, bounds.y);
    }

    public void enableDisable(bool doEnable)
    {
        isEnabled = doEnable;

        controlArea.visible = doEnable;
        stickObject.visible = doEnable;
    }

    /// <summary>
    /// Returns a direction scaled by 0 to 1, or zero while disabled. The stick graphic is moved as
    /// a side effect.
    /// </summary>
    public Vector2 update()
    {
        if(!isEnabled)
        {
            return Vector2.zero;
        }

        Vector2 screenTouch = Vector2.zero;
        // Check mouse, so we can test in editor im a panic 
        Rect controlBounds = controlArea.screenBounds;
        
        // platform specific - raw input mouse button clicked & in area, or mouse held onn after starting inside area. 
        if(Application.isEditor == true)
        {
            // Input has its origin at the bottom, while the GUI has it at the top, so y is flipped
            // against the layout screen height.
            Vector2 thisMousePos = new Vector2(Input.mousePosition.x, Facades<GUILayoutFacade>.Instance.ScreenHeight - Input.mousePosition.y);

            // A press has to start inside the area; after that, holding the button keeps tracking
            // even outside the area.
            if(Input.GetMouseButtonDown(0) || (isMouseTracked && Input.GetMouseButton(0)))
            {
                if(controlBounds.Contains(thisMousePos) || isMouseTracked)
                {
                    if(isMouseTracked == false)
                    {
                        proxyCenter = thisMousePos;
                    }
                    screenTouch =   thisMousePos - proxyCenter;
                    isMouseTracked = true;
                }
            }
            else
            {
                isMouseTracked = false; 
            }
        }
        else 
            // mobile - multiple touch
        {
            // check if property found was still present
            if(touchTracked != -1)
            {
                bool stillPresent = false; 
                // A finger that has been lifted drops the tracking, so a new touch can take over
                // the stick.
                foreach(Touch thisTouch in Input.touches)
                {
                    if(thisTouch.fingerId == touchTracked)
                    {
                        stillPresent = true;
                        break;
                    }   
                }
                if(stillPresent == false)
                {
                    touchTracked = -1;
                }
            }

            // iterate through present touches 
            foreach(Touch thisTouch in Input.touches)
            {
                Vector2 thisTouchPos = new Vector2(thisTouch.position.x, Facades<GUILayoutFacade>.Instance.ScreenHeight - thisTouch.position.y);

                // if this touch is our touch, or its not tracking a touch, but inside the control area... 
                if(thisTouch.fingerId == touchTracked || (touchTracked == -1 && controlBounds.Contains(thisTouchPos)))
                {
                    // we're starting the touch... save that spatial pos 
                    if(touchTracked == -1)
                    {
                        proxyCenter =   thisTouchPos;
                    }

                    // then record the displacement from start... 
                    screenTouch =   thisTouchPos - proxyCenter;
                    touchTracked = thisTouch.fingerId;                                      // stay with this touch 

                }
            }
        }

        // then set the new offset, as a ratio of the radius of the control area... 
        float offsetRatio =   Mathf.Max(Mathf.Abs(screenTouch.x) / (controlBounds.width * 0.5f), Mathf.Abs(screenTouch.y) / (controlBounds.height * 0.5f));
        // Magnitude is the larger axis displacement over the half extent, multiplied by 3, so a
        // third of the half width already gives full output.
        offsetRatio = Mathf.Clamp01(offsetRatio * 3.0f);

        // The distance over the free travel radius (half the area minus half the stick) decides
        // whether the graphic gets capped.
        float pixelDistance = screenTouch.magnitude / (controlBounds.width * 0.5f - stickSize.x * 0.5f);
        // if the diatance diagonally is > 1, then we need to cap... 
        if(pixelDistance > 1.0f)
        {
            // cap the screen touch to the edge.... 
            screenTouch = screenTouch.normalized * (controlBounds.width * 0.5f - stickSize.x * 0.5f);
        }
        
        // then set the size of the control... 
        Vector2 gguiOffset = new Vector2(Screen.width / 640.0f, Screen.height / 480.0f);  // no idea... 
        // The stick's y is negated because the transform y runs opposite to the top-down touch
        // coordinates.
        stickObject.gameObject.transform.position = stickCenter + new Vector2(screenTouch.x + 6.5f * gguiOffset.x, -screenTouch.y - 6.5f * gguiOffset.y);

        return screenTouch.normalized * offsetRatio;                                        // return the normalized ratio
    }

    private GUIObject controlArea;
    private GUIObject stickObject;

    private Neuron controlAreaVisibilityNeuron;
    private Neuron stickVisibilityNeuron;

    private Vector2 proxyCenter;
    private Vector2 stickCenter;
    private Vector2 stickSize;
    private int touchTracked = -1;

    private bool isEnabled;
    private bool isMouseTracked;
}
