/// <summary>
/// Passes the long value at index 2 to NetworkManager.OnJamaaTime as soon as the message is built.
/// </summary>
public class FacilitatorJamaaTimeMessage : XtMessage
{
    public FacilitatorJamaaTimeMessage(string[] inData)
        : base(inData, true)
    {
        SingletonManagerBase<NetworkManager>.instance.OnJamaaTime(long.Parse(inData[2]));
    }
}
