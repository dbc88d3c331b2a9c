using UnityEngine;

/// <summary>
/// Page order here is the order the pages appear on screen.
/// </summary>
public enum UpgradePages
{
// alter the order below to alter
// their order within the UpgradeScreen
	P_WEAPON_PACK_ONE,
	P_ARMOUR_PACK_ONE,
	P_LEVEL_PACK_ONE,
	P_COMBO_PACK_ONE,
	P_BREAKOUT_VILLAINS
}
