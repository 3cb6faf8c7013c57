public class PetListMessage : XtMessage
{
    public PetListMessage(string[] inData)
        : base(inData, true)
    {
        int num = 2;
        string userName = inData[num++];
        int num2 = int.Parse(inData[num++]);
        UserInfo byUserName = UserInfo.GetByUserName(userName);
        if (byUserName == null)
        {
            // Pets for an unknown user are not parsed.
            return;
        }
        for (int i = 0; i < num2; i++)
        {
            PetInfo petInfo = new PetInfo(inData, ref num);
            byUserName.AddPet(petInfo);
        }
    }
}
