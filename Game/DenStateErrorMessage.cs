using System.Collections.Generic;

/// <summary>
/// The payload is parsed with the same reader as DenStateMessage, and the states are used to
/// refresh ones that may have been missed.
/// </summary>
public class DenStateErrorMessage : XtMessage
{
	public DenStateErrorMessage(string[] inData) : base(inData, true)
    {
		//Other users may have updated their state and we missed the update, but since we can't log out and log back
		//in, we request their state again and update it.
		StateList = Xt.DenHandler.GetDenItemStatesFromData(inData);
	}

	public List<DenItemState> StateList { get; private set; }
}
