using UnityEngine;

/// <summary>
/// Extensions on Bounds.
/// </summary>
public static class BoundsExtensions
{
	/// <summary>
	/// The eight corners of the box: bottom four (min y) first, then the top four, each going
	/// (min x, min z), (max x, min z), (max x, max z), (min x, max z).
	/// </summary>
	public static Vector3[] GetBoundPoints(this Bounds inBounds)
	{
		Vector3 min = inBounds.min;
		Vector3 max = inBounds.max;
		return new Vector3[]
		{
			new Vector3(min.x, min.y, min.z),
			new Vector3(max.x, min.y, min.z),
			new Vector3(max.x, min.y, max.z),
			new Vector3(min.x, min.y, max.z),
			new Vector3(min.x, max.y, min.z),
			new Vector3(max.x, max.y, min.z),
			new Vector3(max.x, max.y, max.z),
			new Vector3(min.x, max.y, max.z)
		};
	}
}
