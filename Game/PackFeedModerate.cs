/// <summary>
/// Moderation feed entry with one flag, "1" meaning moderated, that picks one of two fixed
/// localized strings.
/// </summary>
public class PackFeedModerate : PackFeedInfo
{
	public bool Moderated
	{
		get;
		private set;
	}

	public PackFeedModerate(string feedType, string[] data, ref int index)
		: base(feedType, string.Empty, data, ref index)
	{
		Moderated = data[index++] == "1";
	}

	public override string ToString ()
	{
		return Moderated ? LocalizationChartData.GetString("45854") : LocalizationChartData.GetString("46943");
	}
}
