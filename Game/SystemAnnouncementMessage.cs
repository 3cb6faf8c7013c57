/// <summary>
/// Passes false to the base, then splits field 1 on '|'. The first part is the localization def id,
/// and a second part, if there is one, is kept as MinutesString; any further parts are ignored.
/// </summary>
public class SystemAnnouncementMessage : XtMessage
{
	public SystemAnnouncementMessage(string[] inData)
		: base(inData, false)
	{
		// Format: <action>|<locDefId>|<locDefParams>
		string[] split = inData[1].Split('|');

		LocalizationDefId = split[0];

		if(split.Length > 1)
		{
			MinutesString = split[1];
		}
	}

	public string LocalizationDefId { get; private set; }
	public string MinutesString { get; private set; }
}
