/// <summary>
/// Lock feed entry that reads one flag, where only "1" means locked, and picks one of two localized
/// lines from it.
/// </summary>
public class PackFeedLock : PackFeedInfo
{
	public bool locked
	{
		get;
		private set;
	}

	public PackFeedLock(string feedType, string[] data, ref int index)
	: base(feedType, string.Empty, data, ref index)
	{
		locked = data[index++] == "1" ? true : false;
	}

	public override string ToString ()
	{
		return locked ? LocalizationChartData.Format("43235", memberDisplayName) : LocalizationChartData.Format("43225", memberDisplayName);
	}
}
