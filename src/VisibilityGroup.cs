/*
 * Wraps a GUI object so that reading or writing visibility goes straight to its isActive flag.
 */
using UnityEngine;

public class VisibilityGroup 
{	
	public GUIEd_Object edObject;
	public VisibilityGroup(GUIEd_Object obj)
	{
		this.edObject = obj;
	}

	public bool isVisible
    {
        get
        {
			return edObject.isActive;
        }
        set
        {
			edObject.isActive = value;
        }
    }
}
