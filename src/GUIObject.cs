using System.Collections.Generic;
using UnityEngine;
using DeepThought;

/// <summary>
/// The node for one on-screen object, under its parent object's node or its screen's dock.
/// Its place comes from its GUIEd_Object's offsets in the 1024x768 reference screen, scaled to the
/// real screen and added to its parent's place; moving its GameObject (GUIObjectMover) shifts it
/// from there. It owns the object's image and text data.
/// </summary>
public class GUIObject : Neuron, IGUIObject
{
	public const float REFERENCE_WIDTH = 1024.0f;
	public const float REFERENCE_HEIGHT = 768.0f;

	/// <summary>
	/// Half-pixel shift for glyph quads drawn at their native scale.
	/// </summary>
	public static float		_ppos = 0.5f;

	/// <summary>
	/// Each new object is drawn a step nearer the camera than the one before, so later objects
	/// in a view are on top.
	/// </summary>
	private const float		DEPTH_STEP = 0.0005f;
	private static int		s_objectCount = 0;

	private GUIEd_Object	_monoObject;
	private GameObject		_gameObject;
	private GUIObject		_parentObject;
	private GUIScreenDock	_screen;
	private GUIRect			_bounds;
	private GUIAnchor		_anchor;
	private GUITextStyle	_textStyle;
	private Rect			_normalisedRect;
	private float			_depth;

	private bool			_active = true;
	private bool			_visible = true;
	private bool			_interactive = true;

	private Texture			_imageAsset;
	private TexturePack		_texturePackAsset;

	public GUIObjectImageData	imageData;
	public GUIObjectTextData	textData;

	/// <summary>
	/// parameters.param must be the object's GUIEd_Object, with its fields already set; the parent
	/// is the parent object's node or the screen's dock.
	/// </summary>
	public GUIObject(Neuron parent, CreationParameters parameters)
		: base(parent, parameters)
	{
		_monoObject = parameters.param as GUIEd_Object;
		_monoObject._object = this;
		_gameObject = _monoObject.gameObject;

		_parentObject = parent as GUIObject;
		_screen = (_parentObject != null) ? _parentObject.Screen : parent as GUIScreenDock;
		_bounds = new GUIRect(_monoObject);
		_anchor = new GUIAnchor();
		_depth = Mathf.Min(++s_objectCount * DEPTH_STEP, 0.999f);

		SetImageAsset(_monoObject.image);
		SetTexturePackAsset(_monoObject.texturePack);
		CheckForImageData();
		if(imageData != null)
		{
			imageData.Initialise(true);
		}
		RefreshText();
	}

	public GUIEd_Object		monoObject		{ get { return _monoObject; } }
	public GUIScreenDock	Screen			{ get { return _screen; } }
	public float			inverseDepth	{ get { return -_depth; } }

	// IGUIObject
	public IGUIObject	uiGroup			{ get { return (_parentObject != null) ? (IGUIObject)_parentObject : _screen; } }
	public GameObject	gameObject		{ get { return _gameObject; } }
	public IGUIAnchor	anchor			{ get { return _anchor; } }
	public GUIRect		bounds			{ get { return _bounds; } }
	public float		depth			{ get { return _depth; } }

	/// <summary>
	/// On-screen pixels, top-left origin.
	/// </summary>
	public Rect screenBounds
	{
		get
		{
			// The GameObject rests at zero; a move shifts the object, y up.
			Rect rect = LayoutRect();
			Vector3 shift = _gameObject.transform.position;
			rect.x += shift.x;
			rect.y -= shift.y;
			return rect;
		}
	}

	public Rect GetNormalizedScreenRect(ScreenSpace screenSpace = ScreenSpace.TLOrigin)
	{
		NormalizeRect(screenBounds, ref _normalisedRect, screenSpace);
		return _normalisedRect;
	}

	/// <summary>
	/// The object's own switch (also the screen's, for its top objects): false switches its
	/// GameObject, and so everything under it, off.
	/// </summary>
	public bool active
	{
		get { return _active; }
		set
		{
			_active = value;
			_gameObject.SetActive(value);
		}
	}

	public bool interactive
	{
		get { return _interactive; }
		set { _interactive = value; }
	}
	// ~IGUIObject

	/// <summary>
	/// Whether the object's own image and text are shown.
	/// </summary>
	public bool visible
	{
		get { return _visible; }
		set
		{
			_visible = value;
			ApplyVisibility();
		}
	}

	/// <summary>
	/// The layout place without the GameObject's shift: the parent's, plus the offsets scaled from
	/// the reference screen.
	/// </summary>
	private Rect LayoutRect()
	{
		float screenWidth = Facades<GUILayoutFacade>.Instance.ScreenWidth;
		float screenHeight = Facades<GUILayoutFacade>.Instance.ScreenHeight;
		Rect parent = (_parentObject != null) ? _parentObject.LayoutRect() : new Rect(0.0f, 0.0f, screenWidth, screenHeight);
		float scaleX = screenWidth / REFERENCE_WIDTH;
		float scaleY = screenHeight / REFERENCE_HEIGHT;
		return new Rect(parent.x + _monoObject.xoffset * scaleX, parent.y + _monoObject.yoffset * scaleY, _monoObject.width * scaleX, _monoObject.height * scaleY);
	}

	/// <summary>
	/// The place in the GUI camera's world: origin at the screen centre, y up, one unit a pixel;
	/// the rect's y is its top edge.
	/// </summary>
	public Rect GetWorldSpaceRect()
	{
		return ToWorld(screenBounds);
	}

	/// <summary>
	/// As GetWorldSpaceRect but without the GameObject's shift: the place relative to the
	/// GameObject, where the image quad is built.
	/// </summary>
	internal Rect GetLocalSpaceRect()
	{
		return ToWorld(LayoutRect());
	}

	private Rect ToWorld(Rect rect)
	{
		float halfWidth = Facades<GUILayoutFacade>.Instance.ScreenWidth * 0.5f;
		float halfHeight = Facades<GUILayoutFacade>.Instance.ScreenHeight * 0.5f;
		return new Rect(rect.x - halfWidth, halfHeight - rect.y, rect.width, rect.height);
	}

	/// <summary>
	/// Scales a pixel rect to 0..1 of the screen. With a bottom-left origin the rect is flipped:
	/// yMin is its top and yMax its bottom.
	/// </summary>
	public static void NormalizeRect(Rect rect, ref Rect normalised, ScreenSpace screenSpace)
	{
		float screenWidth = Facades<GUILayoutFacade>.Instance.ScreenWidth;
		float screenHeight = Facades<GUILayoutFacade>.Instance.ScreenHeight;
		normalised.xMin = rect.xMin / screenWidth;
		normalised.xMax = rect.xMax / screenWidth;
		if(screenSpace == ScreenSpace.BLOrigin)
		{
			normalised.yMin = 1.0f - rect.yMin / screenHeight;
			normalised.yMax = 1.0f - rect.yMax / screenHeight;
		}
		else
		{
			normalised.yMin = rect.yMin / screenHeight;
			normalised.yMax = rect.yMax / screenHeight;
		}
	}

	/// <summary>
	/// Rebuilds the object and the objects under it from their current settings.
	/// </summary>
	public void Refresh(bool force)
	{
		_bounds.UpdateRect();
		if(imageData != null)
		{
			imageData.Initialise(force);
		}
		if(textData != null)
		{
			textData.Refresh(force);
		}
		ApplyVisibility();

		List<Neuron> children = new List<Neuron>();
		getChildren(children);
		foreach(Neuron child in children)
		{
			GUIObject childObject = child as GUIObject;
			if(childObject != null)
			{
				childObject.Refresh(force);
			}
		}
	}

	/// <summary>
	/// Lays the text out again from textid, creating the text data on the first text.
	/// </summary>
	internal void RefreshText()
	{
		if(textData == null)
		{
			if(string.IsNullOrEmpty(_monoObject.textid))
			{
				return;
			}
			textData = new GUIObjectTextData(this);
			textData.Initialise();
		}
		else
		{
			textData.Refresh(true);
		}
		ApplyVisibility();
	}

	public Texture			imageAsset			{ get { return _imageAsset; } }
	public TexturePack		texturePackAsset	{ get { return _texturePackAsset; } }

	/// <summary>
	/// The texture shown; it wins over a texture pack. Takes effect on the image data's next
	/// Initialise.
	/// </summary>
	public void SetImageAsset(Texture texture)
	{
		_imageAsset = texture;
	}

	public void SetTexturePackAsset(TexturePack texturePack)
	{
		_texturePackAsset = texturePack;
	}

	/// <summary>
	/// Creates the image data once the object has a texture or a texture pack.
	/// </summary>
	public void CheckForImageData()
	{
		if(imageData == null && (_imageAsset != null || _texturePackAsset != null))
		{
			imageData = new GUIObjectImageData(this);
		}
	}

	/// <summary>
	/// The object's text style, or null when it has none.
	/// </summary>
	public GUITextStyle GetTextStyleRef()
	{
		if(_monoObject.textStyle == null)
		{
			return null;
		}
		if(_textStyle == null)
		{
			_textStyle = new GUITextStyle(_monoObject.textStyle);
		}
		return _textStyle;
	}

	/// <summary>
	/// True when any corner is tinted.
	/// </summary>
	public bool HasVertexColours()
	{
		return _monoObject.topLeft != Color.white || _monoObject.topRight != Color.white || _monoObject.bottomLeft != Color.white || _monoObject.bottomRight != Color.white;
	}

	/// <summary>
	/// The corner colours blended at a point given relative to the object's top-left, y up. With a
	/// line height the top-to-bottom blend spans one line, measured up from the line's bottom;
	/// otherwise it spans the object.
	/// </summary>
	public Color FindVertexColourForPosition(Vector2 position, float? lineHeight)
	{
		Rect rect = GetWorldSpaceRect();
		float across = (rect.width > 0.0f) ? Mathf.Clamp01(position.x / rect.width) : 0.0f;
		float up;
		if(lineHeight.HasValue && lineHeight.Value != 0.0f)
		{
			up = Mathf.Clamp01(position.y / lineHeight.Value);
		}
		else
		{
			up = (rect.height > 0.0f) ? Mathf.Clamp01(1.0f + position.y / rect.height) : 1.0f;
		}
		Color top = Color.Lerp(_monoObject.topLeft, _monoObject.topRight, across);
		Color bottom = Color.Lerp(_monoObject.bottomLeft, _monoObject.bottomRight, across);
		return Color.Lerp(bottom, top, up);
	}

	/// <summary>
	/// The object's path below its screen, e.g. "titleBar/fullScreenBtn".
	/// </summary>
	public string GetPath()
	{
		return (_parentObject != null) ? _parentObject.GetPath() + "/" + getName() : getName();
	}

	private void ApplyVisibility()
	{
		if(imageData != null)
		{
			imageData.active = _visible;
		}
		if(textData != null)
		{
			textData.active = _visible;
		}
	}
}
