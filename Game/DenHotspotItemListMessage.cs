/*
 * Parses hotspot items as blocks of six fields each: inventory id, def id and four color blend def
 * ids. An item whose def id has no DenAccessoryChartData entry is dropped, but its six fields are
 * still read, so the items after it stay aligned. The result is sorted by ascending inventory id.
 */
using System.Collections.Generic;

public class DenHotspotItemListMessage : XtMessage
{
	public DenHotspotItemListMessage (string[] inData) : base (inData, true)
	{
		int i = 2;
		int numItems = int.Parse(inData[i++]);
		Items = new List<HotspotItemInfo> ();

		for(int j = 0; j < numItems; j++) 
		{
			// For example, after a count of "2" at field 2, the first item takes fields 3 to 8 and
			// the second takes fields 9 to 14.
			int invId = int.Parse(inData[i++]);
			string defId = inData[i++];

			string color1BlendDefID = inData [i++];
			string color2BlendDefID = inData [i++];
			string color3BlendDefID = inData [i++];
			string color4BlendDefID = inData [i++];

			DenAccessoryDef def = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(defId);
			// A null def only leaves out this item; the cursor has already moved past all six of
			// its fields.
			if(def != null)
			{
				HotspotItemInfo info = new HotspotItemInfo();
				info.def = def;
				info.invId = invId;

				info.color1DefID = color1BlendDefID;
				info.color2DefID = color2BlendDefID;
				info.color3DefID = color3BlendDefID;
				info.color4DefID = color4BlendDefID;

				Items.Add(info);
			}
		}

		// Need it sorted by inv id just to keep things organized, not that important but makes things cleaner in the shop
		Items.Sort((HotspotItemInfo l, HotspotItemInfo r) => {return l.invId.CompareTo(r.invId);});
	}

	public List<HotspotItemInfo> Items { get; private set; }
}
