/// <summary>
/// Chart of image definitions, with all behaviour inherited from ChartDataObject.
/// </summary>
public class ImageChartData : ChartDataObject<ImageDef, ImageChartData>
{
}
