using System;

/// <summary>
/// One analytics event: its name and category as the chart gives them.
/// </summary>
[Serializable]
public class AnalyticsDef : BaseDef
{
	public string eventName;
	public string category;

	public static AnalyticsDef GetDefWithDefID(string inDefID, bool suppressError = false)
	{
		return AnalyticsChartData.GetDefWithDefID(inDefID, suppressError);
	}

	public override void LoadEntry()
	{
		base.LoadEntry();
		eventName = LoadString("EventName", defName);
		category = LoadString("Category", string.Empty);
	}
}
