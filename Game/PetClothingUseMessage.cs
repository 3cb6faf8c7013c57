/// <summary>
/// Reads only Success, which is true when field 2 is "1".
/// </summary>
public class PetClothingUseMessage : XtMessage, ISuccessMessage
{
	public PetClothingUseMessage(string[] inData) : base(inData, true)
    {
		Success = (inData[2] == "1");
	}

	public bool Success {get; private set;}
}
