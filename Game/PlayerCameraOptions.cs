using UnityEngine;

/// <summary>
/// One set of camera framing values (height above the target, distance behind it, tilt range that
/// follows the zoom, zoom range). The camera holds one set per situation (world, phone, interior,
/// den pan/zoom) and an optional offset set that is added on top.
/// </summary>
public class PlayerCameraOptions : MonoBehaviour
{
	public PlayerCameraOptionsType type;
	public float height = 2f;
	public float keyboardHeight = 3f;
	public float distance = 8f;
	public float tilt = 30f;
	public float minTilt = 20f;
	public float maxTilt = 45f;
	public float minZoomLevel = -4f;
	public float maxZoomLevel = 4f;

	/// <summary>
	/// Writes inBase plus inOffset into outResult and answers whether outResult changed.
	/// </summary>
	public static bool Combine(PlayerCameraOptions outResult, PlayerCameraOptions inBase, PlayerCameraOptions inOffset)
	{
		if (outResult == null || inBase == null)
		{
			return false;
		}

		float[] cBase = Values(inBase);
		float[] cOffset = inOffset != null ? Values(inOffset) : new float[cBase.Length];
		float[] cOld = Values(outResult);
		bool changed = outResult.type != inBase.type;
		for (int i = 0; i < cBase.Length; i++)
		{
			cBase[i] += cOffset[i];
			changed |= cBase[i] != cOld[i];
		}

		outResult.type = inBase.type;
		outResult.height = cBase[0];
		outResult.keyboardHeight = cBase[1];
		outResult.distance = cBase[2];
		outResult.tilt = cBase[3];
		outResult.minTilt = cBase[4];
		outResult.maxTilt = cBase[5];
		outResult.minZoomLevel = cBase[6];
		outResult.maxZoomLevel = cBase[7];
		return changed;
	}

	private static float[] Values(PlayerCameraOptions inOptions)
	{
		return new float[] { inOptions.height, inOptions.keyboardHeight, inOptions.distance, inOptions.tilt, inOptions.minTilt, inOptions.maxTilt, inOptions.minZoomLevel, inOptions.maxZoomLevel };
	}
}
