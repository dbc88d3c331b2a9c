/*
 * Shows or hides five incentive groups on a pop-up dock according to the static DO_SHOW_INCENTIVES
 * flags. RefreshDisplay is static, so it can be called without an instance after the flags change.
 */
using UnityEngine;

public class ScreenManagerIncentivePopUp : ScreenManagerBase
{
	public static bool[] DO_SHOW_INCENTIVES = new bool[5];

	private static GUIScreenDock _incentiveScreenDock = null;

	private static VisibilityGroup[] incentiveVisibilityGroups = null;

	protected override void initialise()
	{
		// Creates one group per flag, named incentive_1 to incentive_5 in flag order.
		incentiveVisibilityGroups = new VisibilityGroup[DO_SHOW_INCENTIVES.Length];
		for (int i = 0; i < DO_SHOW_INCENTIVES.Length; i++)
		{
			incentiveVisibilityGroups[i] = new VisibilityGroup(_screen.GetGUIObject(string.Format("incentive_{0}", i+1)));
		}
		ScreenManagerIncentivePopUp.RefreshDisplay();
		base.initialise();
	}

	/// <summary>
	/// Returns false until both the IncentivePopUp dock and the groups exist. The dock is looked up
	/// and activated only while uncached; once found, it is kept.
	/// </summary>
	public static bool RefreshDisplay()
	{
		if (_incentiveScreenDock == null)
		{
			_incentiveScreenDock = Facades<GUILayoutFacade>.Instance.GetDock("IncentivePopUp");
			if (_incentiveScreenDock != null)
			{
				_incentiveScreenDock.active = true;
			}
			else
			{
				return false;
			}
		}
		if (incentiveVisibilityGroups == null)
		{
			return false;
		}
		for (int i = 0; i < DO_SHOW_INCENTIVES.Length; i++)
		{
			incentiveVisibilityGroups[i].isVisible = DO_SHOW_INCENTIVES[i];
		}
		return true;
	}
}
