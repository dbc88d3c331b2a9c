using UnityEngine;

/// <summary>
/// A row of page pips under a paged list: one pip per page is shown, and the current page's pip
/// is lit. The pips are children "Pip01" to "Pip10", each with a lit image "Current".
/// </summary>
public class PagePipManager
{
	private const int NUM_PIPS = 10;

	private GUIEd_Object[] pipObjs;
	private GUIEd_Object[] pipCurrentObjs;

	private int numPages;

	public PagePipManager(GUIEd_Object pipHolder)
	{
		pipObjs = new GUIEd_Object[NUM_PIPS];
		pipCurrentObjs = new GUIEd_Object[NUM_PIPS];
		for(int i = 0; i < NUM_PIPS; i++)
		{
			pipObjs[i] = pipHolder.GetGUIObject("Pip" + (i + 1).ToString("D2"));
			pipCurrentObjs[i] = pipObjs[i].GetGUIObject("Current");
		}
	}

	/// <summary>
	/// Pages beyond the tenth get no pip.
	/// </summary>
	public void setNumPages(int numPages)
	{
		this.numPages = numPages;
		for(int i = 0; i < NUM_PIPS; i++)
		{
			pipObjs[i].isActive = i < numPages;
		}
	}

	public void setCurrentIndex(int currentIndex)
	{
		for(int i = 0; i < NUM_PIPS; i++)
		{
			pipCurrentObjs[i].isVisible = i < numPages && i == currentIndex;
		}
	}
}
