/*
 * Adapts a GUIEd_Screen component, handed in as the creation parameter, into an IGUIObject node,
 * so layout code can treat a whole screen like any GUI object. Its bounds always span the full
 * layout screen, its anchor is one shared fixed object, and most flags are read straight from the
 * screen component. Setting active or interactive writes the component and, while playing, sends
 * GUILayoutFacade a matching message.
 */
using UnityEngine;
using DeepThought;

public class GUIScreenDock : Neuron, IGUIObject
{
	private static GUIScreenAnchor	s_anchor = null;

	private Rect			_rect;
	private Rect			_screenBoundsNormalised;

	private GUIEd_Screen	_monoScreen;
	private GameObject		_gameObject;

	public GUIScreenDock(Neuron parent, CreationParameters parameters)
		: base(parent, parameters)
	{
		// One anchor instance is created lazily and shared by every dock.
		if(null == s_anchor)
		{
			s_anchor = new GUIScreenAnchor();
		}

		// parameters.param must be a GUIEd_Screen; any other value leaves _monoScreen null and the
		// next line throws.
		_monoScreen = parameters.param as GUIEd_Screen;
		_gameObject = _monoScreen.gameObject;
	}

	public GUIEd_Screen		MonoScreen		{ get { return _monoScreen; } }

	// IGUIObject
	public IGUIObject	uiGroup				{ get { return this; } }
	public GameObject	gameObject			{ get { return _gameObject; } }

	public IGUIAnchor	anchor				{ get { return s_anchor; } }
	/// <summary>
	/// A dock has no local rect, so callers get null and a warning; screenBounds gives the
	/// full-screen rect instead.
	/// </summary>
	public GUIRect		bounds				{ get { Debug.LogWarning("Screen Dock has no local bounds, use screenBounds instead."); return null; } }
	public Rect			screenBounds		{ get { return GetScreenRect(); } }

	public float		depth				{ get { return 0.0f; } }

	public string		localisationRoot	{ get { return _monoScreen.localisationRoot; } }
	public bool			overlay				{ get { return _monoScreen.overlay; } }
	public bool			modal				{ get { return _monoScreen.modal; } }
	public bool			solo				{ get { return _monoScreen.solo; } }
		
	public bool active
	{
		get { return _monoScreen.isActive; }
		set
		{
			// Activating turns the GameObject on first, so the child updates and messages below
			// act on an active object.
			if(value)
			{
				_monoScreen.gameObject.SetActive(value);
			}

			_monoScreen.isActive = value;
			
			// Only direct children are visited; each one carrying a GUIEd_Object has its wrapped
			// object's active set to match.
			foreach(Transform child in _monoScreen.transform)
			{
				GUIEd_Object	childObject = child.GetComponent<GUIEd_Object>();
				if(childObject != null)
				{
					childObject._object.active = value;
				}
			}

			// Messages go out only in play mode; in the editor only the stored state changes.
			if(Application.isPlaying)
			{
				if(value)
				{
					Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.Activate, null);

					if(_monoScreen != null)
					{
						_monoScreen.enabled = true;
						_monoScreen.SendMessage("OnScreenActivated", SendMessageOptions.DontRequireReceiver);
					}
				}
				else
				{
					Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.Deactivate, null);
					if(_monoScreen != null)
					{
						_monoScreen.enabled = true;
						_monoScreen.SendMessage("OnScreenDeactivated", SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			
			// if we're deactivating, let this be the last thing we do
			if(!value)
			{
				_monoScreen.gameObject.SetActive(value);
			}
		}
	}

	public bool interactive
	{
		get { return _monoScreen.interactive; }
		set
		{
			_monoScreen.interactive = value;
			
			if(Application.isPlaying)
			{
				if(value)
				{
					Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.Interactive, null);
				}
				else
				{
					Facades<GUILayoutFacade>.Instance.SendMessage(this, GUILayoutFacade.Message.NonInteractive, null);
				}
			}
		}
	}
	// ~IGUIObject

	private Rect GetScreenRect()
	{
		// Reuses one Rect field, but Rect is a struct, so the caller gets a copy. For a 1280x720
		// layout the result is (0,0)-(1280,720).
		_rect.xMin = 0.0f;
		_rect.yMin = 0.0f;
		_rect.xMax = Facades<GUILayoutFacade>.Instance.ScreenWidth;
		_rect.yMax = Facades<GUILayoutFacade>.Instance.ScreenHeight;

		return _rect;
	}

    public Rect GetNormalizedScreenRect(ScreenSpace screenSpace)
    {
        _screenBoundsNormalised.xMin = 0.0f;
        _screenBoundsNormalised.yMin = 0.0f;
        _screenBoundsNormalised.xMax = 1.0f;
        _screenBoundsNormalised.yMax = 1.0f;

        // With a bottom-left origin the y range is flipped: yMin becomes 1, then yMax becomes 0,
        // giving a height of -1.
        if (screenSpace == ScreenSpace.BLOrigin)
        {
            _screenBoundsNormalised.yMin = 1.0f;
            _screenBoundsNormalised.yMax = 0.0f;
        }

        return _screenBoundsNormalised;
    }

	/// <summary>
	/// Fixed anchor for a screen: top and left set, centred on both axes, no aspect lock; every
	/// setter ignores its value.
	/// </summary>
	internal class GUIScreenAnchor : IGUIAnchor
	{
		public GUIScreenAnchor()
		{
		}
		
		public bool				left				{ get { return true; } set { } }
		public bool				top					{ get { return true; } set { } }
		public bool				bottom				{ get { return false; } set { } }
		public bool				right				{ get { return false; } set { } }
		public bool				horizontal			{ get { return false; } set { } }
		public bool				vertical			{ get { return false; } set { } }
		public float			lockratio			{ get { return 1.0f; } set { } }
		public GUIAnchor.LockAspect	lockaspect		{ get { return GUIAnchor.LockAspect.None; } set { } }
		public AnchorMode		anchorModeH			{ get { return AnchorMode.Center; } set { } }
		public AnchorMode		anchorModeV			{ get { return AnchorMode.Center; } set { } }
	}
}
