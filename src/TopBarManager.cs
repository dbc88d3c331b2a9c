/*
 * Drives a top bar GUI. It wraps the bar and its full-screen button in visibility groups, sets the
 * title and currency labels, and moves the currency label and icon to take the button's place when
 * the button is hidden. The constructor looks up each child by a fixed path, so updateCurrency and
 * the properties depend on those children being present. Each updateCurrency call reads the
 * current value from the player data facade and writes it as the label text.
 */
using UnityEngine;

public class TopBarManager
{
	/// <summary>
	/// These paths are looked up under the bar object that is passed to the constructor.
	/// </summary>
	private const string PATH_TO_TITLE_LABEL = "TitleLabel";
	
	private const string PATH_TO_CURRENCY_ICON = "heroPointsIcon";
	private const string PATH_TO_CURRENCY_LABEL = "PointsLabel";
	private const string PATH_TO_FULL_SCREEN_BUTTON = "fullScreenBtn";
	private const float ICON_GAP = 5;
	
	/// <summary>
	/// A zero vector means the position has not been captured yet; initialPosition fills it lazily.
	/// </summary>
	private Vector3 _initialPosition = Vector3.zero;
	
	private VisibilityGroup fullScreenButtonVisibilityGroup;
	
	private VisibilityGroup barVisibilityGroup;
	
	private GUIEd_Object titleTextObj;
	
	private GUIEd_Object currencyTextObj;
	
	private GUIObjectMover currencyTextLabelMover; 
	private GUIObjectMover currencyIconMover; 
	
	private GUIObject fullScreenButtonGUIObject;
	
	private int lastCurrencyDisplayed;
	
	public TopBarManager( GUIEd_Object topBar)
	{
		barVisibilityGroup = new VisibilityGroup(topBar);
		// Because the currency is a string that might be more than 1 character
		// we need to perform work to have it dynamically reset its position.
		currencyTextObj = topBar.GetGUIObject(PATH_TO_CURRENCY_LABEL);	
		// The currency label is kept twice: once for its text, and once inside a mover for its
		// position.
		currencyTextLabelMover = new GUIObjectMover(topBar.GetGUIObject(PATH_TO_CURRENCY_LABEL));
		currencyIconMover = new GUIObjectMover(topBar.GetGUIObject(PATH_TO_CURRENCY_ICON));
		
		// Get the title text object.
		
		titleTextObj = topBar.GetGUIObject(PATH_TO_TITLE_LABEL);
		// Get the full screenbutton object.
		GUIEd_Object fullScreenButton = topBar.GetGUIObject(PATH_TO_FULL_SCREEN_BUTTON);
		// The raw GUIObject is kept so the button's screen bounds can be read in updateCurrency.
		fullScreenButtonGUIObject = fullScreenButton._object;
		fullScreenButtonVisibilityGroup = new VisibilityGroup(fullScreenButton);
	}
	
	public void updateCurrency()
	{
		// Update the icon's and currency text's position.
		if (fullScreenButtonVisibilityGroup != null)
		{
			// Both movers are set back to the origin on every call before the platform branch
			// picks their final offset.
			currencyTextLabelMover.setPosition( new Vector2(0,0));
			currencyIconMover.setPosition( new Vector2(0,0));
		}
		
		// The full-screen button shows on the web player, on the Windows standalone player and in
		// the editor; elsewhere it is hidden, and the label and icon shift along x by the button's
		// width.
		if (Application.isWebPlayer || Application.platform == RuntimePlatform.WindowsPlayer || Application.isEditor)
		{
			fullScreenButtonVisibilityGroup.isVisible = true;	
		}
		else
		{
			Rect fullScreenButtonRect = fullScreenButtonGUIObject.screenBounds;
			currencyTextLabelMover.setPosition( new Vector2(fullScreenButtonRect.width, 0) );
			currencyIconMover.setPosition( new Vector2(fullScreenButtonRect.width, 0) );
			fullScreenButtonVisibilityGroup.isVisible = false;
		}
		
		// For example, a currency of 1250 becomes the text "1250", and the label's text properties
		// are then polled.
		int newCurrency = Facades<PlayerDataFacade>.Instance.getCurrency();
		currencyTextObj.textid = newCurrency.ToString();
		currencyTextObj.PollTextProperties();
	}
	
	/// <summary>
	/// Caches the world position of the label's "text" child the first time that child exists, and
	/// returns zero until then; a real position of exactly zero is never cached.
	/// </summary>
	private Vector3 initialPosition
	{
		get 
		{
			if (_initialPosition != Vector3.zero)
				return _initialPosition;
			else if (currencyTextObj._object.textData.HasCharacterGameObjects())
			{
				Transform textTransform = currencyTextObj.gameObject.transform.Find("text");
				
				if (textTransform != null)
				{
					_initialPosition = textTransform.position;
					return _initialPosition;
				}
			}

			return Vector3.zero;
		}
	}
    
    public bool isVisible
    {
        get
        {
            return barVisibilityGroup.isVisible;
        }
        set
        {
            // Shows or hides the whole bar through its visibility group.
            barVisibilityGroup.isVisible = value;
        }
    }
	
	public string titleText
    {
        get
        {
			return titleTextObj.textid;
        }
        set
        {
			// Setting the title also polls the text properties, just as updateCurrency does for
			// the currency label.
			titleTextObj.textid = value;
			titleTextObj.PollTextProperties();
        }
    }
}
