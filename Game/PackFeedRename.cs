/// <summary>
/// Rename feed entry that reads the old and new pack names after the shared header.
/// </summary>
public class PackFeedRename : PackFeedInfo
{
	public string oldName
	{
		get;
		private set;
	}

	public string newName
	{
		get;
		private set;
	}

	public PackFeedRename(string feedType, string[] data, ref int index)
	: base(feedType, string.Empty, data, ref index)
	{
		oldName = data[index++];
		newName = data[index++];
	}

	public override string ToString ()
	{
		string nameForDisplay;
		// An empty username shows a fixed localized name instead of a member's name.
		if(string.IsNullOrEmpty(_username))
		{
			nameForDisplay = LocalizationChartData.GetString("46955");
		}
		else
		{
			nameForDisplay = memberDisplayName;
		}
		return LocalizationChartData.Format("43229", nameForDisplay);
	}
}
