using UnityEngine;

/// <summary>
/// A class that contains all of the functionality for the 
/// Main Options Menu.
/// </summary>
public class ScreenManagerOptionsMenu : ScreenManagerBase 
{
	
	#region PrivateMemberVariables
	/// <summary>
	/// The size of the music and SFX bars when they both fit 100%.
	/// </summary>
	private const float BAR_WIDTH = 336.0f;
	
	
	/// <summary>
	/// Control of the music slider position and size
	/// </summary>
	private GUIObjectMover musicBarMover;
	/// <summary>
	/// Control of the SFX slider position and size
	/// </summary>
	private GUIObjectMover sfxBarMover;
	
	/// <summary>
	/// The mute on button.
	/// </summary>
	private MuteButton muteOnButton;
	/// <summary>
	/// The mute off button.
	/// </summary>
	private MuteButton muteOffButton;
	/// <summary>
	/// The top bar manager.
	/// </summary>
	private TopBarManager topBarManager;
	
	/// <summary>
	/// High scores button (only for standalone version)
	/// </summary>
	private GUIEd_Object highScoresButton;
	/// <summary>
	/// High scores button label.
	/// </summary>
	private GUIEd_Object highScoresButtonLabel;
	/// <summary>
	/// Disabled button will be used for web player and editor
	/// </summary>
	private GUIEd_Object highScoresButtonDisabled;
	/// <summary>
	/// High scores button that is disabled label.
	/// </summary>
	private GUIEd_Object highScoresButtonDisabledLabel;

	#endregion
	#region PrivateMethods
	/// <summary>
	/// Standard init
	/// </summary>
	protected override void initialise()
	{
		// Perform the base screen initialisation
		base.initialise();
		
		highScoresButton = _screen.GetGUIObject( "HiScoresButton" );
		highScoresButtonDisabled = _screen.GetGUIObject("HiScoresButtonDisabled");
		
		highScoresButtonLabel = _screen.GetGUIObject( "HiScoresButton/Label" );
		highScoresButtonDisabledLabel = _screen.GetGUIObject("HiScoresButtonDisabled/Label");
		
		// The music and SFX bar movers.
		musicBarMover = new GUIObjectMover( _screen.GetGUIObject( "mainPanel/MusicBar" ) );
		sfxBarMover = new GUIObjectMover( _screen.GetGUIObject( "mainPanel/SFXBar" ) );
		
		// The mute on and off buttons.
		muteOnButton = new MuteButton( _screen.GetGUIObject("mainPanel/SoundOnButton" ) );
		muteOffButton = new MuteButton( _screen.GetGUIObject("mainPanel/SoundOffButton" ) );
		
		topBarManager = new TopBarManager( _screen.GetGUIObject( "titleBar" ) );
	}
	
	/// <summary>
	/// Respond to screen show event
	/// /// </summary>
	protected override void onShow()
	{
		// The enabled and disabled high score buttons are mutually exclusive: web player and
		// editor builds show only the disabled one.
		highScoresButton.isActive = !Application.isWebPlayer && !Application.isEditor;
		highScoresButtonDisabled.isActive = Application.isWebPlayer || Application.isEditor;
		
		topBarManager.titleText = Facades< LocalisationFacade >.Instance.GetString( "MyAccount/MyAccount" );
		
		highScoresButtonLabel.textid = Facades<LocalisationFacade>.Instance.GetString("MyAccount/HighScore");
		highScoresButtonDisabledLabel.textid = Facades<LocalisationFacade>.Instance.GetString("MyAccount/HighScore");
		
		highScoresButtonLabel.PollTextProperties();
		highScoresButtonDisabledLabel.PollTextProperties();
		
		setBarSizes();
		setMuteButtonStates();
		topBarManager.updateCurrency();
	}
	
	private void OnRefresh()
	{
		onShow();
	}
	
	/// <summary>
	/// Sets the bar sizes, for SFX and music, based on the audio facade.
	/// </summary>
	private void setBarSizes()
	{
		// The full bar width is given for a 640-pixel-wide layout and scaled, so on a 1280-pixel
		// screen it is 672 pixels.
		float _maximumVolume = BAR_WIDTH * (Screen.width / 640f);
		
		float _barHeight = musicBarMover.getRect().height;
		
		// Music volume is drawn with 0.4 as the full bar and sound effects with 1; for example a
		// music volume of 0.2 fills half the bar.
		musicBarMover.setSize( new Vector2( ( Facades< AudioFacade >.Instance.musicVolume / 0.4f ) * _maximumVolume, _barHeight ) );
		sfxBarMover.setSize( new Vector2( ( Facades< AudioFacade >.Instance.sfxVolume / 1f ) * _maximumVolume, _barHeight ) );
	}
	
	/// <summary>
	/// Raises the hide event.
	/// </summary>
	protected override void onHide() { }

	/// <summary>
	/// Sets the state of the mute buttons.
	/// </summary>
	private void setMuteButtonStates()
	{
		// Exactly one of the two mute buttons is on at any time, matching the audio facade's mute
		// flag.
		if( Facades< AudioFacade >.Instance.isMute )
		{
			muteOffButton.turnOn();
			muteOnButton.turnOff();
		}
		else
		{
			muteOffButton.turnOff();
			muteOnButton.turnOn();
		}
	}
	
	#endregion
	#region Public Methods

	/// <summary>
	/// Raises the music up button pressed event.
	/// </summary>
	public void onMusicUpButtonPressed()
	{
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_select");
		
		// The current volume is divided by 0.4 before the step of 0.05 is added, which keeps the
		// bar scale used by setBarSizes.
		Facades< AudioFacade >.Instance.musicVolume = Facades< AudioFacade >.Instance.musicVolume / 0.4f + 0.05f;
		
		setBarSizes();
	}
	
	/// <summary>
	/// Raises the music down button pressed event.
	/// </summary>
	public void onMusicDownButtonPressed()
	{
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_select");
		
		Facades< AudioFacade >.Instance.musicVolume = Facades< AudioFacade >.Instance.musicVolume / 0.4f - 0.05f;
		
		setBarSizes();
	}
	
	/// <summary>
	/// Raises the SF x up button pressed event.
	/// </summary>
	public void onSFXUpButtonPressed()
	{
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_select");
		
		// Dividing by 1 leaves the value unchanged, so each press moves sound effect volume by
		// exactly 0.05.
		Facades< AudioFacade >.Instance.sfxVolume = Facades< AudioFacade >.Instance.sfxVolume / 1f + 0.05f;
		setBarSizes();
	}
	
	/// <summary>
	/// Raises the SF x down button pressed event.
	/// </summary>
	public void onSFXDownButtonPressed()
	{
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_select");
		
		Facades< AudioFacade >.Instance.sfxVolume = Facades< AudioFacade >.Instance.sfxVolume / 1f - 0.05f;
		
		setBarSizes();
	}
	
	/// <summary>
	/// Sets the music to on and triggers the graphics to update
	/// </summary>
	public void onSoundOnButtonPressed()
	{
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_sound_on");
		
		Facades< AudioFacade >.Instance.isMute = false;
		setMuteButtonStates();	
	}
	
	/// <summary>
	/// Sets the music to off and triggers the graphics to update
	/// </summary>
	public void onSoundOffButtonPressed()
	{
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_sound_on");
		
		Facades< AudioFacade >.Instance.isMute = true;
		setMuteButtonStates();	
	}
	
	/// <summary>
	/// Raises the back button pressed event.
	/// </summary>
	public void OnBackPressed()
	{
		OnNavigateButtonRelease();
		
		Facades< FlowFacade >.Instance.FollowLink("Back" );
	}

	/// <summary>
	/// Raises the achievements button pressed event.
	/// </summary>
	public void OnAchievementsPressed()
	{
		OnNavigateButtonRelease();
		
		Facades< FlowFacade >.Instance.FollowLink("AchievementsScreen" );
	}
	
	/// <summary>
	/// Raises the high scores button pressed event.
	/// </summary>
	public void OnHighScoresPressed()
	{
		OnNavigateButtonRelease();
		
		// Show HIGH SCORES popin
		Facades<FlowFacade>.Instance.FollowLink("HighScoresScreen");
	}
	#endregion
}
