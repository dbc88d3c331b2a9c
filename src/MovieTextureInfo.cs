using UnityEngine;

/// <summary>
/// A full-screen movie played before the menus: while playing, its current frame is drawn over
/// the whole screen. The copyright screen has no movie assigned, so it never plays one.
/// </summary>
public class MovieTextureInfo
{
	public Texture movieTexture;

	private bool isPlaying = true;

	public void update()
	{
	}

	public void stopMovie()
	{
		isPlaying = false;
	}

	public void onGUI()
	{
		if(isPlaying && movieTexture != null)
		{
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), movieTexture);
		}
	}
}
