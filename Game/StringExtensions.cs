using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// Extensions on strings.
/// </summary>
public static class StringExtensions
{
	/// <summary>
	/// Whether inText contains inValue, ignoring case. Null text contains nothing; an empty value
	/// is in every text.
	/// </summary>
	public static bool CaseInsensitiveContains(this string inText, string inValue)
	{
		if (inText == null || inValue == null)
		{
			return false;
		}

		return inText.IndexOf(inValue, StringComparison.OrdinalIgnoreCase) >= 0;
	}

	public static bool IsNullOrEmpty(this string inText)
	{
		return string.IsNullOrEmpty(inText);
	}

	/// <summary>
	/// The def with this id in the chart TChart (a ChartDataObject&lt;TDef, TChart&gt;), typed as
	/// the chart's def; null when the id is not in the chart.
	/// </summary>
	public static dynamic GetFromChartData<TChart>(this string inDefID)
	{
		return ChartLookup.Get(typeof(TChart), inDefID);
	}

	/// <summary>
	/// The defs with these ids in the chart TChart, as a List of the chart's def type; ids not in
	/// the chart are left out.
	/// </summary>
	public static dynamic GetFromChartData<TChart>(this List<string> inDefIDs)
	{
		return ChartLookup.GetList(typeof(TChart), inDefIDs);
	}

	private static class ChartLookup
	{
		public static object Get(Type inChartType, string inDefID)
		{
			Type chartBase = FindChartBase(inChartType);
			MethodInfo get = chartBase.GetMethod("GetDefWithDefID", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string), typeof(bool) }, null);
			return get.Invoke(null, new object[] { inDefID, false });
		}

		public static object GetList(Type inChartType, List<string> inDefIDs)
		{
			Type chartBase = FindChartBase(inChartType);
			Type defType = chartBase.GetGenericArguments()[0];
			System.Collections.IList result = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(defType));
			if (inDefIDs != null)
			{
				for (int i = 0; i < inDefIDs.Count; i++)
				{
					object def = Get(inChartType, inDefIDs[i]);
					if (def != null)
					{
						result.Add(def);
					}
				}
			}
			return result;
		}

		private static Type FindChartBase(Type inChartType)
		{
			for (Type type = inChartType; type != null; type = type.BaseType)
			{
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ChartDataObject<,>))
				{
					return type;
				}
			}
			throw new ArgumentException(inChartType.Name + " is not a chart");
		}
	}
}
