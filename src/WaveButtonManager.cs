/*
 * Manages one wave-select button. The constructor finds five difficulty icons, three medal icons
 * and a label under the button. setIcons then shows at most one icon of each kind, using the
 * wave's statistic and the player's difficulty for that level. enableDisable is passed through to
 * a ButtonManager.
 */
using UnityEngine;

public class WaveButtonManager
{
	private const int DIFFICULTY_ICONS = 5;
	private const int MEDAL_ICONS = 3;
	
	public GUIEd_Object buttonObject;
	private ButtonManager buttonManager;
	
	private GUIEd_Object[] medalVisibilityObjs;
	private GUIEd_Object[] difficultyVisibilityObjs;
	
	private GUIEd_Object buttonLabel;
	
	public WaveButtonManager(GUIEd_Object buttonObj)
	{
		this.buttonObject = buttonObj;
		buttonManager = new ButtonManager(buttonObj);
		
		difficultyVisibilityObjs = new GUIEd_Object[DIFFICULTY_ICONS];
		for (int i=0;i<DIFFICULTY_ICONS;i++)
		{
			// Children are named with two-digit suffixes that start at 01, for example
			// Difficulty_01 through Difficulty_05.
			difficultyVisibilityObjs[i] = buttonObj.GetGUIObject( string.Format("Difficulty_{0:D2}",i+1) );
		}
		
		medalVisibilityObjs = new GUIEd_Object[MEDAL_ICONS];
		for (int i=0;i<MEDAL_ICONS;i++)
		{
			// Medal children are named the same way, Medal_01 through Medal_03.
			medalVisibilityObjs[i] = buttonObj.GetGUIObject( string.Format("Medal_{0:D2}",i+1) );
		}
		
		buttonLabel = buttonObj.GetGUIObject("Label");
	}
	
	public string buttonNumberLabelText
	{
		get
		{
			return buttonLabel.textid;
		}
	}
	
	public void enableDisable(bool doEnable)
	{
		buttonManager.enableDisable(doEnable);
	}
	
	/***********************/
    /* SET ICONS           */
    /***********************/    
	public void setIcons(Statistic waveStat, WaveSettings waveSettings, int levelNumber)
	{
		// First set medal icons.
		for(int i=0;i<medalVisibilityObjs.Length;i++)
		{
			// Every medal is hidden first, so at most one is left showing.
			medalVisibilityObjs[i].isVisible = false;
			// A StatValue of 2 gives index 1 and shows the second medal; a value of 0, or one
			// above 3, leaves every medal hidden.
			if (i == (int)(waveStat.StatValue -1))
				medalVisibilityObjs[i].isVisible = true;
		}
		
		// Second set difficulty icons
		int difficultySetting = Facades<PlayerDataFacade>.Instance.difficultyLevel(waveSettings.getPowerLevelForLevel(levelNumber));
		for(int i=0;i<difficultyVisibilityObjs.Length;i++)
		{
			difficultyVisibilityObjs[i].isVisible = false;
			// The difficulty is a zero-based index, so 0 shows Difficulty_01; an index outside 0
			// to 4 hides every difficulty icon.
			if (i == difficultySetting)
			{
				difficultyVisibilityObjs[i].isVisible = true;
			}
		}
	}
}
