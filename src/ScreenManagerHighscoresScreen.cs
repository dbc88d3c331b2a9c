/*
 * Drives an account screen with a title bar. initialise finds the bar, onShow refreshes its
 * currency and localised title, and each button handler calls OnNavigateButtonRelease before
 * following its flow link.
 */
using UnityEngine;

public class ScreenManagerHighscoresScreen : ScreenManagerBase
{
    private TopBarManager topBarManager = null;
	
	protected override void initialise()
	{
        base.initialise();
        topBarManager = new TopBarManager(_screen.GetGUIObject("titleBar"));
	}

    protected override void onShow()
    {
        // Runs on every show, so the currency is refreshed each time the screen appears.
        topBarManager.updateCurrency();
        topBarManager.titleText = Facades<LocalisationFacade>.Instance.GetString("MyAccount/MyAccount");
    }

	public void OnBackPressed()
    {
        OnNavigateButtonRelease();
        Facades<FlowFacade>.Instance.FollowLink("Back");
    }

    public void OnAchievementsPressed()
    {
        OnNavigateButtonRelease();
        Facades<FlowFacade>.Instance.FollowLink("AchievementsScreen");
    }

    public void OnOptionsPressed()
    {
        OnNavigateButtonRelease();
        Facades<FlowFacade>.Instance.FollowLink("OptionsScreen");
    }
}
