using UnityEngine;

/// <summary>
/// One of the pair of sound on and sound off buttons; the screen keeps exactly one of them on.
/// </summary>
public class MuteButton
{
	private ButtonManager button;

	public MuteButton(GUIEd_Object buttonObj)
	{
		button = new ButtonManager(buttonObj);
	}

	public void turnOn()
	{
		button.enableDisable(true);
	}

	public void turnOff()
	{
		button.enableDisable(false);
	}
}
