/*
 * Reads a state count at field 2. Each call to HotspotLocationState.FromServerMessage then reads
 * its own fields through the shared cursor i and returns the parsed state, kept in wire order.
 */
using System.Collections.Generic;

public class DenHotspotStateMessage : XtMessage {
	public DenHotspotStateMessage (string[] inData) : base (inData, true)
	{
		int i = 2;
		int numStates = int.Parse (inData [i++]);
		States = new List<HotspotLocationState>();

		for(int j = 0; j < numStates; j++) {
			HotspotLocationState state = HotspotLocationState.FromServerMessage(inData, ref i);
			States.Add(state);
		}
	}

	public List<HotspotLocationState> States { get; private set; }
}
