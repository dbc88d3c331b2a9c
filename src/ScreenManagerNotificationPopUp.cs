using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A simple class that contains the information for
/// a notification.
/// </summary>
public class Notification
{
	/// <summary>
	/// The notification type.
	/// </summary>
	public NotificationType notificationType = NotificationType.NOT_SPECIFIED;
	
	/// <summary>
	/// The subtitle text.
	/// </summary>
	public string subtitleText = string.Empty;
	
	/// <summary>
	/// The title text.
	/// </summary>
	public string titleText = string.Empty;
}

/// <summary>
/// A class that handles the notification screen.
/// </summary>
public class ScreenManagerNotificationPopUp : ScreenManagerBase
{
	#region Constants

	/// <summary>
	/// Top gap.
	/// </summary>
	private const float TOP_GAP = 10.0f;
	/// <summary>
	/// Move in time.
	/// </summary>
	private const float MOVE_IN_TIME = 1.0f;
	/// <summary>
	/// In time.
	/// </summary>
	private const float IN_TIME = 3.0f;
	/// <summary>
	/// Move out time.
	/// </summary>
	private const float MOVE_OUT_TIME = 0.5f;

	#endregion
	#region PublicMemberVariables
	/// <summary>
	/// The notification back log.
	/// </summary>
	private static Queue<Notification> notificationBacklog;
	
	#endregion
	
	#region PrivateMemberVariables
	/// <summary>
	/// The title text object.
	/// </summary>
	private GUIEd_Object titleTextObj;
	/// <summary>
	/// The sub title text object.
	/// </summary>
	private GUIEd_Object subTitleTextObj;
	/// <summary>
	/// The notification mover.
	/// </summary>
	private GUIObjectMover notificationMover;
	/// <summary>
	/// The background object.
	/// </summary>
	private GUIObject backgroundObject;
	/// <summary>
	/// The state of the display.
	/// </summary>
	private NotificationDisplayState displayState = NotificationDisplayState.OUT;
	/// <summary>
	/// The move time.
	/// </summary>
	private float moveTime = 0.0f;

	#endregion
	#region PrivateMethods
	/// <summary>
	/// Initialise this instance.
	/// </summary>
	protected override void initialise()
	{
		base.initialise();
		
		// The backlog is static and only created here, so the queue methods throw until this
		// screen has been initialised; re-initialising drops any queued notifications.
		notificationBacklog = new Queue<Notification>();
		
		GUIEd_Object _backgroundObj = _screen.GetGUIObject( "Background" );
		backgroundObject = _backgroundObj._object;
		
		notificationMover = new GUIObjectMover( _backgroundObj );
		titleTextObj = _screen.GetGUIObject( "Background/NotificationTitleLabel" );
		subTitleTextObj = _screen.GetGUIObject( "Background/NotificationSubTitleLabel" );
	}

	/// <summary>
	/// Shows the screen without fading in.
	/// </summary>
	protected override void showFadeIn() { }

	/// <summary>
	/// Raises the show event.
	/// </summary>
	protected override void onShow()
	{
		// A new notification only starts when none is showing; a notification already on screen
		// drains the queue itself when it finishes.
		if( displayState == NotificationDisplayState.OUT )
			onNotificationComplete();
	}
	
	private void OnRefresh()
	{
		onShow();
	}
	
	/// <summary>
	/// Starts the new notification.
	/// </summary>
	/// <param name="_newNotification">_new notification.</param>
	private void startNewNotification( Notification _newNotification )
	{
		displayState = NotificationDisplayState.MOVING_IN;
		
		Rect _guiRect = backgroundObject.screenBounds;
		
		moveTime = 0.0f;
		
		titleTextObj.textid = _newNotification.titleText;
		titleTextObj.PollTextProperties();
		subTitleTextObj.textid = _newNotification.subtitleText;
		subTitleTextObj.PollTextProperties();
		
		// Slides the panel down by its own height plus a gap scaled from a 480-pixel-high layout,
		// so on a 960-pixel screen the gap is 20 pixels.
		notificationMover.move( MOVE_IN_TIME, 
			new Vector2(	0.0f,	
							-(_guiRect.height + TOP_GAP * (Screen.height / 480.0f)) * MOVE_IN_TIME),
							0.0f );
	}
	
	/// <summary>
	/// Raises the notification complete event.
	/// </summary>
	private void onNotificationComplete()
	{
		// With an empty queue the dock is deactivated, which ends the pop-up until something is
		// queued and the screen is shown again.
		if( notificationBacklog.Count > 0 )
			startNewNotification( notificationBacklog.Dequeue() );
		else
			screenDock.active = false;
	}
	
	/// <summary>
	/// Raises the update screen event.
	/// </summary>
	protected override void updateScreen()
	{
		notificationMover.update();
		
		if( displayState == NotificationDisplayState.OUT )
			return;
		
		// Real delta time keeps the timings running while Time.timeScale is zero, for example
		// during pause.
		moveTime += AudioFacade.REAL_DELTA_TIME;
		
		switch( displayState )
		{
		case NotificationDisplayState.MOVING_IN:
		{
			if( moveTime >= MOVE_IN_TIME )
			{
				// The state timers run alongside the mover; the state reaches IN after
				// MOVE_IN_TIME whether or not the mover has finished.
				displayState = NotificationDisplayState.IN;
				
				moveTime = 0.0f;
			}
			break;
		}
		case NotificationDisplayState.MOVING_OUT:
		{
			if( moveTime >= MOVE_OUT_TIME )
			{
				displayState = NotificationDisplayState.OUT;
				
				moveTime = 0.0f;
				
				onNotificationComplete();
			}
			break;
		}
		case NotificationDisplayState.IN:
		{
			if( moveTime >= IN_TIME )
			{
				displayState = NotificationDisplayState.MOVING_OUT;
				
				moveTime = 0.0f;
				
				// Moving back to an offset of zero returns the panel to its starting position
				// above the screen.
				notificationMover.move( MOVE_OUT_TIME, 
					new Vector2(	0.0f,	
					0.0f ),
					0.0f );
			}
			break;
		}
		default:
		{
			break;
		}
		}
	}
	
	/// <summary>
	/// Raises the hide event.
	/// </summary>
	protected override void onHide() { }

	#endregion
	
	#region Delegate Methods
	/// <summary>
	/// Uses an easing function to emlulate flash style animation
	/// Function FAST IN/SLOW OUT waiting 20% of the time, then motion in middle 60% and end 20% easing speed down to stop
	/// /// </summary>
	private float EaseFunc_FAST_IN_SLOW_OUT(float t)
	{
		
		// Maps t = 0 to 1 and t = 1 to 0, for example t = 0.5 gives 0.875.
		return 1.0f - Mathf.Pow( ( 1.0f - Mathf.Cos( (1.0f-t) * Mathf.PI) ) / 2.0f, 3 );
	}
	
	#endregion
	
	#region Public Methods
	/// <summary>
	/// Queues the new achievement notification.
	/// </summary>
	/// <param name="_achievementName">_achievement name.</param>
	/// <param name="_achievementCategory">_achievement category.</param>
	public static void queueNewAchievementNotification( string achievementName, string achievementCategory )
	{
		Notification _notification = new Notification();
		_notification.notificationType = NotificationType.ACHIEVEMENT;
		
		_notification.titleText = Facades< LocalisationFacade >.Instance.GetString( "Achievement/NotificationTitle" );
		_notification.subtitleText = Facades< LocalisationFacade >.Instance.GetString( "Achievement/" + achievementName );
		
		notificationBacklog.Enqueue( _notification );
	}
	
	/// <summary>
	/// Queues the new item notification.
	/// </summary>
	/// <param name="_itemGained">_item gained.</param>
	public static void queueNewItemNotification( ExpenadableItem _itemGained )
	{
		queueNewItemNotification(_itemGained.GetName());
	}
	
	/// <summary>
	/// Queues the new item notification.
	/// </summary>
	/// <param name="_itemGained">_item gained.</param>
	public static void queueNewItemNotification( string itemGained )
	{
		Notification _notification = new Notification();
		_notification.notificationType = NotificationType.ITEM;
		_notification.titleText = Facades< LocalisationFacade >.Instance.GetString( "GameplayBonus/Pickup" );
		
		// Item names that are not listed keep an empty subtitle, so the notification shows only
		// the title.
		switch( itemGained )
		{
		case "HealthPickup":
			_notification.subtitleText = Facades< LocalisationFacade >.Instance.GetString( "GameplayBonus/ItemHealth" );
			break;
		case "SpeedPickup":
			_notification.subtitleText = Facades< LocalisationFacade >.Instance.GetString( "GameplayBonus/ItemSpeed" );
			break;
		case "PowerPickup":
			_notification.subtitleText = Facades< LocalisationFacade >.Instance.GetString( "GameplayBonus/ItemWeaponBoost" );
			break;
		case "AutoFirePickup":
			_notification.subtitleText = Facades< LocalisationFacade >.Instance.GetString( "GameplayBonus/ItemAuto" );
			break;
		case "Strike":
			_notification.subtitleText = Facades< LocalisationFacade >.Instance.GetString( "GameplayBonus/ItemAirstrike" );
			break;
		case "TurretGun":
		case "TurretFire":
		case "TurretMissile":
			_notification.subtitleText = Facades< LocalisationFacade >.Instance.GetString( "GameplayBonus/ItemGun" );
			break;
		case "TeamAssemble":
			_notification.subtitleText = Facades< LocalisationFacade >.Instance.GetString( "GameplayBonus/ItemTeam" );
			break;
		case "Grenade":
			_notification.subtitleText = Facades< LocalisationFacade >.Instance.GetString( "GameplayBonus/ItemGrenade" );
			break;
		}
		
		notificationBacklog.Enqueue( _notification );
	}
	#endregion
}
