using UnityEngine;

/// <summary>
/// Shows an armour's special resistances as a row of shield icons, "EffectIcon01" to
/// "EffectIcon05" under the holder; resistances beyond the fifth get no icon.
/// </summary>
public class ArmourResistanceDisplayManager
{
	private const int NUM_ICONS = 5;

	private WeaponEffectShieldIcon[] resistanceIcons;

	public ArmourResistanceDisplayManager(GUIEd_Object shieldHolderObj)
	{
		resistanceIcons = new WeaponEffectShieldIcon[NUM_ICONS];
		for(int i = 0; i < NUM_ICONS; i++)
		{
			resistanceIcons[i] = new WeaponEffectShieldIcon(shieldHolderObj.GetGUIObject("EffectIcon" + (i + 1).ToString("D2")));
		}
	}

	/// <summary>
	/// An armour with no resistances (a null array) shows no icons.
	/// </summary>
	public void displayArmourResistances(SpecialEffect[] resistances)
	{
		for(int i = 0; i < NUM_ICONS; i++)
		{
			if(resistances != null && i < resistances.Length)
			{
				resistanceIcons[i].setSpecialType(resistances[i].specialType);
				resistanceIcons[i].isVisible = true;
			}
			else
			{
				resistanceIcons[i].isVisible = false;
			}
		}
	}

	public void hide()
	{
		for(int i = 0; i < NUM_ICONS; i++)
		{
			resistanceIcons[i].isVisible = false;
		}
	}
}
