/// <summary>
/// Applies a currency balance pushed by the server to the local user and records how much it
/// changed. Fields are read from index 2 onward: currency type, new balance and an optional gift
/// type. For tickets, sapphires and gems the stored balance on UserInfo.Me is overwritten, and the
/// difference from the old value is kept. Any other currency type leaves UserInfo untouched and the
/// change at 0.
/// </summary>
public class FacilitatorCurrencyUpdateMessage : XtMessage, ICurrencyMessage
{
    public FacilitatorCurrencyUpdateMessage(string[] inData)
        : base(inData, true)
    {
        this.CurrencyType = (CurrencyType)int.Parse(inData[2]);
        this.CurrencyBalance = int.Parse(inData[3]);
        // The gift type field is optional, so a four-field message keeps None.
        this.CurrencyGiftType = CurrencyGiftType.None;
        if (inData.Length > 4)
        {
            this.CurrencyGiftType = (CurrencyGiftType)int.Parse(inData[4]);
        }
        // -1 is only the starting value; every case that uses previousBalance overwrites it before
        // it is read.
        int previousBalance = -1;
        this.CurrencyChange = 0;
        switch (this.CurrencyType)
        {
            case CurrencyType.Tickets:
                // The old value must be read before the assignment below replaces it. Example: 100
                // stored gems and a pushed balance of 150 give a CurrencyChange of 50; a pushed 80
                // gives -20.
                previousBalance = UserInfo.Me.Tickets;
                UserInfo.Me.Tickets = this.CurrencyBalance;
                this.CurrencyChange = this.CurrencyBalance - previousBalance;
                break;
            case CurrencyType.Sapphires:
                previousBalance = UserInfo.Me.Sapphires;
                UserInfo.Me.Sapphires = this.CurrencyBalance;
                this.CurrencyChange = this.CurrencyBalance - previousBalance;
                break;
            case CurrencyType.Gems:
                previousBalance = UserInfo.Me.Gems;
                UserInfo.Me.Gems = this.CurrencyBalance;
                this.CurrencyChange = this.CurrencyBalance - previousBalance;
                break;
        }
    }

    public CurrencyType CurrencyType { get; private set; }

    public int CurrencyBalance { get; private set; }

    public CurrencyGiftType CurrencyGiftType { get; private set; }

    /// <summary>
    /// Negative when the balance went down, and 0 for unhandled currency types.
    /// </summary>
    public int CurrencyChange { get; private set; }
}
