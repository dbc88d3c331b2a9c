/*
 * Names the three outcomes of comparing two values: higher, lower or equal.
 */
using UnityEngine;

public enum ComparisonResult
{
	HIGHER,
	LOWER,
	EQUAL
}
