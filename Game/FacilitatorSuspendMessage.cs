/// <summary>
/// Shows the suspension popup for the number of seconds at index 2, with no reason given.
/// </summary>
public class FacilitatorSuspendMessage : XtMessage
{
    public FacilitatorSuspendMessage(string[] inData)
        : base(inData, true)
    {
        Xt.FacilitatorHandler.DisplaySuspendedPopup(int.Parse(inData[2]), DisciplineReason.None);
    }
}
