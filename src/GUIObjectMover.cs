/*
 * Animates a GUI object's position and size with an ease curve. move and resize record start and
 * end values and restart a shared clock. update, called every frame, waits out the delay, advances
 * the clock and interpolates whichever animations are active. Both animations share delay,
 * moveTime and currentMoveTime, so starting one while the other runs restarts the clock for both.
 * Sizes are given in screen units and converted to bounds units through the bounds-to-screenBounds
 * ratio measured at that moment. The constructor also records text-bearing descendants with their
 * offsets from the object's starting position.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIObjectMover {
	public GUIObjectMover(GUIEd_Object guiEdObject){
		guiObject = guiEdObject._object;

        startTransformPos = guiObject.gameObject.transform.position;

        textChildren = new List<TextChildRef>();
        getTextChildren(guiObject.monoObject);
	}

    /// <summary>
    /// Depth-first walk of the transform hierarchy. The recursion passes the child's GUIEd_Object
    /// component, so a child without one returns at the null check, and anything below it is never
    /// visited.
    /// </summary>
    private void getTextChildren(GUIEd_Object parent)
    {
        if (parent == null)
        {
            return;
        }

        for (int c = 0; c < parent.transform.childCount; c++)
        {
            Transform child = parent.transform.GetChild(c);
            GUIEd_Object guiChild = child.GetComponent<GUIEd_Object>();

            if (guiChild != null)
            {
                // Only descendants whose _object has textData are recorded.
                if (guiChild._object.textData != null)
                {
                    textChildren.Add(new TextChildRef(guiChild._object, startTransformPos));
                }
            }

            getTextChildren(guiChild);
        }
    }
    
    /// <summary>
    /// The start is the object's position at call time, so calling move again mid-animation
    /// continues from wherever the object currently is.
    /// </summary>
    public void move(float moveTime, Vector2 newPos, float delay = 0)
    {
        this.delay  =   delay;
        currentMoveTime =   0.0f;
        this.moveTime   =   moveTime;
        isMoving    =   true;

        startPos    =   guiObject.gameObject.transform.position;
        endPos      =   newPos;
    }

    /// <summary>
    /// Applies at once as an offset. If a move is running, the next update overrides it, because
    /// that update computes its offset toward the lerped target.
    /// </summary>
    public void setPosition(Vector2 position)
    {
        Vector2 currentPos = guiObject.gameObject.transform.position;
        Vector2 positionDifference = position - currentPos;
        moveWithChildren(guiObject.gameObject.transform, positionDifference);
    }

    public void setSize(Vector2 newSize)
    {
        setSizeRatio();
        // The minimum keeps bounds above zero so later ratios stay finite. For example, bounds
        // width 200 over screen width 400 gives a ratio of 0.5, so newSize.x 300 becomes a bounds
        // width of 150.
        guiObject.bounds.width = Mathf.Max(newSize.x * sizeRatio.x, 0.000001f);
        guiObject.bounds.height = Mathf.Max(newSize.y * sizeRatio.y, 0.000001f);
        guiObject.monoObject.PollBounds();
    }

    public Rect getRect()
    {
        return guiObject.screenBounds;
    }

    private void setSizeRatio()
    {
        Vector2 actualSize = new Vector2(guiObject.bounds.width, guiObject.bounds.height);
        Rect screenBounds = guiObject.screenBounds;
        Vector2 screenSize = new Vector2(screenBounds.width, screenBounds.height);

        sizeRatio = new Vector2(actualSize.x / screenSize.x, actualSize.y / screenSize.y);
    }

    public void resize(float moveTime, Vector2 newSize, float delay = 0)
    {
        this.delay = delay;
        currentMoveTime = 0.0f;
        this.moveTime = moveTime;
        isResizing = true;

        // The start size is read from screenBounds, which matches the screen units that endSize is
        // given in.
        startSize = new Vector2(guiObject.screenBounds.width, guiObject.screenBounds.height);
        endSize = newSize;
    }
    
    public void update()
    {
        // Before any move or resize, both times are 0, so update returns at once.
        if(currentMoveTime >= moveTime)
        {
            return;
        }

        if(delay > 0)
        {
            // The delay counts down with Time.deltaTime, while the animation clock uses
            // AudioFacade.REAL_DELTA_TIME. The frame that uses up the delay still returns, so the
            // animation starts on the next frame.
            delay -= Time.deltaTime;
            return;
        }
            
        currentMoveTime += AudioFacade.REAL_DELTA_TIME;
        float easePercent = EaseFunc_FAST_IN_SLOW_OUT(Mathf.Clamp01(currentMoveTime / moveTime));

        if(isMoving == true)
        {
            Vector2 tempPos = Vector2.Lerp(startPos, endPos, easePercent);

            Vector2 currentPos = guiObject.gameObject.transform.position;
            Vector2 positionDifference = tempPos - currentPos;
            moveWithChildren(guiObject.gameObject.transform, positionDifference);
        }

        if(isResizing == true)
        {
            // The ratio is measured again every frame, because the previous frame's bounds change
            // also changes screenBounds.
            setSizeRatio();

            Vector2 tempSize = Vector2.Lerp(startSize, endSize, easePercent);

            guiObject.bounds.width = Mathf.Max(tempSize.x * sizeRatio.x, 0.000001f);
            guiObject.bounds.height = Mathf.Max(tempSize.y * sizeRatio.y, 0.000001f);
        }

        // easePercent reaches 1 only once currentMoveTime covers moveTime. Clearing both flags
        // means a later call animates only what that call sets.
        if(easePercent >= 1.0f)
        {
            isMoving = false;
            isResizing = false;
        }
    }

    /// <summary>
    /// Shifts only the parent transform in x and y. Unity child transforms move with it.
    /// </summary>
    private void moveWithChildren(Transform parent, Vector2 move)
    {
        parent.position += new Vector3(move.x, move.y, 0);
    }

    /// <summary>
    /// Passes the parent's displacement from its start to each recorded text child.
    /// </summary>
    private void setTextChildrenPosition(Vector3 parentPosRelativeToStart)
    {
        foreach(TextChildRef tcr in textChildren)
        {
            tcr.moveWithParent(parentPosRelativeToStart);
        }
    }

    /// <summary>
    /// Maps 0 to 0 and 1 to 1 while front-loading progress. For example, t = 0.5 gives (1 -
    /// cos(π/2)) / 2 = 0.5, cubed 0.125, so 0.875.
    /// </summary>
    private float EaseFunc_FAST_IN_SLOW_OUT(float t)
    {
        return 1.0f - Mathf.Pow((1.0f - Mathf.Cos((1.0f - t) * Mathf.PI)) / 2.0f, 3.0f);
    }
    
    private GUIObject guiObject;

	private float delay;
	private float moveTime;
	private float currentMoveTime;
    private Vector2 startPos;
	private Vector2 endPos;
    private Vector2 sizeRatio;
    private Vector2 startSize;
    private Vector2 endSize;
	private bool isMoving;
    private bool isResizing;
    /// <summary>
    /// Captured once in the constructor, this is the origin for the text children's stored offsets.
    /// </summary>
    private Vector3 startTransformPos;

    private List<TextChildRef> textChildren;
}
