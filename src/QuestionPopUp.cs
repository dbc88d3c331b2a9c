/*
 * Enumerates pop-up question texts about progress and points, and pop-up kinds for equipping,
 * sign-in, code redemption, sidekick requests and waiting.
 */
using UnityEngine;

public enum QuestionPopUpText
{
	LOCAL_PROGRESS,
	LEGOID_PROGRESS,
	LOCAL_POINTS,
	LEGOID_POINTS
}

public enum QuestionPopUpType
{
	DO_YOU_WANT_TO_EQUIP,
	SIGN_IN_SUCESS,
	SIGN_IN_FAIL,
	REDEEM_CODE_SUCESS,
	REDEEM_CODE_FAIL,
	SIDEKICK_REQUEST,
	SIDEKICK_REQUEST_SUCESS,
	SIDEKICK_REQUEST_FAIL,
	COMING_SOON,
	WAITING,
	WHICH_PROGRESS
}
