/// <summary>
/// Declares a notification's four display states, its types and a parameterless callback.
/// </summary>
public enum NotificationDisplayState
{
	OUT,
	MOVING_IN,
	IN,
	MOVING_OUT
}

public enum NotificationType
{
	ACHIEVEMENT,
	ITEM,
	NOT_SPECIFIED
}

public delegate void UserNotificationCallback();
