/*
 * Runs the startup logo sequence by fading a full-screen "Foreground" overlay over each logo in
 * turn and then hands over to the "LoadComplete" link once background loading finishes. onShow
 * resets the state, and updateScreen advances a stage machine in currentStage by Time.deltaTime,
 * writing currentAlpha to the overlay's shader alpha after each step. Around every fade it sets
 * DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING, and a fade only advances once HAS_PAUSED or
 * IsLoadFinished is true; the flag is cleared for the showing stages. EndSequence then shows a
 * loading bar, and OnMovieComplete follows the link and destroys this object.
 */
using System.Collections;
using UnityEngine;

public class ScreenManagerCopyrightScreen : ScreenManagerBase
{
	private const float FADE_TIME = 0.75f;

	private const float LEGO_SHOW_TIME = 3.5f;

	private const float LEGOID_SHOW_TIME = 3.5f;

	private const float PRE_MIREVEX_DELAY = 0f;

	private const float PRE_LEGOID_DELAY = 0f;

	private const float MIREVEX_SHOW_TIME = 3f;

	public CopyrightDisplayStage currentStage;

	/// <summary>
	/// Seconds left in the current stage; each stage counts it down to zero.
	/// </summary>
	private float currentStageTime = FADE_TIME;

	/// <summary>
	/// Alpha written to the Foreground overlay: 1 fully covers the logo, 0 reveals it.
	/// </summary>
	private float currentAlpha = 1f;

	/// <summary>
	/// Number of updateScreen calls ignored after onShow before any stage time is counted.
	/// </summary>
	private int skipFrames = 2;

	/// <summary>
	/// Progress shown on the loading bar, eased toward DeepThoughtBehaviour.LoadProgress by
	/// UpdateLoadingBar.
	/// </summary>
	private float delta = 0.04f;

	private float ratio;

	private GUIEd_Object loadingAnim;

	private GUIEd_Object mirevexLogo;

	private GUIEd_Object legoLogo;

	private GUIEd_Object legoIdLogo;

	private GUIEd_Object copyrightText;

	private GUIEd_Object foreground;

	private bool isPlayingIntroMovie;

	private bool hasStarted;

	private MovieTextureInfo introMovie;

	private float progress;

	private LoadingBarGUITexture loadingBar;

	private void Start()
	{
		// Once initialise has run, Start does nothing more.
		if (isInitialised)
		{
			return;
		}
		initialise();
		_screen = base.gameObject.GetComponent<GUIEd_Screen>();
		// If the dock does not exist yet, ActivateScreen activates it later.
		if (screenDock != null)
		{
			screenDock.active = true;
		}
		else
		{
			StartCoroutine(ActivateScreen());
		}
	}

	private IEnumerator ActivateScreen()
	{
		// Polls every 0.2 seconds until screenDock is set, then activates it once.
		do
		{
			yield return new WaitForSeconds(0.2f);
		}
		while (screenDock == null);
		screenDock.active = true;
		yield return null;
	}

	protected override void initialise()
	{
		// Looks up the sequence's GUI objects by name; updateScreen and onShow use these without
		// null checks.
		_screen = base.gameObject.GetComponent<GUIEd_Screen>();
		mirevexLogo = _screen.GetGUIObject("amusoLogo");
		legoLogo = _screen.GetGUIObject("legoLogo");
		copyrightText = _screen.GetGUIObject("copyLabel");
		foreground = _screen.GetGUIObject("Foreground");
		legoIdLogo = _screen.GetGUIObject("LEGOid");
		base.initialise();
	}

	/// <summary>
	/// Left empty so the base fade-in is not used; fading is driven by currentAlpha in
	/// updateScreen.
	/// </summary>
	protected override void showFadeIn()
	{
	}

	protected override void onShow()
	{
		// hasStarted keeps a second show from restarting the sequence; OnMovieComplete clears it.
		if (hasStarted)
		{
			return;
		}
		GameObject blackBackground = GameObject.Find("BlackBackground");
		if (blackBackground != null)
		{
			Object.Destroy(blackBackground);
		}
		loadingBar = Object.FindObjectOfType(typeof(LoadingBarGUITexture)) as LoadingBarGUITexture;
		if (loadingBar != null)
		{
			loadingBar.SetWidthPercentage(0f);
		}
		hasStarted = true;
		currentAlpha = 0f;
		currentStageTime = FADE_TIME;
		currentStage = CopyrightDisplayStage.LEGO_FADE_IN;
		DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = true;
		skipFrames = 2;
		legoIdLogo.isActive = false;
		mirevexLogo.isActive = false;
		legoLogo.isActive = true;
		copyrightText.isActive = true;
		if (loadingBar != null)
		{
			loadingBar.visible = false;
			progress = 0f;
		}
	}

	protected override void onHide()
	{
		if (loadingBar != null)
		{
			loadingBar.visible = false;
		}
	}

	protected override void updateScreen()
	{
		// The first updates after onShow return early, before the overlay alpha is written.
		if (skipFrames > 0)
		{
			skipFrames--;
			return;
		}
		switch (currentStage)
		{
		case CopyrightDisplayStage.LEGO_FADE_IN:
			// Fade stages wait until loading reports paused or finished; returning here also skips
			// the overlay alpha write below.
			if (!DeepThoughtBehaviour.HAS_PAUSED && !DeepThoughtBehaviour.IsLoadFinished)
			{
				return;
			}
			currentStageTime -= Time.deltaTime;
			// Alpha follows the remaining time, e.g. 0.375 s of 0.75 s left gives 0.5. Clamp01
			// pins it to exactly 0 once the time goes negative, so the equality test can fire.
			currentAlpha = Mathf.Clamp01(currentStageTime / FADE_TIME);
			if (currentAlpha == 0f)
			{
				currentStage = CopyrightDisplayStage.LEGO_SHOWING;
				currentStageTime = LEGO_SHOW_TIME;
				// Loading may resume while the logo is fully shown.
				DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = false;
			}
			break;
		case CopyrightDisplayStage.LEGO_SHOWING:
			currentStageTime -= Time.deltaTime;
			// ratio reaches 1 once the 3.5 s show time has run out, e.g. 0.5 s left gives 1 -
			// 0.5/3.5 ≈ 0.857.
			ratio = 1f - Mathf.Clamp01(currentStageTime / LEGO_SHOW_TIME);
			if (ratio >= 1f)
			{
				currentStage = CopyrightDisplayStage.LEGO_FADE_OUT;
				currentStageTime = FADE_TIME;
				DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = true;
			}
			break;
		case CopyrightDisplayStage.LEGO_FADE_OUT:
			if (!DeepThoughtBehaviour.HAS_PAUSED && !DeepThoughtBehaviour.IsLoadFinished)
			{
				return;
			}
			currentStageTime -= Time.deltaTime;
			// Fade-out runs the other way: alpha rises from 0 to exactly 1, covering the logo
			// before the next one is swapped in.
			currentAlpha = 1f - Mathf.Clamp01(currentStageTime / FADE_TIME);
			if (currentAlpha == 1f)
			{
				currentStage = CopyrightDisplayStage.MIREVEX_FADE_IN;
				currentStageTime = FADE_TIME;
				DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = true;
				legoIdLogo.isActive = false;
				mirevexLogo.isActive = true;
				legoLogo.isActive = false;
				copyrightText.isActive = false;
			}
			break;
		case CopyrightDisplayStage.PRE_LEGOID_DELAY:
			currentStageTime -= Time.deltaTime;
			ratio = 1f - Mathf.Clamp01(currentStageTime / PRE_LEGOID_DELAY);
			if (ratio >= 1f)
			{
				currentStage = CopyrightDisplayStage.LEGOID_FADE_IN;
				currentStageTime = FADE_TIME;
				DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = true;
				legoIdLogo.isActive = true;
				mirevexLogo.isActive = false;
				legoLogo.isActive = false;
				copyrightText.isActive = false;
			}
			break;
		case CopyrightDisplayStage.LEGOID_FADE_IN:
			if (!DeepThoughtBehaviour.HAS_PAUSED && !DeepThoughtBehaviour.IsLoadFinished)
			{
				return;
			}
			currentStageTime -= Time.deltaTime;
			currentAlpha = Mathf.Clamp01(currentStageTime / FADE_TIME);
			if (currentAlpha == 0f)
			{
				currentStage = CopyrightDisplayStage.LEGOID_SHOWING;
				currentStageTime = LEGOID_SHOW_TIME;
				DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = false;
			}
			break;
		case CopyrightDisplayStage.LEGOID_SHOWING:
			currentStageTime -= Time.deltaTime;
			ratio = 1f - Mathf.Clamp01(currentStageTime / LEGOID_SHOW_TIME);
			if (ratio >= 1f)
			{
				currentStage = CopyrightDisplayStage.LEGOID_FADE_OUT;
				currentStageTime = FADE_TIME;
				DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = true;
			}
			break;
		case CopyrightDisplayStage.LEGOID_FADE_OUT:
			if (!DeepThoughtBehaviour.HAS_PAUSED && !DeepThoughtBehaviour.IsLoadFinished)
			{
				return;
			}
			currentStageTime -= Time.deltaTime;
			currentAlpha = 1f - Mathf.Clamp01(currentStageTime / FADE_TIME);
			if (currentAlpha == 1f)
			{
				currentStage = CopyrightDisplayStage.MIREVEX_FADE_IN;
				currentStageTime = FADE_TIME;
				DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = true;
				legoIdLogo.isActive = false;
				mirevexLogo.isActive = false;
				legoLogo.isActive = false;
				copyrightText.isActive = false;
				// EndSequence replaces the MIREVEX_FADE_IN stage set just above with
				// WAITING_FOR_LOAD.
				EndSequence();
			}
			break;
		case CopyrightDisplayStage.PRE_MIREVEX_DELAY:
			currentStageTime -= Time.deltaTime;
			ratio = 1f - Mathf.Clamp01(currentStageTime / PRE_MIREVEX_DELAY);
			if (ratio >= 1f)
			{
				currentStage = CopyrightDisplayStage.MIREVEX_FADE_IN;
				currentStageTime = FADE_TIME;
				DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = true;
				legoIdLogo.isActive = false;
				mirevexLogo.isActive = true;
				legoLogo.isActive = false;
				copyrightText.isActive = false;
			}
			break;
		case CopyrightDisplayStage.MIREVEX_FADE_IN:
			if (!DeepThoughtBehaviour.HAS_PAUSED && !DeepThoughtBehaviour.IsLoadFinished)
			{
				return;
			}
			currentStageTime -= Time.deltaTime;
			currentAlpha = Mathf.Clamp01(currentStageTime / FADE_TIME);
			if (currentAlpha == 0f)
			{
				currentStage = CopyrightDisplayStage.MIREVEX_SHOWING;
				currentStageTime = MIREVEX_SHOW_TIME;
				DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = false;
			}
			break;
		case CopyrightDisplayStage.MIREVEX_SHOWING:
			currentStageTime -= Time.deltaTime;
			ratio = 1f - Mathf.Clamp01(currentStageTime / MIREVEX_SHOW_TIME);
			if (ratio >= 1f)
			{
				currentStage = CopyrightDisplayStage.MIREVEX_FADE_OUT;
				currentStageTime = FADE_TIME;
				DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = true;
			}
			break;
		case CopyrightDisplayStage.MIREVEX_FADE_OUT:
			if (!DeepThoughtBehaviour.HAS_PAUSED && !DeepThoughtBehaviour.IsLoadFinished)
			{
				return;
			}
			currentStageTime -= Time.deltaTime;
			currentAlpha = 1f - Mathf.Clamp01(currentStageTime / FADE_TIME);
			// Until the overlay is fully opaque, nothing else happens this frame.
			if (!(currentAlpha == 1f))
			{
				break;
			}
			mirevexLogo.isActive = false;
			mirevexLogo.isVisible = false;
			mirevexLogo._object.imageData.alphaInShader = 0f;
			// In demo mode the LEGOid logo is skipped and the sequence ends here; otherwise LEGOid
			// fades in next.
			if (!GameFacade.IS_DEMO_MODE)
			{
				currentStage = CopyrightDisplayStage.LEGOID_FADE_IN;
				currentStageTime = FADE_TIME;
				DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = true;
				legoIdLogo.isActive = true;
				mirevexLogo.isActive = false;
				legoLogo.isActive = false;
				copyrightText.isActive = false;
			}
			else
			{
				EndSequence();
			}
			break;
		case CopyrightDisplayStage.WAITING_FOR_LOAD:
			// Leaves only once loading has finished; the loading bar object is destroyed before
			// handover.
			if (DeepThoughtBehaviour.IsLoadFinished)
			{
				if (loadingBar != null)
				{
					Object.Destroy(loadingBar.gameObject);
				}
				OnMovieComplete();
			}
			break;
		case CopyrightDisplayStage.INTRO_MOVIE:
			if (introMovie != null)
			{
				introMovie.update();
			}
			// Any key press ends this stage at once.
			if (Input.anyKey)
			{
				OnMovieComplete();
			}
			break;
		}
		// Runs after every stage that did not return early, so the overlay follows currentAlpha.
		if (foreground._object != null && foreground._object.imageData != null)
		{
			foreground._object.imageData.alphaInShader = currentAlpha;
		}
	}

	/// <summary>
	/// Stops any movie, follows the "LoadComplete" flow link, then disposes the dock and destroys
	/// this screen's object before unloading unused assets.
	/// </summary>
	private void OnMovieComplete()
	{
		isPlayingIntroMovie = false;
		if (introMovie != null)
		{
			introMovie.stopMovie();
		}
		hasStarted = false;
		Facades<FlowFacade>.Instance.FollowLink("LoadComplete");
		_screenDock.Dispose();
		Object.Destroy(base.gameObject);
		Resources.UnloadUnusedAssets();
	}

	private void EndSequence()
	{
		// Loading is allowed to run freely while waiting; updateScreen polls IsLoadFinished from
		// now on.
		currentStage = CopyrightDisplayStage.WAITING_FOR_LOAD;
		DeepThoughtBehaviour.DO_PAUSE_ASSET_LOADING = false;
		// If loading is still going, the overlay is cleared and the bar starts from the current
		// progress; if it has finished, the next update hands over at once.
		if (!DeepThoughtBehaviour.IsLoadFinished)
		{
			if (loadingBar != null)
			{
				loadingBar.visible = true;
				progress = DeepThoughtBehaviour.LoadProgress;
				StartCoroutine(UpdateLoadingBar());
			}
			currentAlpha = 0f;
		}
	}

	private IEnumerator UpdateLoadingBar()
	{
		// The loop ends when the bar is hidden, for example by onHide.
		yield return new WaitForEndOfFrame();
		while (loadingBar.visible)
		{
			if (progress < DeepThoughtBehaviour.LoadProgress)
			{
				// Progress creeps up at most 0.0025 every 0.25 s (0.01 per second) and never
				// passes LoadProgress, e.g. going from 0.40 to 0.50 takes 40 steps, or 10 seconds.
				progress = Mathf.Min(progress + 0.0025f, DeepThoughtBehaviour.LoadProgress);
			}
			// Values above 1 wrap back to 0.
			if (progress > 1f)
			{
				progress = 0f;
			}
			loadingBar.SetWidthPercentage(progress);
			yield return new WaitForSeconds(0.25f);
		}
		yield return null;
	}

	private void OnGUI()
	{
		// Movie drawing happens only while isPlayingIntroMovie is true and a movie is set.
		if (isPlayingIntroMovie && introMovie != null)
		{
			introMovie.onGUI();
		}
	}
}
