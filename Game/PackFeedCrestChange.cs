/// <summary>
/// Crest-change feed entry that reads nine crest ids after the shared header and shows a localized
/// line naming the member.
/// </summary>
public class PackFeedCrestChange : PackFeedInfo
{
	public PackCrestInfo crest
	{
		get;
		private set;
	}

	public PackFeedCrestChange(string feedType, string[] data, ref int index)
	: base(feedType, string.Empty, data, ref index)
	{
		PackCrestInfo tmpCrest = new PackCrestInfo();
		tmpCrest.iconDefId = data[index++];
		tmpCrest.iconPatternDefId = data[index++];
		tmpCrest.iconPatternColor1DefId = data[index++];
		tmpCrest.iconPatternColor2DefId = data[index++];
		
		tmpCrest.shapeDefId = data[index++];
		tmpCrest.shapeColorDefId = data[index++];
		tmpCrest.shapePatternDefId = data[index++];
		// Here shape pattern color 2 is read before color 1, the reverse of the order used by the
		// PackCrestInfo array constructor.
		tmpCrest.shapePatternColor2DefId = data[index++];
		tmpCrest.shapePatternColor1DefId = data[index++];

		crest = tmpCrest;
	}

	public override string ToString ()
	{
		return LocalizationChartData.Format("44818", memberDisplayName);
	}
}
