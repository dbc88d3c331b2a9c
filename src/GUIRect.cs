/*
 * Wraps an editor object's offset and size. The four properties read and write that object
 * directly, while rect is a snapshot that changes only when UpdateRect runs, which the constructor
 * does once.
 */
using UnityEngine;

public class GUIRect
{
	private GUIEd_Object _monoObject;

	private Rect _rect;

	public Rect rect
	{
		get
		{
			return this._rect;
		}
	}

	public GUIRect(GUIEd_Object monoObject)
	{
		this._monoObject = monoObject;
		this.UpdateRect();
	}

	/// <summary>
	/// Must be called after the properties change, or rect keeps the old values.
	/// </summary>
	public void UpdateRect()
	{
		this._rect = new Rect(this._monoObject.xoffset, this._monoObject.yoffset, this._monoObject.width, this._monoObject.height);
	}

	public float xoffset
	{
		get
		{
			return this._monoObject.xoffset;
		}
		set
		{
			this._monoObject.xoffset = value;
		}
	}

	public float yoffset
	{
		get
		{
			return this._monoObject.yoffset;
		}
		set
		{
			this._monoObject.yoffset = value;
		}
	}

	public float width
	{
		get
		{
			return this._monoObject.width;
		}
		set
		{
			this._monoObject.width = value;
		}
	}

	public float height
	{
		get
		{
			return this._monoObject.height;
		}
		set
		{
			this._monoObject.height = value;
		}
	}

	/// <summary>
	/// Whole-screen rect from the layout facade, with its origin at (0, 0).
	/// </summary>
	public static Rect FullScreenBounds()
	{
		return new Rect(0f, 0f, Facades<GUILayoutFacade>.Instance.ScreenWidth, Facades<GUILayoutFacade>.Instance.ScreenHeight);
	}
}
