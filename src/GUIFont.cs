using UnityEngine;

/// <summary>
/// Lays text out as glyph rectangles. A font needs no data file: GUILayoutFacade makes one on
/// demand for each font pack name, with fixed metrics (every glyph the same cell on a single
/// 16x16 grid page). Nothing is drawn from it; the rectangles are what the GUI reads back.
/// </summary>
public class GUIFont
{
	/// <summary>
	/// Glyph cell and line height in world units (pixels) at a text scale of 1.
	/// </summary>
	private const float GLYPH_WIDTH = 16.0f;
	private const float GLYPH_HEIGHT = 28.0f;
	private const float LINE_HEIGHT = 32.0f;

	private const int PAGE_SIZE = 256;
	private const int PAGE_CELLS = 16;

	public string	_pFontName;
	public bool		_pFontDistance;
	public float	_pFontLineHeight;

	private Texture2D	_page;

	public GUIFont(string name)
	{
		_pFontName = name;
		_pFontDistance = false;
		_pFontLineHeight = LINE_HEIGHT;
	}

	public string getName()
	{
		return _pFontName;
	}

	/// <summary>
	/// The font has a single page, id 0; any other id gives null.
	/// </summary>
	public Texture GetPageFromId(byte id)
	{
		if(id != 0)
		{
			return null;
		}
		if(_page == null)
		{
			_page = new Texture2D(PAGE_SIZE, PAGE_SIZE);
			_page.name = _pFontName + "_0";
		}
		return _page;
	}

	/// <summary>
	/// Appends one glyph per character ('\r' is dropped). A line break is kept as a glyph with no
	/// size, so that SeparateSpriteListIntoLines can see it.
	/// </summary>
	public void CreateSpriteList(string text, float scale, ref BetterList<GUIFontSpriteData> spriteList)
	{
		if(text == null)
		{
			return;
		}

		float cell = 1.0f / PAGE_CELLS;
		foreach(char c in text)
		{
			if(c == '\r')
			{
				continue;
			}

			GUIFontSpriteData sprite = new GUIFontSpriteData();
			sprite._character = c;
			sprite._pageNumber = 0;
			sprite._channelNumber = 15;
			if(c == '\n')
			{
				sprite._advance = 0.0f;
				sprite._quadCoOrds = new Rect(0.0f, 0.0f, 0.0f, 0.0f);
			}
			else
			{
				sprite._advance = GLYPH_WIDTH * scale;
				sprite._quadCoOrds = new Rect(0.0f, 0.0f, GLYPH_WIDTH * scale, GLYPH_HEIGHT * scale);
			}
			// The character code picks the cell, row 0 at the top of the page.
			int code = c % (PAGE_CELLS * PAGE_CELLS);
			sprite._uvCoOrds = new Rect((code % PAGE_CELLS) * cell, 1.0f - (code / PAGE_CELLS) * cell, cell, cell);
			spriteList.Add(sprite);
		}
	}

	/// <summary>
	/// Gives each glyph its line and its place relative to the block's top-left (y down the lines
	/// is negative). With wordwrap, a word that would pass the width moves to a new line; a word
	/// longer than the width is broken where it meets the edge.
	/// </summary>
	public void SeparateSpriteListIntoLines(ref BetterList<GUIFontSpriteData> spriteList, float width, float scale, float lineheight, bool wordwrap)
	{
		float lineStep = _pFontLineHeight * scale * lineheight;
		int line = 0;
		float x = 0.0f;
		int lineStart = 0;
		int lastSpace = -1;

		for(int i = 0; i < spriteList.Count; i++)
		{
			GUIFontSpriteData sprite = spriteList[i];
			if(sprite._character == '\n')
			{
				PlaceSprite(sprite, x, line, lineStep);
				line++;
				x = 0.0f;
				lineStart = i + 1;
				lastSpace = -1;
				continue;
			}

			if(wordwrap && x > 0.0f && x + sprite._advance > width && sprite._character != ' ')
			{
				line++;
				x = 0.0f;
				if(lastSpace >= lineStart)
				{
					// The word begun after the last space moves down with this glyph.
					for(int j = lastSpace + 1; j < i; j++)
					{
						PlaceSprite(spriteList[j], x, line, lineStep);
						x += spriteList[j]._advance;
					}
					lineStart = lastSpace + 1;
				}
				else
				{
					lineStart = i;
				}
				lastSpace = -1;
			}

			PlaceSprite(sprite, x, line, lineStep);
			x += sprite._advance;
			if(sprite._character == ' ')
			{
				lastSpace = i;
			}
		}
	}

	private void PlaceSprite(GUIFontSpriteData sprite, float x, int line, float lineStep)
	{
		sprite._line = line;
		sprite._worldCoOrds = new Vector2(x, -line * lineStep);
	}

	/// <summary>
	/// Moves the lined-up glyphs into the world rect (its y is the top edge, y up): each line is
	/// aligned across the rect's width and the block anchored in its height.
	/// </summary>
	public void FormatSpriteBlock(BetterList<GUIFontSpriteData> spriteList, Rect rect, GUIObjectTextData.Alignment alignment, GUIObjectTextData.Anchor anchor, float scale, float lineheight)
	{
		if(spriteList.Count == 0)
		{
			return;
		}

		int lineCount = spriteList[spriteList.Count - 1]._line + 1;
		float[] lineWidths = new float[lineCount];
		foreach(GUIFontSpriteData sprite in spriteList)
		{
			lineWidths[sprite._line] = Mathf.Max(lineWidths[sprite._line], sprite._worldCoOrds.x + sprite._advance);
		}

		float blockHeight = lineCount * _pFontLineHeight * scale * lineheight;
		float y = 0.0f;
		switch(anchor)
		{
			case GUIObjectTextData.Anchor.CENTRE:
				y = -(rect.height - blockHeight) * 0.5f;
				break;
			case GUIObjectTextData.Anchor.BOTTOM:
				y = -(rect.height - blockHeight);
				break;
		}

		foreach(GUIFontSpriteData sprite in spriteList)
		{
			float x = 0.0f;
			switch(alignment)
			{
				case GUIObjectTextData.Alignment.CENTRE:
					x = (rect.width - lineWidths[sprite._line]) * 0.5f;
					break;
				case GUIObjectTextData.Alignment.RIGHT:
					x = rect.width - lineWidths[sprite._line];
					break;
			}
			sprite._worldCoOrds = new Vector2(rect.x + x + sprite._worldCoOrds.x, rect.y + y + sprite._worldCoOrds.y);
		}
	}
}
