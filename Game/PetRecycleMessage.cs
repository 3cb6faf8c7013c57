/// <summary>
/// Reads the pet recycle reply and removes the pet from the local user. If the removed pet was the
/// active one, the current pet is cleared.
/// </summary>
public class PetRecycleMessage : XtMessage, ICurrencyMessage, ISuccessMessage
{
    public PetRecycleMessage(string[] inData)
        : base(inData, true)
    {
        this.Success = (inData[2] == "1");
        // Index 3 is parsed even on failure, so it must always hold an integer.
        int petInvId = int.Parse(inData[3]);
        if (this.Success)
        {
            // The active pet is captured before RemovePet, so the comparison below can tell
            // whether the removed pet was active.
            this.ActivePet = UserInfo.Me.User.CurrentPetInfo;
            this.RemovedPet = UserInfo.Me.User.RemovePet(petInvId);
            // The check compares references, so it only matches when RemovePet returns the same
            // object held as the current pet.
            if (this.ActivePet == this.RemovedPet)
            {
                UserInfo.Me.User.CurrentPetInfo = null;
            }
            // The balance at index 4 is read only on success.
            this.CurrencyBalance = int.Parse(inData[4]);
        }
    }

    public bool Success { get; private set; }

    public int CurrencyBalance { get; private set; }

    /// <summary>
    /// Always Gems, since no currency type is sent.
    /// </summary>
    public CurrencyType CurrencyType
    {
        get
        {
            return CurrencyType.Gems;
        }
    }

    public PetInfo ActivePet { get; private set; }

    public PetInfo RemovedPet { get; private set; }
}
