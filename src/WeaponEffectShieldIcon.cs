/*
 * Holds one effect icon with five child icons, one for each special type, and shows at most one
 * child: the one matching the stored type, and only while the parent is visible. Changing the type
 * reapplies visibility when the icon is shown, so setSpecialType and isVisible may be called in
 * either order.
 */
using UnityEngine;

public class WeaponEffectShieldIcon
{
	
	/// <summary>
	/// Holds the enum's zero value until setSpecialType is called.
	/// </summary>
	private ESpecialType specialTypeToDisplay;
	
	private GUIEd_Object acidIconVisibilityObj;
	private GUIEd_Object fireIconVisibilityObj;
	private GUIEd_Object virusIconVisibilityObj;
	private GUIEd_Object freezeIconVisibilityObj;
	private GUIEd_Object knockbackIconVisibilityObj;
	
	private GUIEd_Object effectVisibilityObj;
	
	public GUIObjectMover movement;
	
	public WeaponEffectShieldIcon( GUIEd_Object effectObj)
	{
		this.movement = new GUIObjectMover(effectObj);
		
		effectVisibilityObj = effectObj;
		
		acidIconVisibilityObj = effectObj.GetGUIObject("acidIcon");
		fireIconVisibilityObj = effectObj.GetGUIObject("fireIcon");
		virusIconVisibilityObj = effectObj.GetGUIObject("virusIcon");
		freezeIconVisibilityObj = effectObj.GetGUIObject("freezeIcon");
		knockbackIconVisibilityObj = effectObj.GetGUIObject("knockbackIcon");
	}
	
	public bool isVisible
	{
		get
		{
			return effectVisibilityObj.isVisible;
		}
		set
		{
			// With false, every child is hidden; with true, only the child matching the stored
			// type shows, so a type with no child here shows just the parent.
			effectVisibilityObj.isVisible = value;
			acidIconVisibilityObj.isVisible = (value && specialTypeToDisplay == ESpecialType.ACID);
			fireIconVisibilityObj.isVisible = (value && specialTypeToDisplay == ESpecialType.FIRE);
			virusIconVisibilityObj.isVisible = (value && specialTypeToDisplay == ESpecialType.VIRUS);
			freezeIconVisibilityObj.isVisible = (value && specialTypeToDisplay == ESpecialType.FREEZE);
			knockbackIconVisibilityObj.isVisible = (value && specialTypeToDisplay == ESpecialType.KNOCK_BACK);
		}
	}
	
	public void setSpecialType( ESpecialType specialType)
	{
		specialTypeToDisplay = specialType;
		// Just chose to call the isVisible function to reenable/dsiable the appropriate icon.
		if (isVisible) 
		{
			isVisible = true;
		}
	}
}
