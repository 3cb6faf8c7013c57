/// <summary>
/// The game's notification manager (a Core manager field): the core one as it is.
/// </summary>
public class NotificationManager : CoreNotificationManager
{
}
