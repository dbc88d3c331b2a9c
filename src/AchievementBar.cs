using UnityEngine;

/// <summary>
/// One row of the achievement lists: the achievement's title, how far it has got in percent, and
/// a tick once it is completed.
/// </summary>
public class AchievementBar
{
	private GUIEd_Object barObj;
	private GUIEd_Object titleTextObj;
	private GUIEd_Object progressTextObj;
	private GUIEd_Object completedIconObj;

	public AchievementBar(GUIEd_Object barObj)
	{
		this.barObj = barObj;
		titleTextObj = barObj.GetGUIObject("TitleLabel");
		progressTextObj = barObj.GetGUIObject("ProgressLabel");
		completedIconObj = barObj.GetGUIObject("CompletedIcon");
	}

	public void displayAchievement(Achievement achievement)
	{
		// The title uses the same string as the achievement's notification.
		titleTextObj.textid = Facades<LocalisationFacade>.Instance.GetString("Achievement/" + achievement.achievementName);
		titleTextObj.PollTextProperties();

		progressTextObj.textid = Mathf.FloorToInt(achievement.Progress * 100.0f) + "%";
		progressTextObj.PollTextProperties();

		completedIconObj.isVisible = achievement.HasCompleted;
	}

	public void enableDisable(bool doEnable)
	{
		barObj.isActive = doEnable;
	}
}
