using System;
using System.Collections.Generic;

/// <summary>
/// Named lists of def ids (with the chart they point into) and of plain strings.
/// </summary>
public class ListChartData : ChartDataObject<ListDef, ListChartData>
{
	/// <summary>
	/// The list's refs; empty when there is no such list.
	/// </summary>
	public static List<string> GetListWithDefID(string inDefID)
	{
		ListDef def = GetDefWithDefID(inDefID);
		return def != null ? new List<string>(def.refs) : new List<string>();
	}

	public static List<string> GetStringListWithDefID(string inDefID)
	{
		ListDef def = GetDefWithDefID(inDefID);
		return def != null ? new List<string>(def.strings) : new List<string>();
	}

	public static List<string> GetLocalizedStringsFromListWithDefID(string inDefID)
	{
		List<string> result = new List<string>();
		foreach (string localizationDefID in GetListWithDefID(inDefID))
		{
			result.Add(LocalizationChartData.GetString(localizationDefID));
		}
		return result;
	}

	/// <summary>
	/// The list's refs turned into defs by the given lookup; refs it cannot find are skipped.
	/// </summary>
	public static List<T> GetGenericListWithDefID<T>(Func<string, T> inLookup, string inDefID) where T : class
	{
		List<T> result = new List<T>();
		foreach (string defID in GetListWithDefID(inDefID))
		{
			T def = inLookup(defID);
			if (def != null)
			{
				result.Add(def);
			}
		}
		return result;
	}

	public static List<T> GetGenericListWithDefID<T>(Dictionary<string, T> inDefs, string inDefID) where T : class
	{
		return GetGenericListWithDefID<T>(defID =>
		{
			T def;
			return inDefs != null && inDefs.TryGetValue(defID, out def) ? def : null;
		}, inDefID);
	}
}
