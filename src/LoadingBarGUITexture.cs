using UnityEngine;

/// <summary>
/// Draws a splash image and a progress bar with OnGUI, surviving scene loads until hidden.
/// </summary>
public class LoadingBarGUITexture : MonoBehaviour  {
	
	public Texture 	splashTexture;
	public Texture 	barTexture;
	public Texture 	barCoverTexture;
	public float  initialWidth;
	public float  initialHeight;
	private float _initialX  		= -1.0f;
	private Rect 	splashRect		= new Rect(-512.0f,-384.0f,1024.0f,768.0f);
	private Rect 	barRect    		= new Rect(-120.8f,-300.0f,254.92f,26.0f);
	private Rect 	barCoverRect    = new Rect(-120.8f,-300.0f,254.92f,26.0f);
	private bool    doShowBar 		= true;
	private float   _lastProgress 	= 0.0f;
    
	void Awake() {
		// Keeps the device awake during loading.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		useGUILayout = false;
		setUpSplashRect();
		setUpBarRects();
		DontDestroyOnLoad(gameObject);
	}
	
	void setUpBarRects() {
		// Get the part of the image that you would like to draw
		Rect imageRect = new Rect( -120.8f, -300.0f, 254.92f, 26.0f );
		
		// Get info from the image rect
		// Ratios scale the bar from the initialWidth by initialHeight design resolution to the
		// current screen; zero design sizes make them infinite.
		float widthRatio = initialWidth / Screen.width;
		float heightRatio = initialHeight / Screen.height;
		float fixedHeight = imageRect.height / heightRatio;
		float fixedWidth = imageRect.width / widthRatio;
		float startX = imageRect.x / widthRatio;
		// The x of the first layout is kept, so later resizes do not move the bar's start.
		if ( _initialX == -1.0f ) {
			_initialX = startX;
		}
		
		// Make the new image recat from the info gotten from the original
		barRect = new Rect((_initialX+Screen.width/2.0f), Screen.height*0.9f, fixedWidth, fixedHeight);
		// The cover slides right by progress times the scaled bar width, uncovering the bar
		// beneath.
		barCoverRect = new Rect((_initialX+_lastProgress*fixedWidth+Screen.width/2.0f), Screen.height*0.9f, fixedWidth, fixedHeight);
	}
	
	void setUpSplashRect() {
		// Get the part of the image that you would like to draw
		Rect imageRect = new Rect( -512.0f, -384.0f, 1024.0f, 768.0f );
		
		// Get info from the image rect
		float imageAspectRatio = imageRect.width/imageRect.height;
		// Splash fills the screen height and keeps the 4:3 image ratio, centred horizontally.
		float heightRatio = imageRect.height / Screen.height;
		
		// Get the utc screen size with the same aspect ration (originalHeight)
		float originalHeight = Screen.height;
		float originalWidth = originalHeight * imageAspectRatio;
		float startX = -(originalWidth)*0.5f;
		float startY = -(originalHeight)*0.5f;
		
		// Make the new image recat from the info gotten from the original
		splashRect = new Rect(startX+Screen.width/2.0f,startY+Screen.height/2.0f,originalWidth,originalHeight);
	}
	
	/// <summary>
	/// Progress is clamped to 0..1 before being stored.
	/// </summary>
	public void SetWidthPercentage(float p) {
		p = Mathf.Clamp01(p);
		_lastProgress = p;
		setUpBarRects();
	}
	
	public bool visible {
		get { return doShowBar; }
		set { doShowBar = value; }
	}
	
	void OnGUI () {
		if(doShowBar) {
			// Rects are rebuilt every frame so a change of screen size is followed.
			setUpBarRects();
			setUpSplashRect();
			// Draw the splash texture
			
			GUI.DrawTexture(splashRect, splashTexture);
			GUI.DrawTexture(barRect, barTexture);
			GUI.DrawTexture(barCoverRect, barCoverTexture);
		}
	}
}
