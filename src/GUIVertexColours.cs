using UnityEngine;

/// <summary>
/// A view over a GUIEd_Object's four corner colours. Writes go straight through to it.
/// </summary>
public class GUIVertexColours
{
	private GUIEd_Object	_o;

	public GUIVertexColours(GUIEd_Object o)
	{
		_o = o;
	}

	public Color		topLeft					{ get { return _o.topLeft; } set { _o.topLeft = value; } }
	public Color		topRight				{ get { return _o.topRight; } set { _o.topRight = value; } }
	public Color		bottomLeft				{ get { return _o.bottomLeft; } set { _o.bottomLeft = value; } }
	public Color		bottomRight				{ get { return _o.bottomRight; } set { _o.bottomRight = value; } }
	/// <summary>
	/// Reading gives the highest corner alpha. Writing sets all four corners to one alpha and keeps
	/// their RGB.
	/// </summary>
	public float		alpha					{ get { return Mathf.Max(topLeft.a, topRight.a, bottomLeft.a, bottomRight.a); }
		set
		{
			Color		c = _o.topLeft;		c.a = value; _o.topLeft = c;
			c = _o.topRight;	c.a = value; _o.topRight = c;
			c = _o.bottomLeft;	c.a = value; _o.bottomLeft = c;
			c = _o.bottomRight; c.a = value; _o.bottomRight = c;
		} }
}
