using System.Collections;

/// <summary>
/// The game's chart holder (SplashCore/Core.chartDataManager).
/// </summary>
public class ChartDataManager : CoreChartDataManager
{
	public DenAccessoryChartData denAccessoryChartData;
	public AudioChartData audioChartData;
	public AudioCategoryChartData audioCategoryChartData;

	public new static ChartDataManager instance
	{
		get { return SingletonManagerBase<ChartDataManager>.instance; }
	}

	protected override IEnumerator OnChartsLoaded()
	{
		// Sound defs find their categories (after both charts are in).
		if (audioChartData != null)
		{
			yield return GCR.instance.StartCoroutine(audioChartData.Init());
		}
		// Hotspot groups find their den items, then hotspot locations their groups.
		yield return GCR.instance.StartCoroutine(ChartDataObject<HotSpotGroupDef, HotSpotGroupChartData>.instance.Init());
		yield return GCR.instance.StartCoroutine(ChartDataObject<HotSpotLocationDef, HotSpotLocationChartData>.instance.Init());
	}
}
