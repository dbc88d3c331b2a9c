using UnityEngine;

/// <summary>
/// How an object is pinned to its parent: edge flags, centring and an aspect lock. Layout objects
/// take the default, pinned to the parent's top-left, and are laid out by GUIObject from their
/// offsets in the 1024x768 reference screen.
/// </summary>
public class GUIAnchor : IGUIAnchor
{
	public enum LockAspect
	{
		None
	}

	public GUIAnchor()
	{
		left = true;
		top = true;
		lockratio = 1.0f;
		lockaspect = LockAspect.None;
		anchorModeH = AnchorMode.Center;
		anchorModeV = AnchorMode.Center;
	}

	public bool				left				{ get; set; }
	public bool				top					{ get; set; }
	public bool				bottom				{ get; set; }
	public bool				right				{ get; set; }
	public bool				horizontal			{ get; set; }
	public bool				vertical			{ get; set; }
	public float			lockratio			{ get; set; }
	public LockAspect		lockaspect			{ get; set; }
	public AnchorMode		anchorModeH			{ get; set; }
	public AnchorMode		anchorModeV			{ get; set; }
}
