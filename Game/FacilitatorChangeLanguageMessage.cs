/// <summary>
/// Casts the integer in field 2 to LanguageId; the cast accepts any integer value.
/// </summary>
public class FacilitatorChangeLanguageMessage : XtMessage
{
	public FacilitatorChangeLanguageMessage(string[] inData) : base(inData, true)
	{
		LanguageId = (LanguageId)int.Parse(inData[2]);
	}

	public LanguageId LanguageId { get; private set; }
}
