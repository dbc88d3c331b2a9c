/*
 * Declares measurement units, screen origins and the contract of a GUI object: its group, anchor,
 * bounds, depth and active flags.
 */
using UnityEngine;
using DeepThought;

public enum MeasurementUnit
{
	Pixels,
	Percent
}

public enum ScreenSpace
{
	TLOrigin,
	BLOrigin
}

public interface IGUIObject
{
	IGUIObject uiGroup{ get; }
		
	IGUIAnchor anchor{ get; }
		
	GUIRect bounds{ get; }
		
	Rect screenBounds{ get; }
		
	float depth{ get; }
		
	/// <summary>
	/// Without an argument, the rectangle is measured from a top-left screen origin.
	/// </summary>
	Rect GetNormalizedScreenRect( ScreenSpace screenSpace = ScreenSpace.TLOrigin );
		
	bool active{ get; set; }
		
	bool interactive{ get; set; }
		
	GameObject gameObject{get;}
}
