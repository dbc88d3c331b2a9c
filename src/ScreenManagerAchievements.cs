/*
 * Drives the achievements screen. initialise looks up the labels, buttons, page pips, title bar
 * and four achievement bars once. Each onShow rebuilds the achievement list from the achievements
 * facade, counts the completed ones and works out the page count. Pages hold four achievements
 * each and are drawn by displayAchievementsForPage, which the left and right handlers call with
 * the current index moved by one. The page index is kept between showings, so the screen reopens
 * on the last page viewed, clamped to the new page count.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenManagerAchievements : ScreenManagerBase
{		
	private const int NUM_ACH_BARS = 4;
	
	private List<Achievement> allAchievements;
	private AchievementBar[] achBars;
	
	private PagePipManager pagePipManager;
	private TopBarManager topBarManager;
	
	private GUIEd_Object highScoresButton;
	private GUIEd_Object highScoresButtonLabel;
	
	private GUIEd_Object highScoresButtonDisabled;
	private GUIEd_Object highScoresButtonDisabledLabel;
	
	private GUIEd_Object pageCountLabelText;
	private GUIEd_Object achievementCountLabelText;
	
	private int currentPageIndex;
	private int numPages;
	
	private int numAchievementsCompleted;
	
	public ScreenManagerAchievements()
	{
	}
	
	protected override void initialise() 
	{
		highScoresButton = _screen.GetGUIObject("HiScoresButton");
		highScoresButtonDisabled = _screen.GetGUIObject("HiScoresButtonDisabled");
		
		highScoresButtonLabel = _screen.GetGUIObject("HiScoresButton/Label");
		highScoresButtonDisabledLabel = _screen.GetGUIObject("HiScoresButtonDisabled/Label");
		
		// The string array is passed as the format arguments, so the path resolves to
		// mainPanel/paginationBG/pageLbl.
		pageCountLabelText = _screen.GetGUIObject(string.Format("{0}/{1}", new string[]{"mainPanel", "paginationBG/pageLbl"}));
		achievementCountLabelText = _screen.GetGUIObject(string.Format("{0}/{1}/{2}", new string[]{"mainPanel", "backdrop", "panelTitle/achieveCountLbl"}));
		
		pagePipManager = new PagePipManager(_screen.GetGUIObject("mainPanel/paginationBG"));
		topBarManager = new TopBarManager(_screen.GetGUIObject("titleBar"));
		
		achBars = new AchievementBar[NUM_ACH_BARS];
		for(int i = 0; i < NUM_ACH_BARS; i++)
		{
			// Bars are named with a two-digit suffix, AchievementBar01 to AchievementBar04.
			achBars[i] = new AchievementBar(_screen.GetGUIObject(string.Format("{0}/{1}", "mainPanel", "AchievementBar" + (i + 1).ToString("D2"))));
		}
		
		base.initialise();
	}
	
	protected override void onShow() 
	{
		numAchievementsCompleted = 0;
		allAchievements = new List<Achievement>();
		
		// The working high scores button is active only outside the web player and editor;
		// otherwise the disabled copy is shown instead, so exactly one of the pair is active.
		highScoresButton.isActive = !Application.isWebPlayer && !Application.isEditor;
		highScoresButtonDisabled.isActive = Application.isWebPlayer || Application.isEditor;
		
		topBarManager.titleText = Facades<LocalisationFacade>.Instance.GetString("MyAccount/MyAccount");
		
		highScoresButtonLabel.textid = Facades<LocalisationFacade>.Instance.GetString("MyAccount/HighScore");
		highScoresButtonDisabledLabel.textid = Facades<LocalisationFacade>.Instance.GetString("MyAccount/HighScore");
		
		highScoresButtonLabel.PollTextProperties();
		highScoresButtonDisabledLabel.PollTextProperties();
		
		foreach(Achievement ach in Facades<AchievementsFacade>.Instance.AchievementLookup.Values)
		{
			allAchievements.Add(ach);
			
			if(ach.HasCompleted)
			{
				numAchievementsCompleted++;
			}
		}
		
		topBarManager.updateCurrency();
		
		// Example: 10 achievements give ceil(10 / 4) = 3 pages.
		numPages = Mathf.CeilToInt( (float)allAchievements.Count / (float)NUM_ACH_BARS);
		pagePipManager.setNumPages(numPages);
		
		achievementCountLabelText.textid = string.Format("[{0}/{1}]", numAchievementsCompleted, allAchievements.Count);
		achievementCountLabelText.PollTextProperties();
		
		displayAchievementsForPage(currentPageIndex);
	}
	
	private void displayAchievementsForPage(int pageIndex)
	{
		// With zero pages the upper bound is held at 0, so every bar is disabled and the label
		// reads "1/0".
		currentPageIndex = Mathf.Clamp(pageIndex, 0, Mathf.Max(numPages - 1, 0));
		
		// Example: page index 2 with 10 achievements starts at item 8, so bars 0 and 1 show items
		// 8 and 9 and bars 2 and 3 are disabled.
		int firstAchIndex = currentPageIndex * NUM_ACH_BARS;
		
		for(int i = 0; i < NUM_ACH_BARS; i++)
		{
			if(allAchievements.Count > i + firstAchIndex)
			{
				achBars[i].enableDisable(true);
				achBars[i].displayAchievement(allAchievements[i + firstAchIndex]);
			}
			else
			{
				achBars[i].enableDisable(false);
			}
		}
		
		pageCountLabelText.textid = string.Format("{0}/{1}", currentPageIndex + 1, numPages);
		pageCountLabelText.PollTextProperties();
		
		pagePipManager.setCurrentIndex(currentPageIndex);
	}
	
	private void OnLeftPressed()
	{
		displayAchievementsForPage(currentPageIndex - 1);
	}
	
	private void OnRightPressed()
	{
		displayAchievementsForPage(currentPageIndex + 1);
	}
	
	/// <summary>
	/// Each navigation handler plays the navigate sound before following its flow link.
	/// </summary>
	public void OnBackPressed()
	{
		OnNavigateButtonRelease();
		Facades<FlowFacade>.Instance.FollowLink("Back");
	}
	
	public void OnHighScoresPressed()
	{
		OnNavigateButtonRelease();
		Facades<FlowFacade>.Instance.FollowLink("HighScoresScreen");
	}
	
	public void OnOptionsPressed()
	{
		OnNavigateButtonRelease();
		Facades<FlowFacade>.Instance.FollowLink("OptionsScreen");
	}
}
