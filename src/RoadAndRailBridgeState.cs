/*
 * Lists bridge states, with the bridge and tunnel steps in mirrored order.
 */
using UnityEngine;

public enum RoadAndRailBridgeState {	
	DISABLING_BRIDGE,
	DISABLING_TUNNEL,
	DISABLED,
	ENABLING_TUNNEL,
	ENABLING_BRIDGE,
	ENABLED
};
