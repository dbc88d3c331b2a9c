/*
 * Drives a full-screen overlay that fades from opaque to clear over FADE_TIME real seconds each
 * time it is shown. It is reached through a lazily found, lazily initialised singleton. Once fully
 * transparent its renderer is turned off until the next show.
 */
using UnityEngine;

public class ScreenManagerFadeIn : ScreenManagerBase {
	
	private const float FADE_TIME = 0.5f;

	private static ScreenManagerFadeIn _instance;
	public static ScreenManagerFadeIn Instance {
		get {
            if (_instance == null) {
                // Looks the screen up in the scene on first access and initialises it at once, so
                // callers can use it before its own startup runs.
                _instance = GameObject.FindObjectOfType(typeof(ScreenManagerFadeIn)) as ScreenManagerFadeIn;
                if (_instance != null) {
                    _instance.initialise();
                }
            }

            return _instance;
		}
	}

	private GUIObjectImageData backgroundImageData;
	private MeshRenderer _screenRenderer;

	private float currentAlpha = 1.0f;
	private bool doWaitFrame;

	protected override void initialise() {
		// Guards against running twice, since both Instance and the base class can call this.
		if (isInitialised) {
			return;
		}

		backgroundImageData = _screen.GetGUIObject("Background")._object.imageData;
        _screenRenderer = _screen.GetComponentInChildren<MeshRenderer>();

        base.initialise();
	}

	protected override void showFadeIn() {
	}

	protected override void onShow() {
		currentAlpha = 1.0f;
		backgroundImageData.alphaInShader = currentAlpha;
		_screenRenderer.enabled = true;
		// Skips the next update so at least one update passes at full opacity before the fade
		// begins.
		doWaitFrame = true;
	}

	protected override void updateScreen() {
		// Once alpha reaches zero every later update returns here, leaving the renderer off until
		// onShow resets it.
		if (doWaitFrame || currentAlpha <= 0) {
			doWaitFrame = false;
			return;
		}

		// Alpha falls by the real frame time divided by 0.5 s; at 60 frames a second that is about
		// 0.033 a frame, clearing in roughly 30 frames.
		currentAlpha = Mathf.Clamp01(currentAlpha - AudioFacade.REAL_DELTA_TIME / FADE_TIME);
		backgroundImageData.alphaInShader = currentAlpha;
		if (currentAlpha <= 0) {
			_screenRenderer.enabled = false;
		} else {
			_screenRenderer.enabled = true;
		}
	}
}
