/*
 * Marks whether something starts out owned by default or not owned.
 */
using UnityEngine;
using DeepThought;

public enum StartingAvalibilty
{
	OWNED_BY_DEFAULT,
	NOT_OWNED_BY_DEFAULT
}
