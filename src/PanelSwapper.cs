using UnityEngine;

/// <summary>
/// Loads an upgrade page's image only while that page is current and swaps in the blank image
/// otherwise, so hidden pages hold no textures. A page with slideshow images cycles through them,
/// fading the next image in on the secondary panel over the primary one.
/// </summary>
public class PanelSwapper
{
	private const float SLIDE_TIME = 3.0f;
	private const float FADE_TIME = 0.5f;

	public int panelSwapperId;

	public string resourceLocation;
	public string blankResourceLocation;
	public string[] slideshowResourceLocations;

	public GUIEd_Object panel;
	public GUIEd_Object secondaryPanel;

	private bool isShowing;
	private int slideIndex;
	private float slideTime;

	public PanelSwapper()
	{
	}

	private bool isSlideshow
	{
		get
		{
			return slideshowResourceLocations != null && slideshowResourceLocations.Length > 0 && secondaryPanel != null;
		}
	}

	/// <summary>
	/// Called on every page change with the index of the page now current.
	/// </summary>
	public void refresh(int currentPageIdx)
	{
		bool wasShowing = isShowing;
		isShowing = currentPageIdx == panelSwapperId;

		if(isShowing && !wasShowing)
		{
			slideIndex = 0;
			slideTime = 0.0f;
			if(isSlideshow)
			{
				showSlide();
			}
			else
			{
				ScreenManagerBase.changeGUIObjectTexture(panel, resourceLocation);
			}
		}
		else if(!isShowing)
		{
			ScreenManagerBase.changeGUIObjectTexture(panel, blankResourceLocation);
			if(secondaryPanel != null)
			{
				ScreenManagerBase.changeGUIObjectTexture(secondaryPanel, blankResourceLocation);
			}
		}
	}

	public void update()
	{
		if(!isShowing || !isSlideshow)
		{
			return;
		}

		slideTime += Time.deltaTime;

		// The last FADE_TIME of each slide fades the next image in over the current one.
		float fade = Mathf.Clamp01((slideTime - (SLIDE_TIME - FADE_TIME)) / FADE_TIME);
		setSecondaryAlpha(fade);

		if(slideTime >= SLIDE_TIME)
		{
			slideTime = 0.0f;
			slideIndex = (slideIndex + 1) % slideshowResourceLocations.Length;
			showSlide();
		}
	}

	private void showSlide()
	{
		int nextIndex = (slideIndex + 1) % slideshowResourceLocations.Length;
		ScreenManagerBase.changeGUIObjectTexture(panel, slideshowResourceLocations[slideIndex]);
		ScreenManagerBase.changeGUIObjectTexture(secondaryPanel, slideshowResourceLocations[nextIndex]);
		setSecondaryAlpha(0.0f);
	}

	private void setSecondaryAlpha(float alpha)
	{
		secondaryPanel._object.imageData.alphaInShader = alpha;
	}
}
