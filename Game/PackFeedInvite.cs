public class PackFeedInvite : PackFeedInfo
{
	public PackJoinRequestInfo info
	{
		get;
		private set;
	}

	/// <summary>
	/// The feed type decides the text: plain invites keep the empty id, while accept, cancel and
	/// reject are set to null.
	/// </summary>
	public PackFeedInvite(string feedType, string[] data, ref int index)
		: base(feedType, string.Empty, data, ref index)
	{
		// Without a loaded pack the invite fields (a name, and its status when the name is not
		// empty, as ParseFromFeed reads them) are skipped, and info stays null.
		if(PackManager.myPackInfo == null)
		{
			if(data[index++] != string.Empty)
			{
				index++;
			}
			return;
		}

		info = PackJoinRequestInfo.ParseFromFeed(this, data, ref index);

		switch(feedType)
		{
			case "packInviteAccept":
			case "packInviteCancel":
			case "packInviteReject":
				localizationDefId = null;
				break;
		}
	}

	public override string ToString()
	{
		return info == null ? "null info" : LocalizationChartData.Format(info.IsInvite ? "44836" : "43227", memberDisplayName, SharedUtils.GetDisplayUserName(info.otherUsername, info.otherUsernameStatus));
	}
}
