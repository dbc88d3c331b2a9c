/*
 * Exposes the four corner colours of a GUIEd_Object, reading and writing them on that object
 * directly.
 */
using UnityEngine;

public class GUIVertexColours
{
	private GUIEd_Object	_monoObject;

	public GUIVertexColours(GUIEd_Object monoObject)
	{
		_monoObject = monoObject;
	}

	public Color		topLeft					{ get { return _monoObject.topLeft; } set { _monoObject.topLeft = value; } }
	public Color		topRight				{ get { return _monoObject.topRight; } set { _monoObject.topRight = value; } }
	public Color		bottomLeft				{ get { return _monoObject.bottomLeft; } set { _monoObject.bottomLeft = value; } }
	public Color		bottomRight				{ get { return _monoObject.bottomRight; } set { _monoObject.bottomRight = value; } }
	/// <summary>
	/// Reads the largest corner alpha: corners at 0.2, 0.5, 1 and 0 give 1.
	/// </summary>
	public float		alpha					{ get { return Mathf.Max(topLeft.a, topRight.a, bottomLeft.a, bottomRight.a); }
		set
		{
			// Color is a struct, so each corner is copied, its alpha changed and the copy written
			// back; RGB stays the same.
			Color		c = _monoObject.topLeft;		c.a = value; _monoObject.topLeft = c;
			c = _monoObject.topRight;	c.a = value; _monoObject.topRight = c;
			c = _monoObject.bottomLeft;	c.a = value; _monoObject.bottomLeft = c;
			c = _monoObject.bottomRight; c.a = value; _monoObject.bottomRight = c;
		} }
}
