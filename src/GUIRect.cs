using UnityEngine;

/// <summary>
/// Exposes a GUIEd_Object's offset and size. The setters write straight through to the object.
/// </summary>
public class GUIRect
{
	private GUIEd_Object _o;

	private Rect _rect;

	/// <summary>
	/// Cached copy that is only updated by UpdateRect. It can lag behind values changed through the
	/// setters.
	/// </summary>
	public Rect rect
	{
		get
		{
			return this._rect;
		}
	}

	public GUIRect(GUIEd_Object o)
	{
		this._o = o;
		this.UpdateRect();
	}

	public void UpdateRect()
	{
		this._rect = new Rect(this._o.xoffset, this._o.yoffset, this._o.width, this._o.height);
	}

	public float xoffset
	{
		get
		{
			return this._o.xoffset;
		}
		set
		{
			this._o.xoffset = value;
		}
	}

	public float yoffset
	{
		get
		{
			return this._o.yoffset;
		}
		set
		{
			this._o.yoffset = value;
		}
	}

	public float width
	{
		get
		{
			return this._o.width;
		}
		set
		{
			this._o.width = value;
		}
	}

	public float height
	{
		get
		{
			return this._o.height;
		}
		set
		{
			this._o.height = value;
		}
	}

	public static Rect FullScreenBounds()
	{
		return new Rect(0f, 0f, Facades<GUILayoutFacade>.Instance.ScreenWidth, Facades<GUILayoutFacade>.Instance.ScreenHeight);
	}
}
