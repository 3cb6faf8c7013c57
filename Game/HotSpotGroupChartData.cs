/*
 * Hotspot groups list den accessory defIDs. Init resolves those IDs into DenAccessoryDef objects,
 * so DenAccessoryChartData must be loaded before it runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class HotSpotGroupDef : BaseDef
{
	public List<string> denAccessoryRefArray = new List<string>();
	public List<DenAccessoryDef> denAccessoryDefs = new List<DenAccessoryDef>();

	public override void LoadEntry()
	{
		base.LoadEntry();
		denAccessoryRefArray			= LoadStringList("DenAccessoryRefArray",false);
	}
}

public class HotSpotGroupChartData : ChartDataObject<HotSpotGroupDef, HotSpotGroupChartData>
{
	/// <summary>
	/// Does all its work on the first step and then ends; missing accessories are skipped.
	/// </summary>
	public IEnumerator Init()
	{
		for (int i = 0; i < defList.Count; ++i)
		{
			HotSpotGroupDef def = defList[i];
			if(def != null)
			{
				for (int j = 0; j < def.denAccessoryRefArray.Count; ++j)
				{
					DenAccessoryDef denAccessoryDef = DenAccessoryChartData.GetDefWithDefID(def.denAccessoryRefArray[j]);
					if(denAccessoryDef != null)
					{
						// The Contains check keeps repeated IDs or a second Init from adding the
						// same def twice.
						if( ! def.denAccessoryDefs.Contains(denAccessoryDef))
							def.denAccessoryDefs.Add(denAccessoryDef);	
					}
				}
			}
		}

		yield break;
	}

}
