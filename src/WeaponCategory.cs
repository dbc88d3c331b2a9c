/*
 * Lists weapon categories. Members take implicit integers from zero in declaration order, so any
 * insertion renumbers all later members.
 */
using UnityEngine;

public enum WeaponCategory
{
	// ### PLEASE ALSO UPDATE Scripts/UI/Upgrades.cs ###
	DEFAULT_GAME_WEAPON,
	SEASON_TWO_WEAPON,
	WEAPON_PACK_ONE,
	WEAPON_PACK_TWO,
	WEAPON_PACK_THREE,
	WEAPON_PACK_FOUR,
	WEAPON_PACK_FIVE,
	WEAPON_PACK_SIX,
	WEAPON_PACK_SEVEN,
	WEAPON_PACK_EIGHT,
	WEAPON_PACK_NINE,
	WEAPON_PACK_TEN,
	BREAKOUT_VILLAIN_WEAPONS
}
