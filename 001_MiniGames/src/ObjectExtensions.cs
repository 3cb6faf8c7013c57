using UnityEngine;

/// <summary>
/// Extensions on engine objects (prefabs and assets).
/// </summary>
public static class ObjectExtensions
{
	/// <summary>
	/// A copy of the prefab or asset, named like the original (without the engine's "(Clone)").
	/// </summary>
	public static Object Instance(this Object inOriginal)
	{
		if (inOriginal == null)
		{
			return null;
		}

		Object copy = Object.Instantiate(inOriginal);
		copy.name = inOriginal.name;
		return copy;
	}

	public static Object Instance(this Object inOriginal, Vector3 inPosition, Quaternion inRotation)
	{
		if (inOriginal == null)
		{
			return null;
		}

		Object copy = Object.Instantiate(inOriginal, inPosition, inRotation);
		copy.name = inOriginal.name;
		return copy;
	}
}
