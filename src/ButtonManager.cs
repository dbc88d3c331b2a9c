using UnityEngine;

/// <summary>
/// Wraps an on-screen button. Showing and enabling are one flag, the button's isActive, so a
/// hidden button can never be pressed.
/// </summary>
public class ButtonManager
{
	public GUIObject buttonGUIObject;

	private GUIEd_Object buttonObj;

	public ButtonManager(GUIEd_Object buttonObj)
	{
		this.buttonObj = buttonObj;
		buttonGUIObject = buttonObj._object;
	}

	public void enableDisable(bool doEnable)
	{
		buttonObj.isActive = doEnable;
	}

	public bool isVisible
	{
		get
		{
			return buttonObj.isActive;
		}
		set
		{
			buttonObj.isActive = value;
		}
	}
}
