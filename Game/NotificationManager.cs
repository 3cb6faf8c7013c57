/// <summary>
/// The game's notification manager (Core.notificationManager).
/// </summary>
public class NotificationManager : CoreNotificationManager
{
}
