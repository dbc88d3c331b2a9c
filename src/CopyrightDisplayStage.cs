/*
 * Enumerates start-up display stages: three logos that each fade in, show and fade out, with
 * delays, then loading and a movie.
 */
using UnityEngine;

public enum CopyrightDisplayStage
{
	LEGO_FADE_IN,
	LEGO_SHOWING,
	LEGO_FADE_OUT,
	PRE_LEGOID_DELAY,
	LEGOID_FADE_IN,
	LEGOID_SHOWING,
	LEGOID_FADE_OUT,
	PRE_MIREVEX_DELAY,
	MIREVEX_FADE_IN,
	MIREVEX_SHOWING,
	MIREVEX_FADE_OUT,
	WAITING_FOR_LOAD,
	INTRO_MOVIE
}
