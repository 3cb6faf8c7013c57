using System.Collections.Generic;

/// <summary>
/// Each room has three fields: inventory id, def id, audio inventory id.
/// </summary>
public class DenRoomListMessage : XtMessage
{
	public DenRoomListMessage(string[] inData) : base(inData, true)
    {
		int i = 2;
		int numItems = int.Parse(inData[i++]);
		DenRooms = new List<DenRoomItemInfo>();

		for (int j = 0; j < numItems; j++)
		{
			int invId = int.Parse(inData[i++]);
			string defId = inData[i++];
			int customAudioInvId = int.Parse(inData[i++]);

			DenRoomItemInfo info = new DenRoomItemInfo();
			info.invId = invId;
			info.def = ChartDataObject<DenDef, DenChartData>.GetDefWithDefID(defId);

			info.audioInvId = customAudioInvId;

			// Rooms with no loaded def are skipped, but their fields are still consumed.
			if (info.def != null)
			{
				DenRooms.Add(info);
			}
			else
			{
				//Don't have chart data loaded for this den
				//So we can't add it to our list because we have no idea what it is
			}
		}
	}

	public List<DenRoomItemInfo> DenRooms { get; private set; }
}
