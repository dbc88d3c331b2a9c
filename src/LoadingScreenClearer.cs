/*
 * On Awake, hides the current scene-loading spinner and the persistent loading bar, if either
 * exists, so the loading screen clears once this scene starts.
 */
using UnityEngine;

public class LoadingScreenClearer : MonoBehaviour {

    // Use this for initialization
    void Awake()
    {
        if ( SceneLoader.currentSpinner != null ) {
        	SceneLoader.currentSpinner._object.active = false;
        	SceneLoader.currentSpinner._object.Refresh(true);
        }
        
        LoadingBarGUITexture loadingBar = GameObject.FindObjectOfType( typeof( LoadingBarGUITexture ) ) as LoadingBarGUITexture;
        if ( loadingBar != null ) {
        	loadingBar.visible = false;
        }
    }
}
