using UnityEngine;

/// <summary>
/// The upgrade promotion shown beside an item that is still locked: its text names what unlocks
/// the item's category, from the "Promotion/" strings.
/// </summary>
public class PromotionalPanelManager
{
	private GUIEd_Object panelObj;

	public PromotionalPanelManager(GUIEd_Object panelObj)
	{
		this.panelObj = panelObj;
	}

	/// <summary>
	/// Available items hide the panel.
	/// </summary>
	public void setProperties(bool isAvailable, string category)
	{
		panelObj.isActive = !isAvailable;
		if(isAvailable)
		{
			return;
		}

		panelObj.textid = Facades<LocalisationFacade>.Instance.GetString("Promotion/" + category);
		panelObj.PollTextProperties();
	}
}
