/// <summary>
/// Parses the list of received messages: a count at index 2, then fixed records of 12 fields each,
/// read in order. Each record registers the sender through UserInfo.Create and becomes one JagInfo.
/// Records of type AJHQ have their sender name and text replaced with localized strings.
/// </summary>
public class JagListXtMessage : XtMessage
{
	public JagListXtMessage(string[] inData)
		: base(inData, true)
	{
		int i = 2;
		// The stride is fixed, so with a count of 2 the records span indices 3–14 and 15–26. A
		// count of 0 gives an empty array.
		int count = int.Parse(inData[i++]);
		this.JagArray = new JagInfo[count];
		for (int j = 0; j < count; j++)
		{
			int messageId = int.Parse(inData[i++]);
			string senderUserName = inData[i++];
			string cardImageDefId = inData[i++];
			string stampImageDefId = inData[i++];
			// Only "1" marks a record as read.
			bool isRead = inData[i++] == "1";
			string message = inData[i++];
			JagInfo.JagMessageType messageType = (JagInfo.JagMessageType)int.Parse(inData[i++]);
			AccountType accountType = (AccountType)int.Parse(inData[i++]);
			int senderNameBarData = int.Parse(inData[i++]);
			UserNameStatus usernameStatus = (UserNameStatus)int.Parse(inData[i++]);
			LanguageId languageId = (LanguageId)int.Parse(inData[i++]);
			long sentTs = long.Parse(inData[i++]);
			// The replacement happens before UserInfo.Create, so the user is registered under the
			// localized name and not the one that was sent.
			if (messageType == JagInfo.JagMessageType.AJHQ)
			{
				senderUserName = LocalizationChartData.GetString("47366");
				message = LocalizationChartData.GetString("47367");
			}
			// Runs for every record, so a sender who appears in several records is passed to
			// Create each time.
			UserInfo.Create(senderUserName, usernameStatus, -1);
			this.JagArray[j] = new JagInfo(messageId, senderUserName, cardImageDefId, stampImageDefId, isRead, message, messageType, accountType, senderNameBarData, usernameStatus, languageId, sentTs);
		}
	}

	public JagInfo[] JagArray { get; private set; }
}
