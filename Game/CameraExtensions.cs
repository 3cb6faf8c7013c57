using UnityEngine;

/// <summary>
/// Extensions on Camera.
/// </summary>
public static class CameraExtensions
{
	/// <summary>
	/// Stops the camera drawing the named layer (unknown names change nothing).
	/// </summary>
	public static void LayerCullingHide(this Camera inCamera, string inLayerName)
	{
		int layer = LayerMask.NameToLayer(inLayerName);
		if (inCamera == null || layer < 0)
		{
			return;
		}
		inCamera.cullingMask &= ~(1 << layer);
	}

}
