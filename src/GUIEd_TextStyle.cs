using System;
using UnityEngine;

/// <summary>
/// The look of a text style: the glyph edge and its antialias width, an outline and a glow.
/// GUITextStyle pushes these values into the text materials.
/// </summary>
[Serializable]
public class GUIEd_TextStyle
{
	public string	name = string.Empty;

	public float	edge = 0.5f;
	public float	aascale = 0.05f;

	public float	outline;
	public float	outlinesize;
	public Color	outlineColor = Color.black;

	public float	glowx;
	public float	glowy;
	public float	glowstart;
	public float	glowend;
	public Color	glowColor = Color.black;
}
