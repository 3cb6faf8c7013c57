using UnityEngine;

/// <summary>
/// The core's name for the GameObject extensions; the work is in GameObjectExtensions.
/// </summary>
public static class CoreGameObjectExtensions
{
	public static void SetLayerRecursively(GameObject inObject, int inLayer)
	{
		GameObjectExtensions.SetLayerRecursively(inObject, inLayer);
	}
}
