using UnityEngine;

/// <summary>
/// Extensions on engine objects (prefabs and assets).
/// </summary>
public static class ObjectExtensions
{
	/// <summary>
	/// A copy of the prefab or asset (null for none), as the engine makes it.
	/// </summary>
	public static Object Instance(this Object inOriginal)
	{
		if (inOriginal == null)
		{
			Dbg.LogWarning("Instance of a missing object");
			return null;
		}
		return Object.Instantiate(inOriginal);
	}

	public static Object Instance(this Object inOriginal, Vector3 inPosition, Quaternion inRotation)
	{
		if (inOriginal == null)
		{
			Dbg.LogWarning("Instance of a missing object");
			return null;
		}
		return Object.Instantiate(inOriginal, inPosition, inRotation);
	}
}
