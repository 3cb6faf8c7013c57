/// <summary>
/// Holds the server's verification result for a purchase: success when index 2 is "1", and the
/// product id at index 3.
/// </summary>
public class IAPVerificationMessage : XtMessage, ISuccessMessage
{
    public IAPVerificationMessage(string[] inData)
        : base(inData, true)
    {
        this.Success = (inData[2] == "1");
        // Read whether or not verification succeeded, so the field must always be present.
        this.ProductID = inData[3];
    }

    public bool Success { get; private set; }

    public string ProductID { get; private set; }

    /// <summary>
    /// Puts both values into one string, for example "Success=True ProductID=abc".
    /// </summary>
    public override string ToString()
    {
        return "Success=" + this.Success + " ProductID=" + this.ProductID;
    }
}
