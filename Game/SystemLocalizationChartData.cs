public class SystemLocalizationChartData : ChartDataObject<LocalizationDef, SystemLocalizationChartData>
{
	/// <summary>
	/// Access the localized text via the system localization chart data
	/// </summary>
	public static string Format(string inDefID, params object[] parameters)
	{
		// The looked-up text is the format string, so a missing entry formats "-1", and a
		// placeholder numbered past the given parameters throws FormatException.
		return string.Format(GetString(inDefID), parameters);
	}
	
	public static string GetString(string inDefID)
	{
		return CoreManagerBase<CoreChartDataManager>.coreInstance.systemLocalizationChartData.Get(inDefID);
	}
	
	/// <summary>
	/// Get a string from the chart data object
	/// </summary>
	public string Get(string inDefID, string inDefault = "-1")
	{
		LocalizationDef tempChartData = GetDefWithDefID(inDefID, suppressError: true);
		if (tempChartData != null)
		{
			return tempChartData.GetLocalizedStringWithLanguage(CoreManagerBase<CoreGlobalSettingsManager>.coreInstance.language);
		}

		// No def has this ID, so the same string is tried as a def name; callers may pass either
		// key.
		tempChartData = GetDefWithDefName(inDefID, suppressError: true);
		if (tempChartData != null)
		{
			return tempChartData.GetLocalizedStringWithLanguage(CoreManagerBase<CoreGlobalSettingsManager>.coreInstance.language);
		}

		return inDefault;
	}
}
