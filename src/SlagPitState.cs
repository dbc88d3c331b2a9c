/*
 * Enumerates the four states of a pit: open, closing, closed and opening.
 */
using UnityEngine;

public enum SlagPitState
{
	OPEN,
	CLOSING,
	CLOSED,
	OPENING
}
