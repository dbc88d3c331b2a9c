using System.Collections.Generic;
using System.Text;
using System.Xml;
using UnityEngine;
using DeepThought;

/*
	A layout view is an xml TextAsset, Resources/Views/<Name>.xml, loaded by LoadView when its
	resource group loads (an entry <view path="Views/Name"/>):

	<view name="IntroMenu" manager="ScreenManagerIntroMenu" localisationRoot="IntroMenu" modal="false" overlay="false" solo="false" interactive="true">
		<object name="PlayButton" x="412" y="500" width="200" height="60" textid="Play" image="playButton" message="OnPlayPressed" release="OnSelectButtonRelease"/>
		<object name="titleBar" x="0" y="0" width="1024" height="80">
			<object name="CurrencyLabel" x="800" y="10" width="200" height="40" textid="Currency" visible="false"/>
		</object>
	</view>

	view: name is the screen's dock (and its flow location); manager is the ScreenManager component
	put on the screen's GameObject; the rest are GUIEd_Screen's flags (interactive defaults to true).
	object: name; x, y, width, height in pixels of the 1024x768 reference screen, relative to the
	parent's top-left; textid, looked up under the screen's localisationRoot, else shown as it is;
	image, a texture path (Resources.Load); message, sent to the screen's GameObject when a press goes
	down on the object, and release, sent when it comes up over it (either makes it a button; the
	object itself is the argument); visible="false" starts it hidden, active="false" starts it off.
	Objects nest as in the view, later ones on top.
	Two more, for what src needs:
	link, a flow link followed (FlowFacade.FollowLink) when a press comes up over the object, after
	its release: the back buttons of screens whose code has no handler to leave by (EnterCodeScreen,
	WebUpgradePromo, LeadAwayScreen's refuse, CustomiseHero's enter code);
	texturePack, the path of a prefab with a TexturePack (Resources.Load, as the level select's map
	buttons), for objects whose code picks its entries (the HUD's faces).
*/

/// <summary>
/// The GUI's facade: builds the screens from their layout views, keeps a dock for each under this
/// node, knows the screen size and the fonts, and each tick turns a press on the screen into its
/// button's message. The screens shown are kept in the order they were shown; the last is on top.
/// </summary>
[ObjectFactory("GUILayoutFacade")]
public class GUILayoutFacade : Neuron
{
	public enum Message
	{
		Activate,
		Deactivate,
		Interactive,
		NonInteractive
	}

	private const string DEFAULT_FONT_NAME = "Default";
	private const int NO_TOUCH = -1;

	private List<GUIScreenDock>				_shownDocks = new List<GUIScreenDock>();
	private Dictionary<string, GUIFont>		_fonts = new Dictionary<string, GUIFont>();
	private Object							_defaultFontPack;
	private XmlDocument						_nodeDocument = new XmlDocument();
	private bool							_refreshing;
	private int								_lastScreenWidth;
	private int								_lastScreenHeight;

	// The press in progress: its button, and the finger (NO_TOUCH for the mouse).
	private GUIObject						_pressed;
	private int								_pressedFinger = NO_TOUCH;

	public GUILayoutFacade(Neuron parent, CreationParameters parameters)
		: base(parent, parameters)
	{
		_defaultFontPack = new Object();
		_defaultFontPack.name = DEFAULT_FONT_NAME;
		_lastScreenWidth = Screen.width;
		_lastScreenHeight = Screen.height;

		// Registered here, not on initialise: GUIRenderFacade's constructor reads the screen size.
		Facades<GUILayoutFacade>.Register(this);
	}

	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);

		switch(messageItem.getName())
		{
			case INITIALISE_STRING:
				Initialise();
				break;
			case TICK_STRING:
				Update();
				break;
			default:
				break;
		}
	}

	private void Initialise()
	{
		Neuron tickRelayList = Facades<DeepThoughtRoot>.Instance.GetTickRelayList();
		Relay tickRelay = Extensions.CreateNode(getName() + "_relay", "relay", tickRelayList, string.Empty) as Relay;
		tickRelay.SetTarget(this);
	}

	public float ScreenWidth
	{
		get { return Screen.width; }
	}

	public float ScreenHeight
	{
		get { return Screen.height; }
	}

	/// <summary>
	/// True while every screen is rebuilt for a new screen size.
	/// </summary>
	public bool Refreshing
	{
		get { return _refreshing; }
	}

	/// <summary>
	/// The dock of the named screen; null when no such screen has loaded.
	/// </summary>
	public GUIScreenDock GetDock(string name)
	{
		return tryGetChild(name) as GUIScreenDock;
	}

	/// <summary>
	/// The font for a font pack name, made on first use.
	/// </summary>
	public GUIFont GetFont(string name)
	{
		GUIFont font;
		if(!_fonts.TryGetValue(name, out font))
		{
			font = new GUIFont(name);
			_fonts[name] = font;
		}
		return font;
	}

	/// <summary>
	/// Activate and Deactivate show and hide a screen or object (a dock's own active setter comes
	/// back here once it has switched, to put the screen on top or take it off);
	/// Interactive and NonInteractive switch whether it takes presses.
	/// </summary>
	public void SendMessage(IGUIObject target, Message message, object data)
	{
		GUIScreenDock dock = target as GUIScreenDock;
		switch(message)
		{
			case Message.Activate:
				if(!target.active)
				{
					target.active = true;
				}
				else if(dock != null)
				{
					_shownDocks.Remove(dock);
					_shownDocks.Add(dock);
				}
				break;
			case Message.Deactivate:
				if(target.active)
				{
					target.active = false;
				}
				else if(dock != null)
				{
					_shownDocks.Remove(dock);
				}
				break;
			case Message.Interactive:
				if(!target.interactive)
				{
					target.interactive = true;
				}
				break;
			case Message.NonInteractive:
				if(target.interactive)
				{
					target.interactive = false;
				}
				break;
		}
	}

	public void ToggleFullscreen()
	{
		Screen.fullScreen = !Screen.fullScreen;
		Debug.Log("GUI: full screen " + (Screen.fullScreen ? "on" : "off"));
	}

	#region Views

	/// <summary>
	/// Builds a screen from its layout view (see the top of this file). The screen is not shown,
	/// but its GameObject is live, as a screen placed in a scene would be, so that its
	/// ScreenManager starts and initialises; it lasts across level loads.
	/// </summary>
	public void LoadView(string path)
	{
		TextAsset asset = Resources.Load(path, typeof(TextAsset)) as TextAsset;
		if(asset == null)
		{
			Debug.LogError("GUI: no layout view at " + path);
			return;
		}
		XmlDocument document = new XmlDocument();
		document.LoadXml(asset.text);
		XmlElement view = document.DocumentElement;
		string name = view.GetAttribute("name");

		GameObject screenObject = new GameObject(name);
		screenObject.layer = LayerMask.NameToLayer("GUI");
		Object.DontDestroyOnLoad(screenObject);

		GUIEd_Screen screen = screenObject.AddComponent<GUIEd_Screen>();
		screen.localisationRoot = view.GetAttribute("localisationRoot");
		screen.modal = view.GetAttribute("modal") == "true";
		screen.overlay = view.GetAttribute("overlay") == "true";
		screen.solo = view.GetAttribute("solo") == "true";
		screen.interactive = view.GetAttribute("interactive") != "false";
		screen._object = new GUIScreenDock(this, new CreationParameters(NodeElement(name), screen));

		int count = BuildObjects(view, screenObject.transform, screen._object);

		string manager = view.GetAttribute("manager");
		if(manager.Length > 0)
		{
			screenObject.AddComponent(manager);
		}
		Debug.Log("GUI: loaded view " + name + " (" + count + " objects)");
	}

	/// <summary>
	/// Builds the objects of an element's <object> children, and theirs; gives the count built.
	/// </summary>
	private int BuildObjects(XmlElement parentElement, Transform parentTransform, Neuron parentNode)
	{
		int count = 0;
		foreach(XmlNode node in parentElement.ChildNodes)
		{
			XmlElement element = node as XmlElement;
			if(element == null || element.Name != "object")
			{
				continue;
			}

			string name = element.GetAttribute("name");
			GameObject gameObject = new GameObject(name);
			gameObject.layer = parentTransform.gameObject.layer;
			gameObject.transform.parent = parentTransform;

			GUIEd_Object monoObject = gameObject.AddComponent<GUIEd_Object>();
			monoObject.xoffset = ReadNumber(element, "x");
			monoObject.yoffset = ReadNumber(element, "y");
			monoObject.width = ReadNumber(element, "width");
			monoObject.height = ReadNumber(element, "height");
			monoObject.textid = element.GetAttribute("textid");
			monoObject.fontPack = _defaultFontPack;
			if(element.HasAttribute("image"))
			{
				monoObject.image = Resources.Load(element.GetAttribute("image"), typeof(Texture)) as Texture;
			}
			if(element.HasAttribute("texturePack"))
			{
				monoObject.texturePack = LoadTexturePack(element.GetAttribute("texturePack"));
			}
			monoObject.button.message = element.GetAttribute("message");
			monoObject.button.release = element.GetAttribute("release");
			monoObject.button.link = element.GetAttribute("link");

			GUIObject guiObject = new GUIObject(parentNode, new CreationParameters(NodeElement(name), monoObject));
			if(element.GetAttribute("visible") == "false")
			{
				guiObject.visible = false;
			}
			if(element.GetAttribute("active") == "false")
			{
				guiObject.active = false;
			}
			count += 1 + BuildObjects(element, gameObject.transform, guiObject);
		}
		return count;
	}

	/// <summary>
	/// The TexturePack on the prefab at path, ready to give its entries; null when there is none.
	/// </summary>
	private static TexturePack LoadTexturePack(string path)
	{
		TexturePack texturePack = Resources.Load(path, typeof(TexturePack)) as TexturePack;
		if(texturePack == null || !texturePack.Init())
		{
			Debug.LogError("GUI: no texture pack at " + path);
			return null;
		}
		return texturePack;
	}

	private static float ReadNumber(XmlElement element, string attribute)
	{
		float value;
		float.TryParse(element.GetAttribute(attribute), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
		return value;
	}

	/// <summary>
	/// A childless element that names a node built in code.
	/// </summary>
	private XmlElement NodeElement(string name)
	{
		XmlElement element = _nodeDocument.CreateElement("node");
		element.SetAttribute("name", name);
		return element;
	}

	#endregion
	#region Input

	private void Update()
	{
		RefreshForScreenSize();

		if(_pressed == null)
		{
			if(Input.GetMouseButtonDown(0))
			{
				Press(Input.mousePosition, NO_TOUCH);
			}
			else
			{
				foreach(Touch touch in Input.touches)
				{
					if(touch.phase == TouchPhase.Began)
					{
						Press(touch.position, touch.fingerId);
						break;
					}
				}
			}
		}
		else if(_pressedFinger == NO_TOUCH)
		{
			if(!Input.GetMouseButton(0))
			{
				Release(Input.mousePosition);
			}
		}
		else
		{
			bool held = false;
			foreach(Touch touch in Input.touches)
			{
				if(touch.fingerId != _pressedFinger)
				{
					continue;
				}
				held = true;
				if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
				{
					Release(touch.position);
				}
				break;
			}
			// A finger gone without an end is let go where the button is not.
			if(!held)
			{
				_pressed = null;
			}
		}
	}

	/// <summary>
	/// Point in Unity screen pixels, bottom-left origin.
	/// </summary>
	private void Press(Vector2 point, int finger)
	{
		GUIObject button = FindButtonAt(new Vector2(point.x, ScreenHeight - point.y));
		if(button == null)
		{
			return;
		}
		_pressed = button;
		_pressedFinger = finger;

		GUIEd_Object.Button settings = button.monoObject.button;
		string handler = (settings.message.Length > 0) ? settings.message : (settings.release.Length > 0) ? settings.release : "link " + settings.link;
		Debug.Log("GUI: " + button.Screen.getName() + "/" + button.GetPath() + " -> " + handler);
		if(settings.message.Length > 0)
		{
			button.Screen.gameObject.SendMessage(settings.message, button.monoObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void Release(Vector2 point)
	{
		GUIObject button = _pressed;
		_pressed = null;
		if(button.gameObject == null || !button.screenBounds.Contains(new Vector2(point.x, ScreenHeight - point.y)))
		{
			return;
		}
		GUIEd_Object.Button settings = button.monoObject.button;
		if(settings.release.Length > 0)
		{
			button.Screen.gameObject.SendMessage(settings.release, button.monoObject, SendMessageOptions.DontRequireReceiver);
		}
		if(settings.link.Length > 0)
		{
			Facades<FlowFacade>.Instance.FollowLink(settings.link);
		}
	}

	/// <summary>
	/// The topmost button under a point (top-left origin): screens from the last shown down,
	/// stopping under a modal one, and in each the later object in its view first.
	/// </summary>
	private GUIObject FindButtonAt(Vector2 point)
	{
		for(int i = _shownDocks.Count - 1; i >= 0; i--)
		{
			GUIScreenDock dock = _shownDocks[i];
			if(!IsShown(dock))
			{
				continue;
			}
			if(dock.interactive)
			{
				List<GUIObject> objects = new List<GUIObject>();
				CollectObjects(dock, objects);
				for(int j = objects.Count - 1; j >= 0; j--)
				{
					if(IsButton(objects[j]) && objects[j].screenBounds.Contains(point))
					{
						return objects[j];
					}
				}
			}
			if(dock.modal)
			{
				break;
			}
		}
		return null;
	}

	private static bool IsButton(GUIObject guiObject)
	{
		GUIEd_Object.Button settings = guiObject.monoObject.button;
		return (settings.message.Length > 0 || settings.release.Length > 0 || settings.link.Length > 0) && settings.Enabled && guiObject.interactive && IsShown(guiObject);
	}

	private static bool IsShown(GUIObject guiObject)
	{
		return guiObject.gameObject != null && guiObject.gameObject.activeInHierarchy && guiObject.visible;
	}

	/// <summary>
	/// A dock that was disposed, or whose GameObject is gone, no longer counts as shown.
	/// </summary>
	private bool IsShown(GUIScreenDock dock)
	{
		return dock.getParent() == this && dock.gameObject != null && dock.active;
	}

	/// <summary>
	/// The objects under a node, in view order (each before its children).
	/// </summary>
	private static void CollectObjects(Neuron node, List<GUIObject> objects)
	{
		foreach(Neuron child in node)
		{
			GUIObject guiObject = child as GUIObject;
			if(guiObject != null)
			{
				objects.Add(guiObject);
				CollectObjects(guiObject, objects);
			}
		}
	}

	/// <summary>
	/// On a new screen size every screen's objects are built again for it, and each screen is told
	/// (OnRefresh).
	/// </summary>
	private void RefreshForScreenSize()
	{
		if(Screen.width == _lastScreenWidth && Screen.height == _lastScreenHeight)
		{
			return;
		}
		_lastScreenWidth = Screen.width;
		_lastScreenHeight = Screen.height;

		_refreshing = true;
		foreach(Neuron child in this)
		{
			foreach(Neuron objectNode in child)
			{
				GUIObject guiObject = objectNode as GUIObject;
				if(guiObject != null)
				{
					guiObject.Refresh(true);
				}
			}
		}
		if(Facades<GUIRenderFacade>.Instance != null)
		{
			Facades<GUIRenderFacade>.Instance.Refresh();
		}
		_refreshing = false;

		foreach(Neuron child in this)
		{
			GUIScreenDock dock = child as GUIScreenDock;
			if(dock != null)
			{
				dock.gameObject.SendMessage("OnRefresh", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	#endregion
	#region Host

	/// <summary>
	/// The centre of the object at "Dock/Object/Child" in screen pixels from the top left, or
	/// null when that object is not on a shown screen.
	/// </summary>
	public Vector2? GetScreenPoint(string path)
	{
		int slash = path.IndexOf('/');
		GUIScreenDock dock = (slash > 0) ? GetDock(path.Substring(0, slash)) : null;
		if(dock == null || !IsShown(dock))
		{
			return null;
		}
		GUIEd_Object monoObject = dock.MonoScreen.GetGUIObject(path.Substring(slash + 1));
		if(monoObject == null || !IsShown(monoObject._object))
		{
			return null;
		}
		return monoObject._object.screenBounds.center;
	}

	/// <summary>
	/// What is on screen: each shown screen, bottom first, then under it each of its shown
	/// objects by path, with its text where it has some; buttons are marked.
	/// </summary>
	public string DescribeScreen()
	{
		StringBuilder text = new StringBuilder();
		foreach(GUIScreenDock dock in _shownDocks)
		{
			if(!IsShown(dock))
			{
				continue;
			}
			text.AppendLine(dock.getName());

			List<GUIObject> objects = new List<GUIObject>();
			CollectObjects(dock, objects);
			foreach(GUIObject guiObject in objects)
			{
				if(!IsShown(guiObject))
				{
					continue;
				}
				text.Append("  " + dock.getName() + "/" + guiObject.GetPath());
				string shownText = GetText(guiObject);
				if(shownText.Length > 0)
				{
					text.Append(" \"" + shownText.Replace("\n", "\\n") + "\"");
				}
				if(IsButton(guiObject))
				{
					text.Append(" [button]");
				}
				text.AppendLine();
			}
		}
		return text.ToString();
	}

	/// <summary>
	/// The object's text as it stands now, localised; textid set without a poll is laid out here.
	/// </summary>
	private static string GetText(GUIObject guiObject)
	{
		if(string.IsNullOrEmpty(guiObject.monoObject.textid))
		{
			return string.Empty;
		}
		if(guiObject.textData == null)
		{
			guiObject.monoObject.PollTextProperties();
		}
		return guiObject.textData.GetLocalisedText() ?? string.Empty;
	}

	#endregion
}
