/// <summary>
/// Chart of AnalyticsDef rows.
/// </summary>
public class AnalyticsChartData : ChartDataObject<AnalyticsDef, AnalyticsChartData>
{
}
