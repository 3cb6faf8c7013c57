/// <summary>
/// Chart of notification definitions, with all behaviour inherited from ChartDataObject.
/// </summary>
public class NotificationChartData : ChartDataObject<NotificationDef, NotificationChartData>
{
}
