/// <summary>
/// Reads the pet purchase reply. On success, it parses the new balance, the currency type and a pet
/// record in that order, and adds the pet to the local user.
/// </summary>
public class PetBuyMessage : XtMessage, ICurrencyMessage, ISuccessMessage
{
    public PetBuyMessage(string[] inData)
        : base(inData, true)
    {
        int index = 2;
        this.Success = (inData[index++] == "1");
        if (this.Success)
        {
            // In this message the balance comes before the currency type.
            this.CurrencyBalance = int.Parse(inData[index++]);
            this.CurrencyType = (CurrencyType)int.Parse(inData[index++]);
            this.PetInfo = new PetInfo(inData, ref index);
            // The pet is added while the message is being built, so the local user already owns it
            // when the message is handled.
            UserInfo.Me.User.AddPet(this.PetInfo);
        }
    }

    public bool Success { get; private set; }

    public int CurrencyBalance { get; private set; }

    public CurrencyType CurrencyType { get; private set; }

    public PetInfo PetInfo { get; private set; }
}
