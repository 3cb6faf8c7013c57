/// <summary>
/// Holds the gem tree result, parsed from indices 2 to 4: currency type, amount given and new
/// total. Local balances are not updated here.
/// </summary>
public class PackGemTreeMessage : XtMessage
{
    public PackGemTreeMessage(string[] data)
        : base(data, true)
    {
        this.CurrencyType = (CurrencyType)int.Parse(data[2]);
        this.AmountGiven = int.Parse(data[3]);
        this.NewTotal = int.Parse(data[4]);
    }

    public CurrencyType CurrencyType { get; private set; }

    public int AmountGiven { get; private set; }

    public int NewTotal { get; private set; }
}
