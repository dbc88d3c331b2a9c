/*
 * Turns characters typed into Unity's per-frame input string into button states for a pad whose
 * buttons each send one character on press and another on release. The constructor builds one
 * ControllerButton per key string, and Update must run once per frame before any getter is read,
 * because it first clears every one-frame press flag and then scans Input.inputString. isActive
 * becomes true on any press and turns false after ten seconds of real time with no new press.
 */
using UnityEngine;

/// <summary>
/// Per-button state: isDown stays set from the press character until the release character arrives,
/// while isPressed is true only in the frame the press character was seen.
/// </summary>
internal class ControllerButton
{
	public bool isPressed;
	public bool isDown;
	
	public char upKey;
	public char downKey;
	
	public ControllerButton() { }
	
	/// <summary>
	/// Clears only the one-frame press flag; isDown carries across frames until a release character
	/// is read.
	/// </summary>
	public void Update()
	{
		isPressed = false;
	}
}

public class BluetoothController
{
	
	private const int PRESS_KEY = 0;
	private const int RELEASE_KEY = 1;
	
	public const int UP_BUTTON_IDX = 0;
	public const int DOWN_BUTTON_IDX = 1;
	public const int RIGHT_BUTTON_IDX = 2;
	public const int LEFT_BUTTON_IDX = 3;
	public const int SELECT_BUTTON_IDX = 4;
	public const int START_BUTTON_IDX = 5;
	public const int A_BUTTON_IDX = 6;
	public const int B_BUTTON_IDX = 7;
	
	private const float INACTIVITY_TIME = 10f;
	
	private ControllerButton[] allButtons;
	
	public bool isActive;
	
	/// <summary>
	/// Counts down in real seconds and is restarted at INACTIVITY_TIME by every press.
	/// </summary>
	private float inactivityTimer;

	public BluetoothController (string[] pressAndReleaseKeys)
	{
		allButtons = new ControllerButton[pressAndReleaseKeys.Length];
		for(int i = 0; i < allButtons.Length; ++i)
		{
			allButtons[i] = new ControllerButton();
			// Each string needs at least two chars. Char 0 sets isDown and char 1 clears it.
			allButtons[i].upKey = pressAndReleaseKeys[i][RELEASE_KEY];
			allButtons[i].downKey = pressAndReleaseKeys[i][PRESS_KEY];
		}
	}
	
	public void Update()
	{
		foreach(ControllerButton item in allButtons)
		{
			item.Update();
		}
		
		// Only ticks while above zero, so isActive is cleared once when the timer crosses zero and
		// is not touched again until the next press.
		if (inactivityTimer > 0f)
        {
            inactivityTimer -= AudioFacade.REAL_DELTA_TIME;
	    
            if (inactivityTimer <= 0f)
            {
                isActive = false;
            }
        }
		
		if(Input.inputString == null || Input.inputString.Length == 0)
		{
			return;
		}
		
		foreach(char key in Input.inputString)
		{
			// A released button reacts only to its press character and a held one only to its
			// release character, so a second press character before any release is ignored and
			// does not set isPressed again.
			foreach(ControllerButton item in allButtons)
			{
				if(item.isDown)
				{
					if(key == item.upKey)
					{
						item.isDown = false;
					}
				}
				else
				{
					if(key == item.downKey)
					{
						item.isDown = true;
						item.isPressed = true;
						isActive = true;
						inactivityTimer = INACTIVITY_TIME;
					}
				}
			}
		}
	}
	
	public bool getKeyPress(int keyIdx)
	{
		// The index is clamped into the array, so with eight buttons an index of 9 reads button 7
		// and -1 reads button 0.
		return allButtons[Mathf.Clamp(keyIdx, 0, allButtons.Length - 1)].isPressed;
	}
	
	public bool getKeyDown(int keyIdx)
	{
		return allButtons[Mathf.Clamp(keyIdx, 0, allButtons.Length - 1)].isDown;
	}
	
	public bool upKeyPress
	{
		get{ return getKeyPress(UP_BUTTON_IDX); }
	}
	
	public bool downKeyPress
	{
		get{ return getKeyPress(DOWN_BUTTON_IDX); }
	}
	
	public bool leftKeyPress
	{
		get{ return getKeyPress(LEFT_BUTTON_IDX); }
	}
	
	public bool rightKeyPress
	{
		get{ return getKeyPress(RIGHT_BUTTON_IDX); }
	}
	
	public bool selectKeyPress
	{
		get{ return getKeyPress(SELECT_BUTTON_IDX); }
	}
	
	public bool startKeyPress
	{
		get{ return getKeyPress(START_BUTTON_IDX); }
	}
	
	public bool aKeyPress
	{
		get{ return getKeyPress(A_BUTTON_IDX); }
	}
	
	public bool bKeyPress
	{
		get{ return getKeyPress(B_BUTTON_IDX); }
	}
	
	public bool upKeyDown
	{
		get{ return getKeyDown(UP_BUTTON_IDX); }
	}
	
	public bool downKeyDown
	{
		get{ return getKeyDown(DOWN_BUTTON_IDX); }
	}
	
	public bool leftKeyDown
	{
		get{ return getKeyDown(LEFT_BUTTON_IDX); }
	}
	
	public bool rightKeyDown
	{
		get{ return getKeyDown(RIGHT_BUTTON_IDX); }
	}
	
	public bool selectKeyDown
	{
		get{ return getKeyDown(SELECT_BUTTON_IDX); }
	}
	
	public bool startKeyDown
	{
		get{ return getKeyDown(START_BUTTON_IDX); }
	}
	
	public bool aKeyDown
	{
		get{ return getKeyDown(A_BUTTON_IDX); }
	}
	
	public bool bKeyDown
	{
		get{ return getKeyDown(B_BUTTON_IDX); }
	}
}
