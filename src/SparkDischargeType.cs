/*
 * Enumerates spark discharge directions: forward, shooting down or shooting up.
 */
using UnityEngine;

public enum SparkDischargeType
{
	FORWARD,
	SHOOT_DOWN,
	SHOOT_UP
};
