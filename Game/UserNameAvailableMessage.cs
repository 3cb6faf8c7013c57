/// <summary>
/// Reply to "uua": status, then a count and that many suggested free names.
/// </summary>
public class UserNameAvailableMessage : XtMessage
{
	public UserNameAvailableStatus Status { get; private set; }

	public string[] Suggestions { get; private set; }

	public UserNameAvailableMessage(string[] inData) : base(inData)
	{
		int index = 2;
		Status = (UserNameAvailableStatus)int.Parse(inData[index++]);
		int count = inData.Length > index ? int.Parse(inData[index++]) : 0;
		Suggestions = new string[count];
		for (int i = 0; i < count; i++)
		{
			Suggestions[i] = inData[index++];
		}
	}
}
