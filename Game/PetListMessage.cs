/// <summary>
/// Reads a user name and pet count, then adds each parsed pet record to that user's pets.
/// </summary>
public class PetListMessage : XtMessage
{
    public PetListMessage(string[] inData)
        : base(inData, true)
    {
        int index = 2;
        string userName = inData[index++];
        int petCount = int.Parse(inData[index++]);
        UserInfo user = UserInfo.GetByUserName(userName);
        if (user == null)
        {
            // Pets for an unknown user are not parsed.
            return;
        }
        for (int i = 0; i < petCount; i++)
        {
            // Each PetInfo advances the shared index past its record.
            PetInfo petInfo = new PetInfo(inData, ref index);
            user.AddPet(petInfo);
        }
    }
}
