/*
 * Declares a GUI element's anchoring settings: per-edge and per-axis flags, an aspect lock ratio
 * and mode, and per-axis anchor modes.
 */
using UnityEngine;
using DeepThought;

public interface IGUIAnchor
{
	bool left{ get; set; }

	bool top { get; set;}

	bool bottom { get; set;}

	bool right {get; set;}

	bool horizontal {get; set;}

	bool vertical {get; set;}

	float lockratio {get; set;}

	GUIAnchor.LockAspect lockaspect {get; set;}

	AnchorMode anchorModeH {get; set;}

	AnchorMode anchorModeV {get; set;}		
}
