using UnityEngine;

/// <summary>
/// The component on a screen's GameObject. It holds the screen's flags, which its GUIScreenDock
/// (_object) reads and sets, and finds the screen's objects by path. GUILayoutFacade builds it
/// from the screen's layout view.
/// </summary>
public class GUIEd_Screen : MonoBehaviour
{
	public enum EditorDrawStyle
	{
		Text
	}

	/// <summary>
	/// Shown. Only the dock sets it, through GUIScreenDock.active.
	/// </summary>
	public bool				isActive = false;
	/// <summary>
	/// Its buttons take presses.
	/// </summary>
	public bool				interactive = true;
	/// <summary>
	/// While shown, the screens under it take no presses.
	/// </summary>
	public bool				modal = false;
	/// <summary>
	/// Shown over the current screen, which stays up.
	/// </summary>
	public bool				overlay = false;
	public bool				solo = false;
	/// <summary>
	/// The strings path that the screen's text ids are looked up under.
	/// </summary>
	public string			localisationRoot = string.Empty;

	public GUIScreenDock	_object;

	/// <summary>
	/// The object at a '/' path of object names below the screen, e.g. "titleBar/fullScreenBtn";
	/// null when there is none.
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

	/// <summary>
	/// Outlines a normalised rect in the editor's scene view. Nothing is drawn outside the editor.
	/// </summary>
	public static void DrawGizmos(Camera guiCamera, Rect rect, Color color, EditorDrawStyle style)
	{
	}
}
