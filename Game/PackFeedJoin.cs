/// <summary>
/// Join feed entry, localized with a fixed id, that also reads the joiner's uuid, role, online flag
/// ("1" means true) and level.
/// </summary>
public class PackFeedJoin : PackFeedInfo
{
	public string uuid
	{
		get;
		private set;
	}

	public PackRole role
	{
		get;
		private set;
	}

	public bool online
	{
		get;
		private set;
	}

	public int level
	{
		get;
		private set;
	}

	public PackFeedJoin(string feedType, string[] data, ref int index)
		: base(feedType, "43231", data, ref index)
	{
		uuid = data[index++];
		role = (PackRole)int.Parse(data[index++]);
		online = data[index++] =="1";
		level = int.Parse(data[index++]);
	}
}
