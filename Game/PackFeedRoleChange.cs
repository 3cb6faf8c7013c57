
/// <summary>
/// Role-change feed entry that reads the old and new roles as integers cast to PackRole.
/// </summary>
public class PackFeedRoleChange : PackFeedInfo
{
	public PackRole oldRole
	{
		get;
		private set;
	}

	public PackRole newRole
	{
		get;
		private set;
	}

	public PackFeedRoleChange(string feedType, string[] data, ref int index)
		: base(feedType, string.Empty, data, ref index)
	{
		oldRole = (PackRole)int.Parse(data[index++]);
		newRole = (PackRole)int.Parse(data[index++]);
	}

	public override string ToString ()
	{
		// Compares the enum's numeric values, so a larger newRole picks the first text and an
		// equal or smaller one picks the second.
		return newRole > oldRole ? LocalizationChartData.Format("43232", memberDisplayName, newRole.ToString()) : LocalizationChartData.Format("43224", memberDisplayName, newRole.ToString());
	}
}
