/*
 * Lists message identifiers grouped as hints, taunts, help, good and a win.
 */
using UnityEngine;
using DeepThought;

public enum LeadAwayMessage
{
	HINT_6,
	HINT_7,
	
	TAUNT_1,
	TAUNT_2,
	TAUNT_3_Scrapyard,
	TAUNT_3_Staduim,
	TAUNT_3_ShoppingMall,
		
	HELP_1,
	HELP_2,
	HELP_3,
	HELP_4,
	HELP_5,
		
	GOOD_1,
	GOOD_2,
	GOOD_3,
	GOOD_4,
		
	YOU_WIN,
}
