/*
 * Enumerates train conductor states: waiting for trains, switching bridges off and on, and the
 * train passing.
 */
using UnityEngine;

public enum TrainConductorState
{
	WAITING_FOR_NEXT_TRAIN,
	DISABLING_BRIDGES,
	WAITING_FOR_BRIDGES_TO_DISABLE,
	TRAIN_PASSING,
	ENABLING_BRIDGES,
	WAITING_FOR_BRIDGES_TO_ENABLE
}
