/// <summary>
/// Device notifications. A desktop build has no push service: registering records the player's
/// consent in the local settings ("NotificationsRegistered"), read back on the next start.
/// </summary>
public class CoreNotificationManager : CoreManagerBase<CoreNotificationManager>
{
	public const string RegisteredKey = "NotificationsRegistered";

	public static bool IsRegistered
	{
		get { return CoreLocalSaveManager.instance.GetBool(RegisteredKey, false, true); }
	}

	public static void RegisterForNotifications()
	{
		if (!IsRegistered)
		{
			CoreLocalSaveManager.instance.SetBool(RegisteredKey, true, true, true);
			Dbg.Log("Registered for notifications");
		}
	}

	public static void UnregisterForNotifications()
	{
		CoreLocalSaveManager.instance.SetBool(RegisteredKey, false, true, true);
	}
}
