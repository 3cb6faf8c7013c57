/// <summary>
/// The layout is a count, then 12 fields per message, read in this exact order.
/// </summary>
public class JagListXtMessage : XtMessage
{
	public JagListXtMessage(string[] inData)
		: base(inData, true)
	{
		int i = 2;
		int num = int.Parse(inData[i++]);
		this.JagArray = new JagInfo[num];
		for (int j = 0; j < num; j++)
		{
			int num2 = int.Parse(inData[i++]);
			string text = inData[i++];
			string text2 = inData[i++];
			string uuid = inData[i++];
			bool isModerator = inData[i++] == "1";
			string message = inData[i++];
			JagInfo.JagMessageType messageType = (JagInfo.JagMessageType)int.Parse(inData[i++]);
			AccountType accountType = (AccountType)int.Parse(inData[i++]);
			int gems = int.Parse(inData[i++]);
			UserNameStatus usernameStatus = (UserNameStatus)int.Parse(inData[i++]);
			LanguageId languageId = (LanguageId)int.Parse(inData[i++]);
			long da = long.Parse(inData[i++]);
			// Messages of this type show localized sender and body text instead of the text sent.
			if (messageType == JagInfo.JagMessageType.AJHQ)
			{
				text = LocalizationChartData.GetString("47366");
				message = LocalizationChartData.GetString("47367");
			}
			// Registers the sender name. This runs after any replacement above.
			UserInfo.Create(text, usernameStatus, -1);
			this.JagArray[j] = new JagInfo(num2, text, text2, uuid, isModerator, message, messageType, accountType, gems, usernameStatus, languageId, da);
		}
	}

	public JagInfo[] JagArray { get; private set; }
}
