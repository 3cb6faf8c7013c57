using System.Collections.Generic;

/// <summary>
/// Extensions on dictionaries.
/// </summary>
public static class DictionaryExtensions
{
	/// <summary>
	/// The value under the key, or the type's default (null) when the key is absent or null.
	/// </summary>
	public static TValue GetExistingEntryOrNull<TKey, TValue>(this Dictionary<TKey, TValue> inDictionary, TKey inKey)
	{
		TValue value;
		if (inDictionary == null || inKey == null || !inDictionary.TryGetValue(inKey, out value))
		{
			return default(TValue);
		}
		return value;
	}

	/// <summary>
	/// Adds the entry unless the key is already there; true when it was added.
	/// </summary>
	public static bool AddIfAbsent<TKey, TValue>(this Dictionary<TKey, TValue> inDictionary, TKey inKey, TValue inValue)
	{
		if (inDictionary.ContainsKey(inKey))
		{
			return false;
		}
		inDictionary.Add(inKey, inValue);
		return true;
	}
}
