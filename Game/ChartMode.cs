/// <summary>
/// Where the charts come from: the ones that ship with the program, or fetched from the chart
/// server at start-up.
/// </summary>
public enum ChartMode
{
	LOCAL_CHARTS,
	ONLINE_WITHOUT_DOWNLOAD
}
