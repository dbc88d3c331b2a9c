/*
 * Builds and maintains the mesh that draws a GUI object's text in the scene. A full rebuild
 * fetches the font, finds or creates a child object named "text", localises the text id, and has
 * the font lay out one sprite per glyph. It then writes those glyphs as quads into a fresh mesh,
 * with a material chosen by font type and channel use; objects whose name starts with "[BAKED]"
 * are rendered once into a texture and redrawn as a single quad. OnChange records what changed as
 * bit flags, and Refresh later runs the cheapest matching update and clears them. Glyph rectangles
 * from the rebuild back the character queries and gizmos.
 */
using System;
using UnityEngine;

public class GUIObjectTextData
{
	/// <summary>
	/// Bit set of pending GUITextFlags work; it is changed only through SetFlag, so each bit is set
	/// or cleared without touching the others.
	/// </summary>
	private GUIObjectTextData.GUITextFlags _guiTextFlags;

	internal GUIFont _font;

	internal GameObject _textGameObject;

	private GUIObject _parentGuiObject;

	internal string _shaderName;

	/// <summary>
	/// One entry per glyph, filled by the font during a rebuild and then given the screen and world
	/// rectangles computed for that glyph.
	/// </summary>
	private BetterList<GUIFontSpriteData> _spriteData;

	/// <summary>
	/// Text extent in top-left-origin screen space, derived from _worldTextBounds by
	/// RefreshFitting.
	/// </summary>
	internal Rect _textBounds;

	/// <summary>
	/// Extent of all glyph quads in world space; after a rebuild its y holds the top edge (the
	/// largest y), not the bottom.
	/// </summary>
	internal Rect _worldTextBounds;

	/// <summary>
	/// Texture the text is rendered into when the object is baked; it replaces the font page as the
	/// material texture.
	/// </summary>
	private Texture2D _bakedText;

	private bool _active;

	/// <summary>
	/// True once MakeMaterialUnique has given the renderer its own material copy; each rebuild
	/// resets it so the next alpha change copies the newly assigned material.
	/// </summary>
	private bool _materialIsUnique;

	/// <summary>
	/// Localisation node cached by GetLocalisedText once it has been found.
	/// </summary>
	internal LocalisationNode _locNode;

	/// <summary>
	/// Material that alphaInShader reads and writes; it is null after each rebuild until
	/// MakeMaterialUnique runs again.
	/// </summary>
	private Material _textMaterial;

	public bool active
	{
		get
		{
			return this._active;
		}
		// The flag is stored even when no text object exists yet; ValidateGameObject and the end
		// of a rebuild copy the parent's active state back through here so the renderer matches
		// it.
		set
		{
			if (this._textGameObject != null)
			{
				this._textGameObject.renderer.enabled = value;
			}
			this._active = value;
		}
	}

	public float alphaInShader
	{
		get
		{
			// Because a rebuild clears _textMaterial, reading alpha before any alpha has been set
			// since then logs an error naming the text id and returns 0.
			if (this._textMaterial == null)
			{
				UnityEngine.Debug.LogError(this._parentGuiObject.monoObject.textid + ": has no material");
				return 0f;
			}
			if (this._textMaterial.HasProperty("_Color"))
			{
				return this._textMaterial.color.a;
			}
			UnityEngine.Debug.LogError(this._parentGuiObject.monoObject.textid + ": material has no color");
			return 0f;
		}
		set
		{
			// The material is copied first so that fading changes only this text and not the
			// shared GUI material.
			this.MakeMaterialUnique();
			if (this._textMaterial != null && this._textMaterial.HasProperty("_Color"))
			{
				Color color = this._textMaterial.color;
				color.a = value;
				this._textMaterial.color = color;
			}
		}
	}

	/// <summary>
	/// In Unity, reading MeshRenderer.material gives this renderer its own instance of the
	/// material; assigning it back as sharedMaterial keeps that copy in use. Runs at most once per
	/// rebuild, and does nothing without a text object or a mesh renderer.
	/// </summary>
	private void MakeMaterialUnique()
	{
		if (this._materialIsUnique || this._textGameObject == null)
		{
			return;
		}
		MeshRenderer meshRenderer = this._textGameObject.GetComponent<MeshRenderer>();
		if (meshRenderer == null)
		{
			return;
		}
		this._textMaterial = meshRenderer.material;
		meshRenderer.sharedMaterial = this._textMaterial;
		this._materialIsUnique = true;
	}

	/// <summary>
	/// Alignment, anchor and fitting are read live from the parent's editor object rather than
	/// cached here.
	/// </summary>
	public GUIObjectTextData.Alignment alignment
	{
		get
		{
			return this._parentGuiObject.monoObject.textalign;
		}
	}

	public GUIObjectTextData.Anchor anchor
	{
		get
		{
			return this._parentGuiObject.monoObject.textanchor;
		}
	}

	public GUIObjectTextData.Fitting fitting
	{
		get
		{
			return this._parentGuiObject.monoObject.textfitting;
		}
	}

	/// <summary>
	/// Only stores the parent; nothing is created until Initialise, which fails without a parent.
	/// </summary>
	internal GUIObjectTextData(GUIObject parentObj = null)
	{
		this._parentGuiObject = parentObj;
		this._shaderName = null;
		this._font = null;
		this._active = true;
		this._spriteData = null;
		this._materialIsUnique = false;
	}

	~GUIObjectTextData()
	{
	}

	/// <summary>
	/// Runs a full rebuild immediately; returns false when there is no parent or when the rebuild
	/// fails, for example with no font, no glyphs, glyphs on several pages or no page texture.
	/// </summary>
	internal bool Initialise()
	{
		if (this._parentGuiObject == null)
		{
			return false;
		}
		if (this.CreateInGameTextBlock())
		{
			return true;
		}
		UnityEngine.Debug.LogWarning("CreateInGameTextBlock failed");
		return false;
	}

	public void Deinitialise()
	{
	}

	public Rect TextBounds
	{
		get
		{
			return this._textBounds;
		}
	}

	/// <summary>
	/// Every change marks a refresh request, and the path then decides how much work Refresh will
	/// do. Matching is by substring, so a path containing a listed key counts;
	/// "textscaleAsPercentage" already matches "textscale".
	/// </summary>
	internal void OnChange(string changePath)
	{
		this.SetFlag(GUIObjectTextData.GUITextFlags.RefreshRequested, true);
		// Settings that change layout need the glyphs laid out again, so they force the full
		// rebuild.
		if (changePath.Contains("bounds") || changePath.Contains("anchor") || changePath.Contains("textsize") || changePath.Contains("textid") || changePath.Contains("fontPack") || changePath.Contains("wordwrap") || changePath.Contains("textanchor") || changePath.Contains("textalign") || changePath.Contains("lineheight") || changePath.Contains("textscale") || changePath.Contains("textfitting") || changePath.Contains("textscaleAsPercentage"))
		{
			this.SetFlag(GUIObjectTextData.GUITextFlags.ForceFullRefresh, true);
			return;
		}
		// A rotation change only needs the transform rotated, not a new mesh.
		if (changePath.Contains("textrotation"))
		{
			this.SetFlag(GUIObjectTextData.GUITextFlags.RefreshRotation, true);
			return;
		}
		// Depth is written straight to the text object's z at once, with no further refresh flag;
		// if the parent or text object is missing, nothing more happens.
		if (changePath.Contains("zdepth"))
		{
			if (this._parentGuiObject != null && this._textGameObject != null)
			{
				Vector3 position = this._textGameObject.transform.position;
				position.Set(this._textGameObject.transform.position.x, this._textGameObject.transform.position.y, this._parentGuiObject.inverseDepth);
				this._textGameObject.transform.position = position;
				return;
			}
		}
		else
		{
			// RefreshImpl reads only the force, rotation and fitting flags, so unless rotation or
			// fitting is also pending, this ends in a full rebuild.
			this.SetFlag(GUIObjectTextData.GUITextFlags.RefreshSprites, true);
		}
	}

	/// <summary>
	/// Number of glyph sprites from the last rebuild, or 0 before the first one.
	/// </summary>
	public int textLength
	{
		get
		{
			return (this._spriteData != null) ? this._spriteData.Count : 0;
		}
	}

	/// <summary>
	/// Out-of-range indices are clamped rather than rejected: with 4 glyphs, index 10 returns glyph
	/// 3 and -1 returns glyph 0. The position is the glyph rectangle relative to the parent
	/// screen's bounds, as set by the last rebuild.
	/// </summary>
	public Vector2 GetCharacterPosition(int index)
	{
		if (this._spriteData == null || this._spriteData.Count == 0)
		{
			return Vector2.zero;
		}
		index = Mathf.Clamp(index, 0, this._spriteData.Count - 1);
		return new Vector2(this._spriteData[index]._glyphRectWorld.x, this._spriteData[index]._glyphRectWorld.y);
	}

	/// <summary>
	/// Clamps like GetCharacterPosition and truncates the width to an int, so 12.7 gives 12.
	/// </summary>
	public int GetCharacterWidth(int index)
	{
		if (this._spriteData == null || this._spriteData.Count == 0)
		{
			return 0;
		}
		index = Mathf.Clamp(index, 0, this._spriteData.Count - 1);
		return (int)this._spriteData[index]._glyphRectWorld.width;
	}

	/// <summary>
	/// Every pending flag is cleared after the update, whatever path RefreshImpl took, so one call
	/// settles all changes recorded since the previous call. IsRefreshing is cleared by RefreshImpl
	/// itself.
	/// </summary>
	public void Refresh(bool force = false)
	{
		if (force)
		{
			this.SetFlag(GUIObjectTextData.GUITextFlags.ForceFullRefresh, true);
		}
		this.RefreshImpl();
		this.SetFlag(GUIObjectTextData.GUITextFlags.RefreshRequested, false);
		this.SetFlag(GUIObjectTextData.GUITextFlags.ForceFullRefresh, false);
		this.SetFlag(GUIObjectTextData.GUITextFlags.RefreshFormat, false);
		this.SetFlag(GUIObjectTextData.GUITextFlags.RefreshSprites, false);
		this.SetFlag(GUIObjectTextData.GUITextFlags.RefreshSize, false);
		this.SetFlag(GUIObjectTextData.GUITextFlags.RefreshFitting, false);
		this.SetFlag(GUIObjectTextData.GUITextFlags.RefreshRotation, false);
	}

	private void RefreshImpl()
	{
		this.SetFlag(GUIObjectTextData.GUITextFlags.IsRefreshing, true);
		// Rotation takes priority over fitting, and both skip the rebuild. A full rebuild is used
		// when it is forced or neither flag is set, and it reapplies fitting and rotation itself.
		bool fullRefresh = this.CheckFlag(GUIObjectTextData.GUITextFlags.ForceFullRefresh);
		if (!fullRefresh && this.CheckFlag(GUIObjectTextData.GUITextFlags.RefreshRotation))
		{
			this.RefreshRotation();
		}
		else if (!fullRefresh && this.CheckFlag(GUIObjectTextData.GUITextFlags.RefreshFitting))
		{
			this.RefreshFitting();
		}
		else
		{
			this.CreateInGameTextBlock();
		}
		this.SetFlag(GUIObjectTextData.GUITextFlags.IsRefreshing, false);
	}

	/// <summary>
	/// Falls back to the raw text id when there is no localisation facade, when the screen's
	/// localisation root has no node, or when the lookup returns null. A found node is cached; a
	/// missing one is not, so the lookup is retried on the next call.
	/// </summary>
	public string GetLocalisedText()
	{
		if (this._locNode == null)
		{
			if (Facades<LocalisationFacade>.Instance == null)
			{
				return this._parentGuiObject.monoObject.textid;
			}
			string localisationRoot = this._parentGuiObject.Screen.localisationRoot;
			this._locNode = Facades<LocalisationFacade>.Instance.GetNode(localisationRoot);
			if (this._locNode == null)
			{
				return this._parentGuiObject.monoObject.textid;
			}
		}
		string localisedText = this._locNode.GetStringOrEmpty(this._parentGuiObject.monoObject.textid);
		if (localisedText == null)
		{
			return this._parentGuiObject.monoObject.textid;
		}
		return localisedText;
	}

	/// <summary>
	/// Order matters: the text object must exist before it is placed, and it must be placed before
	/// vertices are made relative to it. The bounds gathered in the glyph loop feed the baking step
	/// and RefreshFitting. Returns false on no font, no glyphs, several pages or no page texture;
	/// in the first three cases the previous mesh is left in place.
	/// </summary>
	private bool CreateInGameTextBlock()
	{
		this._font = Facades<GUILayoutFacade>.Instance.GetFont(this._parentGuiObject.monoObject.fontPack.name);
		if (this._font == null)
		{
			return false;
		}
		if (this._parentGuiObject == null)
		{
			return false;
		}
		MeshFilter meshFilter;
		MeshRenderer meshRenderer;
		this.ValidateGameObject("text", this._parentGuiObject.gameObject, out meshFilter, out meshRenderer);
		Rect worldSpaceRect = this._parentGuiObject.GetWorldSpaceRect();
		if (this._spriteData == null)
		{
			this._spriteData = new BetterList<GUIFontSpriteData>();
		}
		string localisedText = this.GetLocalisedText();
		// As a percentage, the scale is multiplied by the screen height: 0.05 on a screen 720 high
		// gives 36.
		float textScale = this._parentGuiObject.monoObject.textscale;
		if (this._parentGuiObject.monoObject.textscaleAsPercentage)
		{
			textScale *= this._parentGuiObject.screenBounds.height;
		}
		// The list is reused across rebuilds, so it is emptied before the font fills it again.
		this._spriteData.Clear();
		this._font.CreateSpriteList(localisedText, textScale, ref this._spriteData);
		this._font.SeparateSpriteListIntoLines(ref this._spriteData, worldSpaceRect.width, textScale, this._parentGuiObject.monoObject.lineheight, this._parentGuiObject.monoObject.wordwrap);
		this._font.FormatSpriteBlock(this._spriteData, worldSpaceRect, this._parentGuiObject.monoObject.textalign, this._parentGuiObject.monoObject.textanchor, textScale, this._parentGuiObject.monoObject.lineheight);
		// Alignment shifts the text origin right and anchor shifts it down within the object rect:
		// for a 200×50 rect, CENTRE alignment with BOTTOM anchor gives an offset of (100, -50).
		Vector3 anchorOffset = Vector3.zero;
		switch (this._parentGuiObject.monoObject.textalign)
		{
			case GUIObjectTextData.Alignment.LEFT:
				anchorOffset.x = 0f;
				break;
			case GUIObjectTextData.Alignment.CENTRE:
				anchorOffset.x = worldSpaceRect.width / 2f;
				break;
			case GUIObjectTextData.Alignment.RIGHT:
				anchorOffset.x = worldSpaceRect.width;
				break;
		}
		switch (this._parentGuiObject.monoObject.textanchor)
		{
			case GUIObjectTextData.Anchor.TOP:
				anchorOffset.y = 0f;
				break;
			case GUIObjectTextData.Anchor.CENTRE:
				anchorOffset.y = -worldSpaceRect.height / 2f;
				break;
			case GUIObjectTextData.Anchor.BOTTOM:
				anchorOffset.y = -worldSpaceRect.height;
				break;
		}
		this._textGameObject.transform.position = new Vector3(worldSpaceRect.x, worldSpaceRect.y, this._parentGuiObject.inverseDepth) + anchorOffset;
		GUITextStyle textStyleRef = this._parentGuiObject.GetTextStyleRef();
		float minX = float.MaxValue;
		float maxX = float.MinValue;
		float minY = float.MaxValue;
		float maxY = float.MinValue;
		float halfScreenWidth = Facades<GUILayoutFacade>.Instance.ScreenWidth * 0.5f;
		float halfScreenHeight = Facades<GUILayoutFacade>.Instance.ScreenHeight * 0.5f;
		// The _ppos nudge is applied to quad corners only at a text scale of exactly 1 or -1; any
		// other scale uses 0.
		float pixelOffset = (Mathf.Abs(textScale) != 1f) ? 0f : GUIObject._ppos;
		Rect screenBounds = this._parentGuiObject.screenBounds;
		// Drops any faded material copy, so the next alpha change copies whatever material this
		// rebuild assigns.
		this._textMaterial = null;
		this._materialIsUnique = false;
		bool baked = this._parentGuiObject.getName().StartsWith("[BAKED]");
		// Each glyph gets four vertices and two triangles of three indices each; 10 glyphs give 40
		// vertices and 60 indices.
		int vertexCount = this._spriteData.Count * 4;
		Vector3[] vertices = new Vector3[vertexCount];
		Vector2[] uvs = new Vector2[vertexCount];
		Vector2[] uv2s = new Vector2[vertexCount];
		int vertexIndex = 0;
		int indexCount = this._spriteData.Count * 6;
		int[] triangles = new int[indexCount];
		int triangleIndex = 0;
		int firstVertex = 0;
		Color[] colours = null;
		// Vertex colours are allocated only when the parent has them; otherwise the mesh is given
		// a null colour array.
		if (this._parentGuiObject.HasVertexColours())
		{
			colours = new Color[vertexCount];
		}
		// With no glyphs the method stops here, after the text object has been placed but before
		// its mesh is touched.
		if (this._spriteData.Count == 0)
		{
			return false;
		}
		// Every glyph must come from the first glyph's page, because the mesh uses one material
		// with one page texture.
		byte pageNumber = this._spriteData[0]._pageNumber;
		foreach (GUIFontSpriteData glyph in this._spriteData)
		{
			if (pageNumber != glyph._pageNumber)
			{
				UnityEngine.Debug.LogError("Font system no longer supports multi-texture fonts (>1 page of glyphs)");
				return false;
			}
			Vector3 glyphPosition = new Vector3(glyph._worldCoOrds.x, glyph._worldCoOrds.y, this._parentGuiObject.inverseDepth);
			// Vertices are stored relative to the text object's position, because the mesh is
			// drawn in that object's local space.
			Vector3 glyphOffset = glyphPosition - this._textGameObject.transform.position;
			// Corner order is top-left, top-right, bottom-left, bottom-right, matching the
			// triangles (0,1,2) and (1,3,2) below.
			vertices[vertexIndex++] = glyphOffset + new Vector3(glyph._quadCoOrds.x - pixelOffset, glyph._quadCoOrds.y + pixelOffset, pixelOffset);
			vertices[vertexIndex++] = glyphOffset + new Vector3(glyph._quadCoOrds.x + glyph._quadCoOrds.width - pixelOffset, glyph._quadCoOrds.y + pixelOffset, pixelOffset);
			vertices[vertexIndex++] = glyphOffset + new Vector3(glyph._quadCoOrds.x - pixelOffset, glyph._quadCoOrds.y - glyph._quadCoOrds.height + pixelOffset, pixelOffset);
			vertices[vertexIndex++] = glyphOffset + new Vector3(glyph._quadCoOrds.x + glyph._quadCoOrds.width - pixelOffset, glyph._quadCoOrds.y - glyph._quadCoOrds.height + pixelOffset, pixelOffset);
			triangles[triangleIndex++] = firstVertex;
			triangles[triangleIndex++] = firstVertex + 1;
			triangles[triangleIndex++] = firstVertex + 2;
			triangles[triangleIndex++] = firstVertex + 1;
			triangles[triangleIndex++] = firstVertex + 3;
			triangles[triangleIndex++] = firstVertex + 2;
			firstVertex += 4;
			// Rewinds to the glyph's first vertex so the UVs fill the same four corners.
			vertexIndex -= 4;
			uvs[vertexIndex++] = new Vector2(glyph._uvCoOrds.x, glyph._uvCoOrds.y);
			uvs[vertexIndex++] = new Vector2(glyph._uvCoOrds.x + glyph._uvCoOrds.width, glyph._uvCoOrds.y);
			uvs[vertexIndex++] = new Vector2(glyph._uvCoOrds.x, glyph._uvCoOrds.y - glyph._uvCoOrds.height);
			uvs[vertexIndex++] = new Vector2(glyph._uvCoOrds.x + glyph._uvCoOrds.width, glyph._uvCoOrds.y - glyph._uvCoOrds.height);
			// Bit 1 wins over bit 4, and bit 4 over bit 2: channel 2 gives index 1, channel 4
			// gives 2, and any value with bit 1 gives 3. The index is packed as index*256+1, so
			// channel 3 becomes 769 and channel 0 becomes 1.
			bool hasChannelBit1 = (glyph._channelNumber & 1) == 1;
			bool hasChannelBit2 = (glyph._channelNumber & 2) == 2;
			bool hasChannelBit4 = (glyph._channelNumber & 4) == 4;
			float channelIndex = 0f;
			if (hasChannelBit2)
			{
				channelIndex = 1f;
			}
			if (hasChannelBit4)
			{
				channelIndex = 2f;
			}
			if (hasChannelBit1)
			{
				channelIndex = 3f;
			}
			float packedChannel = channelIndex * 256f + 1f;
			// uv2.y is each vertex's depth below the text origin, measured in lines: with a line
			// height of 40, a vertex at y -60 gets 1.5.
			float lineHeight = this._font._pFontLineHeight * textScale * this._parentGuiObject.monoObject.lineheight;
			vertexIndex -= 4;
			uv2s[vertexIndex] = new Vector2(packedChannel, -vertices[vertexIndex].y / lineHeight);
			vertexIndex++;
			uv2s[vertexIndex] = new Vector2(packedChannel, -vertices[vertexIndex].y / lineHeight);
			vertexIndex++;
			uv2s[vertexIndex] = new Vector2(packedChannel, -vertices[vertexIndex].y / lineHeight);
			vertexIndex++;
			uv2s[vertexIndex] = new Vector2(packedChannel, -vertices[vertexIndex].y / lineHeight);
			vertexIndex++;
			if (colours != null)
			{
				vertexIndex -= 4;
				// Colour is sampled one line height above each vertex.
				colours[vertexIndex] = this._parentGuiObject.FindVertexColourForPosition(new Vector2(vertices[vertexIndex].x, vertices[vertexIndex].y + lineHeight), lineHeight);
				vertexIndex++;
				colours[vertexIndex] = this._parentGuiObject.FindVertexColourForPosition(new Vector2(vertices[vertexIndex].x, vertices[vertexIndex].y + lineHeight), lineHeight);
				vertexIndex++;
				colours[vertexIndex] = this._parentGuiObject.FindVertexColourForPosition(new Vector2(vertices[vertexIndex].x, vertices[vertexIndex].y + lineHeight), lineHeight);
				vertexIndex++;
				colours[vertexIndex] = this._parentGuiObject.FindVertexColourForPosition(new Vector2(vertices[vertexIndex].x, vertices[vertexIndex].y + lineHeight), lineHeight);
				vertexIndex++;
			}
			// Corners 0 and 3 of each quad are turned back into world positions to grow the
			// overall bounds and to build the glyph's rectangles.
			Vector2 topLeft = new Vector2(vertices[vertexIndex - 4].x + this._textGameObject.transform.position.x, vertices[vertexIndex - 4].y + this._textGameObject.transform.position.y);
			minX = Mathf.Min(topLeft.x, minX);
			minY = Mathf.Min(topLeft.y, minY);
			maxX = Mathf.Max(topLeft.x, maxX);
			maxY = Mathf.Max(topLeft.y, maxY);
			Vector2 bottomRight = new Vector2(vertices[vertexIndex - 4 + 3].x + this._textGameObject.transform.position.x, vertices[vertexIndex - 4 + 3].y + this._textGameObject.transform.position.y);
			minX = Mathf.Min(bottomRight.x, minX);
			minY = Mathf.Min(bottomRight.y, minY);
			maxX = Mathf.Max(bottomRight.x, maxX);
			maxY = Mathf.Max(bottomRight.y, maxY);
			glyph._glyphRectScreen = Rect.MinMaxRect(topLeft.x, topLeft.y, bottomRight.x, bottomRight.y);
			// Converts from centre-origin world coordinates to top-left-origin screen coordinates;
			// the world rectangle then subtracts the parent screen's origin.
			glyph._glyphRectScreen.x = halfScreenWidth + glyph._glyphRectScreen.x;
			glyph._glyphRectScreen.y = halfScreenHeight - (glyph._glyphRectScreen.y + glyph._glyphRectScreen.height);
			glyph._glyphRectWorld = glyph._glyphRectScreen;
			glyph._glyphRectWorld.x = glyph._glyphRectWorld.x - screenBounds.x;
			glyph._glyphRectWorld.y = glyph._glyphRectWorld.y - screenBounds.y;
		}
		meshRenderer.castShadows = false;
		meshRenderer.receiveShadows = false;
		Mesh mesh = new Mesh();
		mesh.name = this._textGameObject.name;
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		mesh.uv2 = uv2s;
		mesh.colors = colours;
		// The old mesh is destroyed before the new one is assigned, so repeated rebuilds do not
		// keep stale meshes around.
		UnityEngine.Object.DestroyImmediate(meshFilter.sharedMesh);
		meshFilter.mesh = mesh;
		Texture texture = this._font.GetPageFromId(pageNumber);
		if (texture == null)
		{
			UnityEngine.Debug.LogError("no font page texture found: " + this._font.getName() + ", page " + pageNumber);
			return false;
		}
		// A first-glyph channel value other than 15 selects the multi-channel shader variants;
		// distance-field fonts get their own pair.
		bool useMultiChannelShader = this._spriteData[0]._channelNumber != 15;
		if (this._font._pFontDistance)
		{
			if (useMultiChannelShader)
			{
				this._shaderName = "Custom/DistanceFieldMultiChannel";
			}
			else
			{
				this._shaderName = "Custom/DistanceField";
			}
		}
		else if (useMultiChannelShader)
		{
			this._shaderName = "Custom/TextMultiChannel";
		}
		else
		{
			this._shaderName = "Custom/VertexColorUnlit";
		}
		// After this adjustment y is maxY, the top edge, which RefreshFitting and the bake camera
		// placement rely on.
		this._worldTextBounds = Rect.MinMaxRect(minX, minY, maxX, maxY);
		this._worldTextBounds.y = this._worldTextBounds.y + this._worldTextBounds.height;
		// The glyph mesh is drawn once through a dedicated camera on the GUIBake layer into a
		// render texture padded by 20 units, then copied into _bakedText. The object returns to
		// the GUI layer, and its mesh becomes one quad extending 10 units past the bounds on each
		// side to match that padding. The final material uses bakedShaderName.
		if (baked)
		{
			string bakedShaderName;
			if (this._font._pFontDistance)
			{
				bakedShaderName = "Custom/DistanceField";
			}
			else
			{
				bakedShaderName = "Custom/VertexColorUnlit";
			}
			if (useMultiChannelShader)
			{
				this._shaderName = "Custom/BakeTextMultiChannel";
			}
			else
			{
				this._shaderName = "Custom/VertexColorUnlitAdd";
			}
			string bakeMaterialName = string.Format("{0}-{1}-{2}-{3}", new object[]
			{
				this._font._pFontName,
				pageNumber,
				this._shaderName.Replace("/", "-"),
				texture.name
			});
			if (textStyleRef != null)
			{
				bakeMaterialName = bakeMaterialName + "-" + textStyleRef.getName();
			}
			meshRenderer.sharedMaterial = Facades<GUIRenderFacade>.Instance.GetSharedGuiMaterial(bakeMaterialName, texture, this._shaderName, string.Empty, this._font._pFontDistance);
			if (!Facades<GUIRenderFacade>.Instance.HasCamera("textBakeCamera"))
			{
				Facades<GUIRenderFacade>.Instance.AddCamera("textBakeCamera");
			}
			this._textGameObject.layer = LayerMask.NameToLayer("GUIBake");
			Camera camera = Facades<GUIRenderFacade>.Instance.GetCamera("textBakeCamera");
			camera.gameObject.SetActive(true);
			camera.clearFlags = CameraClearFlags.Color;
			camera.backgroundColor = new Color(0f, 0f, 0f, 0f);
			// The viewport width is the bounds' aspect ratio; bounds of 300×60 give 5.
			camera.rect = new Rect(0f, 0f, this._worldTextBounds.width / this._worldTextBounds.height, 1f);
			Vector3 position = this._worldTextBounds.center;
			position.y -= this._worldTextBounds.height;
			position.z = camera.transform.position.z;
			camera.transform.position = position;
			// Half of the padded height, so the orthographic view spans the text height plus 20.
			camera.orthographicSize = (this._worldTextBounds.height + 20f) * 0.5f;
			camera.cullingMask = 1 << this._textGameObject.layer;
			camera.renderingPath = RenderingPath.VertexLit;
			RenderTexture renderTexture = new RenderTexture((int)(this._worldTextBounds.width + 20f), (int)(this._worldTextBounds.height + 20f), 32);
			camera.targetTexture = renderTexture;
			this._bakedText = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.ARGB32, false);
			this._bakedText.wrapMode = TextureWrapMode.Clamp;
			// Pixels are read from the active render texture right after rendering, before the
			// camera and texture are released.
			camera.Render();
			RenderTexture.active = renderTexture;
			this._bakedText.ReadPixels(new Rect(0f, 0f, renderTexture.width, renderTexture.height), 0, 0);
			this._bakedText.Apply(false);
			camera.targetTexture = null;
			camera.gameObject.SetActive(false);
			RenderTexture.active = null;
			UnityEngine.Object.DestroyImmediate(renderTexture);
			this._textGameObject.layer = LayerMask.NameToLayer("GUI");
			texture = this._bakedText;
			vertices = new Vector3[4];
			uvs = new Vector2[4];
			triangles = new int[]
			{
				0,
				1,
				2,
				1,
				3,
				2
			};
			vertexIndex = 0;
			float quadLeft = this._worldTextBounds.x - this._textGameObject.transform.position.x;
			float quadTop = this._worldTextBounds.y - this._textGameObject.transform.position.y;
			vertices[vertexIndex++] = new Vector3(quadLeft - 10f, quadTop + 10f, 0f);
			vertices[vertexIndex++] = new Vector3(quadLeft + 10f + this._worldTextBounds.width, quadTop + 10f, 0f);
			vertices[vertexIndex++] = new Vector3(quadLeft - 10f, quadTop - this._worldTextBounds.height - 10f, 0f);
			vertices[vertexIndex++] = new Vector3(quadLeft + 10f + this._worldTextBounds.width, quadTop - this._worldTextBounds.height - 10f, 0f);
			vertexIndex -= 4;
			uvs[vertexIndex++] = new Vector2(0f, 1f);
			uvs[vertexIndex++] = new Vector2(1f, 1f);
			uvs[vertexIndex++] = new Vector2(0f, 0f);
			uvs[vertexIndex++] = new Vector2(1f, 0f);
			string name = mesh.name;
			mesh = new Mesh();
			mesh.name = name;
			mesh.vertices = vertices;
			mesh.uv = uvs;
			mesh.triangles = triangles;
			mesh.colors = new Color[]
			{
				Color.white,
				Color.white,
				Color.white,
				Color.white
			};
			mesh.uv2 = null;
			UnityEngine.Object.DestroyImmediate(meshFilter.sharedMesh);
			meshFilter.mesh = mesh;
			this._shaderName = bakedShaderName;
		}
		string materialName = string.Format("{0}-{1}-{2}", this._font._pFontName, pageNumber, this._shaderName.Replace("/", "-"));
		if (textStyleRef != null)
		{
			materialName = string.Format("{0}-{1}", materialName, textStyleRef.getName());
		}
		// A baked text draws its own texture, so its material is named after that texture.
		if (baked)
		{
			materialName = string.Format("{0}-{1}", materialName, texture.GetInstanceID());
		}
		// At runtime an existing material is kept unless a layout refresh is in progress or the text
		// was just baked (the bake material is still set). This preserves any unique material
		// created for fading.
		if (baked || !Application.isPlaying || meshRenderer.sharedMaterial == null || Facades<GUILayoutFacade>.Instance.Refreshing)
		{
			meshRenderer.sharedMaterial = Facades<GUIRenderFacade>.Instance.GetSharedGuiMaterial(materialName, texture, this._shaderName, string.Empty, this._font._pFontDistance);
		}
		// The text style receives the material now in use and reconfigures its shaders.
		if (textStyleRef != null)
		{
			textStyleRef.AddMaterial(meshRenderer.sharedMaterial);
			textStyleRef.ConfigureShaders();
		}
		this.RefreshFitting();
		this.RefreshRotation();
		this.active = this._parentGuiObject.active;
		// The rebuild reports success whenever a text object exists.
		return this.HasCharacterGameObjects();
	}

	/// <summary>
	/// Draws the whole text bounds in green and each glyph's screen rectangle in magenta, both
	/// converted to top-left-origin space.
	/// </summary>
	public void OnDrawGizmos(Camera guiCamera)
	{
		Rect r = this._textBounds;
		GUIObject.NormalizeRect(this._textBounds, ref r, ScreenSpace.TLOrigin);
		GUIEd_Screen.DrawGizmos(guiCamera, r, Color.green, GUIEd_Screen.EditorDrawStyle.Text);
		foreach (GUIFontSpriteData glyph in this._spriteData)
		{
			r = glyph._glyphRectScreen;
			GUIObject.NormalizeRect(glyph._glyphRectScreen, ref r, ScreenSpace.TLOrigin);
			GUIEd_Screen.DrawGizmos(guiCamera, r, Color.magenta, GUIEd_Screen.EditorDrawStyle.Text);
		}
	}

	/// <summary>
	/// Recomputes _textBounds from the world bounds, then scales the text object uniformly against
	/// the object rect. For a 200×50 rect with 400×40 text, the ratios are 0.5 and 1.25 and the
	/// minimum is 0.5; FIT_ALWAYS and FIT_SMALLER apply 0.5, while FIT_LARGER keeps 1.
	/// </summary>
	private void RefreshFitting()
	{
		if (this._textGameObject == null)
		{
			return;
		}
		if (this._spriteData.Count == 0)
		{
			return;
		}
		float halfScreenWidth = Facades<GUILayoutFacade>.Instance.ScreenWidth * 0.5f;
		float halfScreenHeight = Facades<GUILayoutFacade>.Instance.ScreenHeight * 0.5f;
		this._textBounds = new Rect(this._worldTextBounds.x + halfScreenWidth, halfScreenHeight - this._worldTextBounds.y, this._worldTextBounds.width, this._worldTextBounds.height);
		Rect worldSpaceRect = this._parentGuiObject.GetWorldSpaceRect();
		float scale = 1f;
		switch (this._parentGuiObject.monoObject.textfitting)
		{
			// KEEP and any other value return here, leaving the current scale untouched.
			default:
				return;
			case GUIObjectTextData.Fitting.FIT_ALWAYS:
			{
				float widthScale = worldSpaceRect.width / this._textBounds.width;
				float heightScale = worldSpaceRect.height / this._textBounds.height;
				scale = Mathf.Min(widthScale, heightScale);
				break;
			}
			case GUIObjectTextData.Fitting.FIT_LARGER:
			{
				float widthScale = worldSpaceRect.width / this._textBounds.width;
				float heightScale = worldSpaceRect.height / this._textBounds.height;
				float fitScale = Mathf.Min(widthScale, heightScale);
				if (fitScale > 1f)
				{
					scale = fitScale;
				}
				break;
			}
			case GUIObjectTextData.Fitting.FIT_SMALLER:
			{
				float widthScale = worldSpaceRect.width / this._textBounds.width;
				float heightScale = worldSpaceRect.height / this._textBounds.height;
				float fitScale = Mathf.Min(widthScale, heightScale);
				if (fitScale < 1f)
				{
					scale = fitScale;
				}
				break;
			}
		}
		this._textGameObject.transform.localScale = new Vector3(scale, scale, 1f);
	}

	/// <summary>
	/// Rotates about z by the configured number of degrees, relative to the parent.
	/// </summary>
	private void RefreshRotation()
	{
		this._textGameObject.transform.localRotation = Quaternion.Euler(0f, 0f, this._parentGuiObject.monoObject.textrotation);
	}

	/// <summary>
	/// Reuses a child with the given name if the parent has one; otherwise it keeps an already held
	/// text object, or else creates one on the GUI layer with a mesh filter and renderer. The out
	/// components come from whichever object is used.
	/// </summary>
	private void ValidateGameObject(string name, GameObject parent, out MeshFilter filter, out MeshRenderer renderer)
	{
		Transform existingChild = parent.transform.FindChild(name);
		filter = null;
		renderer = null;
		if (existingChild != null)
		{
			this._textGameObject = existingChild.gameObject;
		}
		if (this._textGameObject == null)
		{
			this._textGameObject = new GameObject(name);
			if (this._textGameObject != null)
			{
				this._textGameObject.layer = LayerMask.NameToLayer("GUI");
				this._textGameObject.transform.parent = parent.transform;
				filter = this._textGameObject.AddComponent<MeshFilter>();
				renderer = this._textGameObject.AddComponent<MeshRenderer>();
			}
		}
		else
		{
			filter = this._textGameObject.GetComponent<MeshFilter>();
			renderer = this._textGameObject.GetComponent<MeshRenderer>();
		}
		this.active = this._parentGuiObject.active;
	}

	public bool HasCharacterGameObjects()
	{
		return this._textGameObject != null;
	}

	private bool CheckFlag(GUIObjectTextData.GUITextFlags flag)
	{
		return (this._guiTextFlags & flag) != 0;
	}

	private void ToggleFlag(GUIObjectTextData.GUITextFlags flag)
	{
		this._guiTextFlags ^= flag;
	}

	/// <summary>
	/// Toggles only when the bit differs from the requested state, so setting or clearing the same
	/// flag twice has no further effect.
	/// </summary>
	private void SetFlag(GUIObjectTextData.GUITextFlags flag, bool set)
	{
		if (this.CheckFlag(flag) != set)
		{
			this.ToggleFlag(flag);
		}
	}

	/// <summary>
	/// Horizontal placement of the text origin within the object rect.
	/// </summary>
	public enum Alignment
	{
		LEFT,
		CENTRE,
		RIGHT
	}

	/// <summary>
	/// Vertical placement of the text origin within the object rect.
	/// </summary>
	public enum Anchor
	{
		TOP,
		CENTRE,
		BOTTOM
	}

	/// <summary>
	/// How RefreshFitting scales the text against its object rect.
	/// </summary>
	public enum Fitting
	{
		KEEP,
		FIT_SMALLER,
		FIT_LARGER,
		FIT_ALWAYS
	}

	/// <summary>
	/// ShouldRefresh shares bit 1 with RefreshRequested, so testing either one checks the same bit.
	/// </summary>
	[Flags]
	private enum GUITextFlags
	{
		RefreshRequested = 1,
		IsRefreshing = 2,
		ForceFullRefresh = 4,
		RefreshSprites = 8,
		RefreshFormat = 16,
		RefreshSize = 32,
		RefreshFitting = 64,
		RefreshRotation = 128,
		ShouldRefresh = 1
	}
}
