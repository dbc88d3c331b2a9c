using UnityEngine;

public class SceneMusicStarter : MonoBehaviour
{
    public AudioClip sceneMusic;
	public string replaceSource;
	
	private bool hasStartedMusic = false;

    // Use this for initialization
    void Awake () 
    {
		if(replaceSource != null && replaceSource != string.Empty)
		{
        	GameObject sourceObject = GameObject.Find(replaceSource);
			
			if (sourceObject != null)
			{ 
				AudioListener listener = sourceObject.GetComponent<AudioListener>();
				if (listener != null)
				{ 
					Debug.Log( "Old splash listener destroyed!");
        			// DestroyImmediate removes the listener at once, so a later listener search by
        			// AudioFacade does not find it.
        			DestroyImmediate(listener);
				}
			}
		}
    }

    // Use this for initialization
    void Start () 
    {
		Debug.Log( "Scene music starting...");
		hasStartedMusic = false;
	}
	
	// Update is called once per frame
	void Update () 
    {
		if(hasStartedMusic == true) 
		{
			return;
		}
		
		if(Facades<FlowFacade>.Instance == null || Facades<FlowFacade>.Instance.CurrentLocation == "CopyrightInfoScreen") 
		{
			return;
		}
		
        if (Facades<AudioFacade>.Instance != null
            && sceneMusic != null)
        {
	 		if(replaceSource != null && replaceSource != string.Empty)
			{
	        	GameObject sourceObject = GameObject.Find(replaceSource);
				if (sourceObject != null)
				{ 
						Debug.Log( "Old splash music destroyed!");
		       			DestroyImmediate(sourceObject);
				}
			}
			
			Debug.Log( "Scene music started [" + sceneMusic.name + "]");
			// playNewMusicClip returns false while no listener is found, so Update tries again
			// next frame.
			hasStartedMusic = Facades<AudioFacade>.Instance.playNewMusicClip(sceneMusic, false, 0, false);
        }
    }
}
