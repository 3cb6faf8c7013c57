/// <summary>
/// Turns a discipline notice on or off for the local user and shows the matching popup during
/// construction. It reads the type code, on flag, remaining seconds, reason and an interactions
/// value, which is passed to UserInfo.Me.ParseInteractions before the type is checked. Each type
/// code acts on a different piece of local state, and an unknown code only updates the
/// interactions.
/// </summary>
public class FacilitatorDisciplineMessage : XtMessage
{
    public FacilitatorDisciplineMessage(string[] inData)
        : base(inData, true)
    {
        this.DisciplineType = inData[2];
        // Any value other than "0" counts as on.
        this.IsOn = inData[3] != "0";
        // A value of 0 or below selects the popup without a time.
        this.ExpiresInSeconds = int.Parse(inData[4]);
        this.Reason = (DisciplineReason)int.Parse(inData[5]);
        // Runs for every type code, including ones the switch does not handle.
        UserInfo.Me.ParseInteractions(int.Parse(inData[6]));
        switch (this.DisciplineType)
        {
            case "fc":
                if (this.IsOn)
                {
                    // While on, chat is forced to Bubble; switching off restores ChatSettingBase
                    // instead of the value that was there before.
                    UserInfo.Me.ChatSettingCurrent = AccountChatType.Bubble;
                    if (this.ExpiresInSeconds > 0)
                    {
                        // A positive duration is turned into text by LocalizeTimeSimple and
                        // inserted into the localized string.
                        AJPWWindowManager.QueuePopupOK(LocalizationChartData.Format("20011", SharedUtils.LocalizeTimeSimple(this.ExpiresInSeconds)), string.Empty, null, null);
                    }
                    else
                    {
                        AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("21255"), string.Empty, null, null);
                    }
                }
                else
                {
                    UserInfo.Me.ChatSettingCurrent = UserInfo.Me.ChatSettingBase;
                }
                break;
            case "fg":
                // Set both when turning on and off; popups are shown only when turning on.
                UserInfo.Me.IsTradeAndGiftingSuspended = this.IsOn;
                if (this.IsOn)
                {
                    if (this.ExpiresInSeconds > 0)
                    {
                        AJPWWindowManager.QueuePopupOK(LocalizationChartData.Format("20012", SharedUtils.LocalizeTimeSimple(this.ExpiresInSeconds)), string.Empty, null, null);
                    }
                    else
                    {
                        AJPWWindowManager.QueuePopupOK(LocalizationChartData.GetString("20349"), string.Empty, null, null);
                    }
                }
                break;
            case "fb":
                // Switching this type off does nothing locally.
                if (this.IsOn)
                {
                    // Uses the same popup path as FacilitatorSuspendMessage, but passes the reason
                    // sent by the server.
                    Xt.FacilitatorHandler.DisplaySuspendedPopup(this.ExpiresInSeconds, this.Reason);
                }
                break;
        }
    }

    public string DisciplineType { get; private set; }

    public bool IsOn { get; private set; }

    public int ExpiresInSeconds { get; private set; }

    public DisciplineReason Reason { get; private set; }
}
