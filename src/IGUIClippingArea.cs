/*
 * Exposes a clipping area's input position offset and whether the cursor is inside.
 */
using UnityEngine;


public interface IGUIClippingArea
{
	Vector2 inputPositionOffset {get;}
		
	bool cursorIsInsideArea {get;}
}
