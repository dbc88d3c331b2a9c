using UnityEngine;

/// <summary>
/// Class in control of pause menu and its behaviours
/// </summary>
public class ScreenManagerPauseMenu : ScreenManagerBase 
{	
	#region Constants
	private const float BUTTON_DELAY = 0.5f;
	private const float BAR_WIDTH = 307.8125f; 
	#endregion
	#region PrivateMemberVariables
	/// <summary>
	/// The mute on button.
	/// </summary>
	private MuteButton muteOnButton;
	/// <summary>
	/// The mute off button.
	/// </summary>
	private MuteButton muteOffButton;
	/// <summary>
	/// The music bar mover.
	/// </summary>
	private GUIObjectMover musicBarMover;
	/// <summary>
	/// The SFX bar mover.
	/// </summary>
	private GUIObjectMover sfxBarMover;
	
	/// <summary>
	/// The version text field.
	/// </summary>
	private GUIEd_Object versionTextField;
	
	/// <summary>
	/// Counted down in real time after each show, so the back input that opened the menu does not
	/// immediately close it again.
	/// </summary>
	private float buttonDelay = BUTTON_DELAY;
	#endregion
	#region Private Methods
	/// <summary>
	/// Init
	/// /// </summary>
	protected override void initialise()
	{
		// Do the base screen initialisation.
		base.initialise();
		
		muteOnButton = new MuteButton( _screen.GetGUIObject("Background/SoundOnButton" ) );
		muteOffButton = new MuteButton( _screen.GetGUIObject("Background/SoundOffButton" ) );
		musicBarMover = new GUIObjectMover( _screen.GetGUIObject( "Background/MusicBar" ) );
		sfxBarMover = new GUIObjectMover( _screen.GetGUIObject( "Background/SFXBar" ) );
		
		versionTextField = _screen.GetGUIObject( "Background/contentPanel/Version" );
	}
	
	/// <summary>
	/// Sets the bar sizes, for SFX and music, based on the audio facade.
	/// </summary>
	private void setBarSizes()
	{
		float _maximumVolume = BAR_WIDTH * (Screen.width / 640f);
		
		float _barHeight = musicBarMover.getRect().height;
		
		
		musicBarMover.setSize( new Vector2( ( Facades< AudioFacade >.Instance.musicVolume / 0.4f ) * _maximumVolume, _barHeight ) );
		sfxBarMover.setSize( new Vector2( ( Facades< AudioFacade >.Instance.sfxVolume / 1f ) * _maximumVolume, _barHeight ) );
	}
	
	/// <summary>
	/// Controls the visibility of icons that display whether sound is on or off
	/// </summary>
	private void setMuteButtonStates()
	{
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
	
	/// <summary>
	/// On screen displaying
	/// /// </summary>
	protected override void onShow()
	{
		// Game time stops while paused, so the timers on this screen use
		// AudioFacade.REAL_DELTA_TIME instead of Time.deltaTime.
		Time.timeScale = 0.0f;
		
		setBarSizes();
		setMuteButtonStates();
		
		buttonDelay = BUTTON_DELAY;
		
		// The analytics flag selects which version string from the intro menu is shown.
		if (GameFacade.DO_ENABLE_ANALYTICS)
			versionTextField.textid = ScreenManagerIntroMenu.WEBPLAYER_VERSION;
		else
			versionTextField.textid = ScreenManagerIntroMenu.STANDALONE_VERSION;
		
		versionTextField.PollTextProperties();
	}
	
	/// <summary>
	/// Raises the update screen event.
	/// /// </summary>
	protected override void updateScreen()
	{
		if (buttonDelay > 0.0f)
		{
			buttonDelay -= AudioFacade.REAL_DELTA_TIME;
			// Back input is ignored for the first half second after showing.
			return;
		}
		
		if ( Facades<UserInputFacade>.Instance.back )
			onContinueButtonPressed();
	}
	
	private void OnRefresh()
	{
		onShow();
	}
	
	/// <summary>
	/// Raises the hide event.
	/// /// </summary>
	protected override void onHide()
	{
		// Restores normal game speed on every hide, whichever button closed the menu.
		Time.timeScale = 1.0f;
	}
	#endregion
	#region Public Methods
	/// <summary>
	/// Called when the continue button is pressed.
	/// </summary>
	public void onContinueButtonPressed() 
	{
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_navigate");
		
		Facades< FlowFacade >.Instance.FollowLink( "ResumeGame" );
	}
	
	/// <summary>
	/// Called when the menu button is pressed.
	/// </summary>
	public void onMenuButtonPressed() 
	{
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_navigate");
		
		// The music fade reuses BUTTON_DELAY as its duration, so it lasts half a second.
		Facades< AudioFacade >.Instance.fadeOutMusic( BUTTON_DELAY );
		
		ScreenManagerBuildingScreen.setForMenuLoad( "Quit" );
		
		Facades< FlowFacade >.Instance.FollowLink( "BuildingScreen" );
	}
	/// <summary>
	/// Raises the music up button pressed event.
	/// </summary>
	public void onMusicUpButtonPressed()
	{
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_select");
		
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
	/// Sets the music to on and triggrs graphics to update
	/// </summary>
	public void onSoundOnButtonPressed()
	{
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_sound_on");
		
		Facades< AudioFacade >.Instance.isMute = false;
		setMuteButtonStates();	
	}
	
	/// <summary>
	/// Sets the music off and triggers the graphics to update
	/// </summary>
	public void onSoundOffButtonPressed()
	{
		if (GUISounds.Instance != null)
			GUISounds.Instance.PlaySound("gui_sound_off");
		
		Facades< AudioFacade >.Instance.isMute = true;
		setMuteButtonStates();	
	}
	#endregion
}
