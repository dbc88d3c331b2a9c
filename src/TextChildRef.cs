/*
 * Remembers a text object's offset from a parent's starting position and places it again at that
 * offset plus the parent's displacement, setting its text again along the way.
 */
using UnityEngine;

public class TextChildRef
{
    public TextChildRef(GUIObject textChild, Vector3 parentStartPos)
    {
        this.textChild = textChild;
        relativeStartingPosition = textChild.gameObject.transform.position - parentStartPos;
        textObj = textChild.monoObject;
    }

    public void moveWithParent(Vector3 parentRelativePosToStart)
    {
        // The object is moved to the origin, and its text is set to empty and back to the same
        // value (so the assignment is a change), before it is placed at its final position.
        textChild.gameObject.transform.position = Vector3.zero;

        // reassign the text so it gets rebuilt
        string text = textObj.textid;
        textObj.textid = string.Empty;
        textObj.textid = text;

        textChild.gameObject.transform.position = relativeStartingPosition + parentRelativePosToStart;
    }

    private Vector3 relativeStartingPosition;
    private GUIObject textChild;
    private GUIEd_Object textObj;
}
