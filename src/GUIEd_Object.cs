using UnityEngine;

/// <summary>
/// The component on each on-screen object's GameObject: the object's settings as plain fields
/// (layout, image, colours, text and button). Code changes a field and then calls the matching
/// Poll* method, which pushes the change into the object's GUIObject (_object) and rebuilds it.
/// GUILayoutFacade builds it from the screen's layout view.
/// </summary>
public class GUIEd_Object : MonoBehaviour
{
	/// <summary>
	/// Whether presses reach the button, and the messages it sends to its screen's GameObject:
	/// message when a press goes down on it, release when it comes up over it; then the flow link
	/// it follows, if any.
	/// </summary>
	public class Button
	{
		public bool		Enabled = true;
		public string	message = string.Empty;
		public string	release = string.Empty;
		public string	link = string.Empty;
	}

	// Layout, in pixels of the 1024x768 reference screen, relative to the parent's top-left.
	public float		xoffset;
	public float		yoffset;
	public float		width;
	public float		height;

	// Image: the texture, else the texture pack's entry at texturePackIndex.
	public Texture		image;
	public TexturePack	texturePack;
	public int			texturePackIndex;
	public float		imagerot;

	public Color		topLeft = Color.white;
	public Color		topRight = Color.white;
	public Color		bottomLeft = Color.white;
	public Color		bottomRight = Color.white;

	// Text: textid is looked up under the screen's localisationRoot, else shown as it is.
	public string		textid = string.Empty;
	/// <summary>
	/// The font asset; only its name is read, GUILayoutFacade.GetFont makes the font from it.
	/// </summary>
	public Object		fontPack;
	public GUIEd_TextStyle	textStyle;
	public float		textscale = 1.0f;
	public bool			textscaleAsPercentage;
	public float		lineheight = 1.0f;
	public float		textrotation;
	public bool			wordwrap;
	public GUIObjectTextData.Alignment	textalign;
	public GUIObjectTextData.Anchor		textanchor;
	public GUIObjectTextData.Fitting	textfitting;

	public Button		button = new Button();

	public GUIObject	_object;

	/// <summary>
	/// The object and everything under it take part; false switches its GameObject off.
	/// </summary>
	public bool isActive
	{
		get { return _object.active; }
		set { _object.active = value; }
	}

	/// <summary>
	/// This object's own image and text are shown; its children keep their own setting.
	/// </summary>
	public bool isVisible
	{
		get { return _object.visible; }
		set { _object.visible = value; }
	}

	/// <summary>
	/// The object at a '/' path of object names below this one; null when there is none.
	/// </summary>
	public GUIEd_Object GetGUIObject(string path)
	{
		Transform child = transform.Find(path);
		if(child == null)
		{
			return null;
		}
		return child.GetComponent<GUIEd_Object>();
	}

	public void PollTextProperties()
	{
		_object.RefreshText();
	}

	public void PollImageProperties()
	{
		_object.SetImageAsset(image);
		_object.SetTexturePackAsset(texturePack);
		_object.CheckForImageData();
		if(_object.imageData != null)
		{
			_object.imageData.Initialise(true);
		}
	}

	/// <summary>
	/// The corner colours tint both the image and the text.
	/// </summary>
	public void PollVertexColors()
	{
		if(_object.imageData != null)
		{
			_object.imageData.Initialise(true);
		}
		_object.RefreshText();
	}

	public void PollBounds()
	{
		_object.Refresh(true);
	}

	/// <summary>
	/// Pushes every field at once, as after an animation has changed them.
	/// </summary>
	public void UpdateNodeValues()
	{
		_object.SetImageAsset(image);
		_object.SetTexturePackAsset(texturePack);
		_object.CheckForImageData();
		_object.Refresh(true);
	}

	/// <summary>
	/// Plays the object's own animation clips, if it has any, at the given speed; the animated
	/// fields reach the object through UpdateNodeValues.
	/// </summary>
	public void OnPlayAnimation(float speed)
	{
		if(animation == null)
		{
			return;
		}
		foreach(AnimationState state in animation)
		{
			state.speed = speed;
		}
		animation.Play();
	}

	public void OnStopAnimation()
	{
		if(animation != null)
		{
			animation.Stop();
		}
	}
}
