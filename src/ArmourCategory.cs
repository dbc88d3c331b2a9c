/*
 * Lists armour categories. Members take implicit integers from zero in declaration order, so
 * inserting or reordering any member renumbers every later one.
 */
using UnityEngine;
using DeepThought;

public enum ArmourCategory
{
	// DO NOT CHANGE THESE VALUES
	DEFAULT_GAME_ARMOUR,
	SEASON_TWO_ARMOUR,
	ARMOUR_PACK_ONE,
	ARMOUR_PACK_TWO,
	ARMOUR_PACK_THREE,
	ARMOUR_PACK_FOUR,
	ARMOUR_PACK_FIVE,
	ARMOUR_PACK_SIX,
	ARMOUR_PACK_SEVEN,
	ARMOUR_PACK_EIGHT,
	ARMOUR_PACK_NINE,
	ARMOUR_PACK_TEN,
	BREAKOUT_VILLAIN_ARMOURS
}
