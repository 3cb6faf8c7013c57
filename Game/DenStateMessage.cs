/*
 * Hands all field parsing to Xt.DenHandler.GetDenItemStatesFromData and keeps the list it returns.
 */
using System.Collections.Generic;

public class DenStateMessage : XtMessage
{
	public DenStateMessage(string[] inData) : base(inData, true)
    {
		StateList = Xt.DenHandler.GetDenItemStatesFromData(inData);
	}

	public List<DenItemState> StateList { get; private set; }
}
