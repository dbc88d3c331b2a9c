/*
 * Pins an indicator icon to the screen edge, pointing toward a tracked GameObject that is off
 * screen. startTracking sets the target and restarts a slide-in timer. updateTracking, called
 * every frame, returns false without moving the icon when the target is gone, inactive or inside
 * the viewport. Otherwise it clamps the projected point onto the screen, applies the slide-in
 * offset, positions and rotates the icon, and returns true. Visibility goes through a
 * VisibilityGroup built on the icon object.
 */
using UnityEngine;

public class IconManager
{
	public IconManager(GUIEd_Object iconBase){
		iconGUIObject = iconBase._object;
        Rect rect = iconGUIObject.screenBounds;
		iconSize = new Vector2(rect.width, rect.height);
		iconVisibilityGroup = new VisibilityGroup(iconBase);
	}

	public virtual void startTracking(GameObject objectToTrack, Camera cameraToUseForTracking){
        objectTracked = objectToTrack;
		currentMoveInTime = MOVE_IN_TIME;
	}
	
	public bool updateTracking() {
		// A destroyed target compares equal to null in Unity, so the reference is cleared in both
		// cases.
		if (objectTracked == null || !objectTracked.active) {
			objectTracked = null;
			return false;
		}

		Vector3 screenPos = CameraFollowScript.CurrentCamera.WorldToViewportPoint(objectTracked.transform.position);

		// A margin of 0.01 on every side counts points just past the edge as on screen, so no icon
		// is shown for them.
		if(screenPos.x > -0.01f 
			&& screenPos.x < 1.01f
			&& screenPos.y > -0.01f
			&& screenPos.y < 1.01f) {
			return false;
		} 

		// Converts to pixels. y stays bottom-up until the clamp below flips it.
		screenPos.x *= Screen.width;
		screenPos.y *= Screen.height;

		Vector3 objectDir = objectTracked.transform.position - CameraFollowScript.CurrentCamera.transform.position;
		// For a target behind the camera the projection is mirrored through the screen's centre, so
		// it is mirrored back to point the right way.
		if (Vector3.Dot(CameraFollowScript.CurrentCamera.transform.forward, objectDir) <= 0) {
			screenPos.x = Screen.width - screenPos.x;
			screenPos.y = Screen.height - screenPos.y;
		}

		screenPos.x = Mathf.Clamp(screenPos.x, 0, Screen.width - iconSize.x);
		// Flips y to top-down and keeps the whole icon on screen. On an 800x600 screen with a
		// 32-pixel icon, viewport y 1.2 becomes 720, then -120, then clamps to 0 (the top edge).
		screenPos.y = Mathf.Clamp(Screen.height - screenPos.y, 0, Screen.height - iconSize.y);

		if (currentMoveInTime > 0){
			currentMoveInTime -= Time.deltaTime;
			float percent = currentMoveInTime/MOVE_IN_TIME;
			// percent falls from 1 toward 0 over MOVE_IN_TIME. The icon starts up to one icon size
			// further out toward its nearest edge in each axis and slides inward.
			screenPos.x += screenPos.x > Screen.width * 0.5f ? iconSize.x * percent : -iconSize.x * percent;
			screenPos.y += screenPos.y > Screen.height * 0.5f ? iconSize.y * percent : -iconSize.y * percent;
		}
        iconGUIObject.monoObject.xoffset = screenPos.x;
        iconGUIObject.monoObject.yoffset = screenPos.y;

        // Turns y back to bottom-up so the direction from the screen centre matches Vector2 "up".
        Vector2 offsetFromCenter = (new Vector2(screenPos.x, Screen.height - screenPos.y) 
            - new Vector2(Screen.width * 0.5f, Screen.height * 0.5f)).normalized;

        Vector2 up = new Vector2(0, 1);
        float angle = Vector2.Angle(up, offsetFromCenter);
        
        // Vector2.Angle is unsigned (0 to 180), so the side of the centre sets the sign. When x is
        // exactly 0, the previous rotation is kept.
        if(offsetFromCenter.x < 0)
        {
            iconGUIObject.monoObject.imagerot = angle;
        }
        else if (offsetFromCenter.x > 0)
        {
            iconGUIObject.monoObject.imagerot = -(angle);
        }

        iconGUIObject.monoObject.PollImageProperties();  
        iconGUIObject.monoObject.PollBounds();    
        return true;
    }

    /// <summary>
    /// Measures the size again after a refresh, so later clamping uses the current icon dimensions.
    /// </summary>
    public void refreshIconSize()
    {
        iconGUIObject.Refresh( true );

        Rect rect = iconGUIObject.screenBounds;
        iconSize = new Vector2(rect.width, rect.height);
    }

    public virtual bool isVisible
    {
        get
        {
            return iconVisibilityGroup.isVisible;
        }
        
        set
        {
            iconVisibilityGroup.isVisible = value;
        }
    }

    public Vector2 screenPosition
    {
        get
        {
            // Reads the minimum corner of bounds, not screenBounds.
            return new Vector2(iconGUIObject.bounds.rect.xMin, iconGUIObject.bounds.rect.yMin);
        }
    }

    private GUIObject iconGUIObject;
    public GameObject objectTracked;
	
    private Vector2 iconSize;
    private float currentMoveInTime;
	
	private const float MOVE_IN_TIME = 1.5f;
    
    protected VisibilityGroup iconVisibilityGroup;
}
