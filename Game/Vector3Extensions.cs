using UnityEngine;

/// <summary>
/// Extensions on Vector3.
/// </summary>
public static class Vector3Extensions
{
	/// <summary>
	/// Whether a screen point (pixels) lies on the screen.
	/// </summary>
	public static bool PointOnScreen(this Vector3 inPoint)
	{
		return SharedUtils.PointOnScreen(inPoint);
	}
}
