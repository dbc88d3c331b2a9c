using UnityEngine;
using System.Collections;

/// <summary>
/// Sits on the building screen's object. On a signal it shows the loading spinner and loads the
/// scene named by levelName; once the scene is built it sends "OnLevelLoaded" to the components
/// beside it. The scene's LoadingScreenClearer hides the spinner it leaves in currentSpinner.
/// </summary>
public class SceneLoader : MonoBehaviour {
	public static GUIEd_Object currentSpinner;

	public GUIEd_Object loadingSpinner;
	public string levelName;

	private void OnSignal() {
		currentSpinner = loadingSpinner;
		if(loadingSpinner != null) {
			loadingSpinner._object.active = true;
			loadingSpinner._object.Refresh(true);
		}
		StartCoroutine(loadLevel());
	}

	private IEnumerator loadLevel() {
		// One frame lets the spinner show before the load.
		yield return null;
		Application.LoadLevel(levelName);
		yield return null;
		SendMessage("OnLevelLoaded", SendMessageOptions.DontRequireReceiver);
	}
}
