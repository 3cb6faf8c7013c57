using System.Collections.Generic;

/// <summary>
/// Extensions on lists.
/// </summary>
public static class ListExtensions
{
	/// <summary>
	/// A random entry (default for an empty list).
	/// </summary>
	public static T Random<T>(this List<T> inList)
	{
		return SharedUtils.Random<T>(inList);
	}
}
