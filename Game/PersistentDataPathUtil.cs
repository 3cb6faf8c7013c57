using UnityEngine;

/// <summary>
/// Where the game keeps its files on this device.
/// </summary>
public static class PersistentDataPathUtil
{
	public static string PersistentDataPath
	{
		get { return Application.persistentDataPath; }
	}
}
