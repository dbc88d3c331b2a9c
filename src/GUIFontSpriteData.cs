using UnityEngine;

/// <summary>
/// One glyph of a text block. GUIFont fills in the character, its quad and UVs, then its place in
/// the block; GUIObjectTextData works out the screen and world rectangles from the built quad.
/// </summary>
public class GUIFontSpriteData
{
	internal char		_character;
	/// <summary>
	/// How far the pen moves after this glyph, in world units at the block's scale.
	/// </summary>
	internal float		_advance;
	internal int		_line;

	/// <summary>
	/// Left, top, width and height of the glyph relative to _worldCoOrds, y up.
	/// </summary>
	public Rect			_quadCoOrds;
	/// <summary>
	/// Left and top of the glyph's page area in UV space (top is the larger v), width and height.
	/// </summary>
	public Rect			_uvCoOrds;
	/// <summary>
	/// The glyph's origin: relative to the block after SeparateSpriteListIntoLines, in world space
	/// after FormatSpriteBlock.
	/// </summary>
	public Vector2		_worldCoOrds;
	public Rect			_glyphRectScreen;
	public Rect			_glyphRectWorld;
	public byte			_pageNumber;
	/// <summary>
	/// Bit mask of the page channels the glyph is in; 15 is all four.
	/// </summary>
	public int			_channelNumber;
}
