/*
 * Promo screen that sets its localised title and label and loads a large image each time it is
 * shown, then swaps that image to the black texture when hidden.
 */
using UnityEngine;

public class ScreenManagerWebUpgradePromo : ScreenManagerBase
{
	private const string BIG_ASS_IMAGE_RESOURCE_LOCATION = "webPromoScreen";

	private TopBarManager topBarManager;
	private GUIEd_Object bigAssImageObject;
	private GUIEd_Object playMoreLbl;
    
	protected override void initialise()
	{
		base.initialise();

		playMoreLbl = _screen.GetGUIObject("backgroundPanel/playMoreLbl");
		bigAssImageObject = _screen.GetGUIObject("backgroundPanel/innerImagePanel");

		topBarManager = new TopBarManager(_screen.GetGUIObject("titleBar"));
	}
	
	protected override void onShow()
	{
		topBarManager.updateCurrency();
		playMoreLbl.textid = Facades<LocalisationFacade>.Instance.GetString("WebUpgrade/PlayMore");
		playMoreLbl.PollTextProperties();
		topBarManager.titleText = Facades<LocalisationFacade>.Instance.GetString("WebUpgrade/Title");
		changeGUIObjectTexture(bigAssImageObject, BIG_ASS_IMAGE_RESOURCE_LOCATION);
	}
	
	protected override void onHide()
	{
		// The panel stays black until the next onShow loads the promo image again.
		changeGUIObjectTexture(bigAssImageObject, BLACK_TEXTURE_RESOURCES_LOCATION);
		base.onHide();
	}
	
	void OnRefresh()
	{
		onShow();
	}

}
