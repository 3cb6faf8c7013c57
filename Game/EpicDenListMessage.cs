/// <summary>
/// Reads a count at field 2, then that many usernames after it, in wire order.
/// </summary>
public class EpicDenListMessage : XtMessage
{
	public EpicDenListMessage(string[] inData) : base(inData, true)
	{
		int i = 2;
		int count = int.Parse(inData[i++]);

		UserNames = new string[count];

		for(int j = 0; j < count; j++)
		{
			UserNames[j] = inData[i++];
		}
	}

	public string[] UserNames { get; private set; }
}
