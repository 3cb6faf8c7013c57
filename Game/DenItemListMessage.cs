/*
 * Parses den accessories as blocks of seven fields each: inventory id, def id, an equipped flag
 * that is skipped, and four color blend def ids. An entry whose def is not found in
 * DenAccessoryChartData is dropped after its fields are read, so the cursor stays aligned. The
 * list is then sorted by inventory id.
 */
using System.Collections.Generic;

public class DenItemListMessage : XtMessage
{
	public DenItemListMessage(string[] inData) : base(inData, true)
    {
		int i = 2;
		int numItems = int.Parse(inData[i++]);
		DenAccessories = new List<DenAccessoryInfo>();

		for (int j = 0; j < numItems; j++)
		{
			int invId = int.Parse(inData[i++]);
			string defId = inData[i++];

			//Skip equipped int
			i++;

			string color1BlendDefID = inData[i++];
			string color2BlendDefID = inData[i++];
			string color3BlendDefID = inData[i++];
			string color4BlendDefID = inData[i++];

			DenAccessoryDef def = ChartDataObject<DenAccessoryDef, DenAccessoryChartData>.GetDefWithDefID(defId);
			if (def != null)
			{
				DenAccessoryInfo info = new DenAccessoryInfo();
				info.def = def;
				info.invId = invId;
				info.color1DefID = color1BlendDefID;
				info.color2DefID = color2BlendDefID;
				info.color3DefID = color3BlendDefID;
				info.color4DefID = color4BlendDefID;

				DenAccessories.Add(info);
			}
		}

		// Comparing invId gives ascending order. List.Sort is not stable, so entries with equal
		// ids may end up in any order.
		DenAccessories.Sort((DenAccessoryInfo l, DenAccessoryInfo r) => { return l.invId.CompareTo(r.invId); });
	}

	public List<DenAccessoryInfo> DenAccessories { get; private set; }
}
