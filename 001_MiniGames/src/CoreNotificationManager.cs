using UnityEngine;

/// <summary>
/// Push notifications: the player agrees to them (the register popup, the login window) and the
/// registration is kept on the device. There is no notification service here, so registering only
/// records the choice, which is read back on the next start.
/// </summary>
public class CoreNotificationManager : CoreManagerBase<CoreNotificationManager>
{
	private const string RegisteredKey = "NotificationsRegistered";

	public static bool IsRegistered
	{
		get { return PlayerPrefs.GetInt(RegisteredKey, 0) == 1; }
	}

	public static void RegisterForNotifications()
	{
		if (IsRegistered)
		{
			return;
		}
		PlayerPrefs.SetInt(RegisteredKey, 1);
		PlayerPrefs.Save();
		Dbg.Log("Registered for notifications");
	}

	public static void UnregisterForNotifications()
	{
		PlayerPrefs.SetInt(RegisteredKey, 0);
		PlayerPrefs.Save();
	}
}
