using UnityEngine;

/// <summary>
/// Placed in a loaded scene to hide whichever loading spinner and loading bar are still up.
/// </summary>
public class LoadingScreenClearer : MonoBehaviour {

    // Use this for initialization
    void Awake()
    {
        if ( SceneLoader.currentSpinner != null ) {
        	SceneLoader.currentSpinner._object.active = false;
        	SceneLoader.currentSpinner._object.Refresh(true);
        }
        
        LoadingBarGUITexture spinner = GameObject.FindObjectOfType( typeof( LoadingBarGUITexture ) ) as LoadingBarGUITexture;
        if ( spinner != null ) {
        	spinner.visible = false;
        }
    }
}
