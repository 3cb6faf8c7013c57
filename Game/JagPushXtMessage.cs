/// <summary>
/// Builds one JagInfo from a single pushed record at fixed indices 2 to 13. The 12 values go to the
/// JagInfo constructor in the same positions JagListXtMessage uses for each list record.
/// </summary>
public class JagPushXtMessage : XtMessage
{
    public JagPushXtMessage(string[] inData)
        : base(inData, true)
    {
        int messageID = int.Parse(inData[2]);
        string senderUsername = inData[3];
        string senderUUID = inData[4];
        string text = inData[5];
        // Only "1" makes this flag true.
        bool isModerator = inData[6] == "1";
        string textMessage = inData[7];
        JagInfo.JagMessageType messageType = (JagInfo.JagMessageType)int.Parse(inData[8]);
        AccountType accountType = (AccountType)int.Parse(inData[9]);
        int gems = int.Parse(inData[10]);
        UserNameStatus usernameStatus = (UserNameStatus)int.Parse(inData[11]);
        LanguageId languageId = (LanguageId)int.Parse(inData[12]);
        long da = long.Parse(inData[13]);
        // Unlike the list message, this neither substitutes text for AJHQ messages nor calls
        // UserInfo.Create.
        this.Jag = new JagInfo(messageID, senderUsername, senderUUID, text, isModerator, textMessage, messageType, accountType, gems, usernameStatus, languageId, da);
    }

    public JagInfo Jag { get; private set; }
}
