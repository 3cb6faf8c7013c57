/*
 * Hotspot locations belong to a den through denRef and list the hotspot groups they use. Init
 * resolves the group IDs into HotSpotGroupDef objects. IsValidHotspotItem answers from a lazily
 * built set of every den accessory ID in this location's referenced groups.
 */
using System;
using System.Collections.Generic;
using System.Collections;

[Serializable]
public class HotSpotLocationDef : BaseDef
{
	public string                   denRef;
	public List<string>             hotSpotGroupRefArray = new List<string>();
	public List<HotSpotGroupDef>    hotSpotGroupDefs = new List<HotSpotGroupDef>();
	/// <summary>
	/// Null until the first IsValidHotspotItem call fills it.
	/// </summary>
	public HashSet<string>          _validHotspotItemDefIds;

	public override void LoadEntry()
	{
		base.LoadEntry();
		hotSpotGroupRefArray = LoadStringList("HotSpotGroupRefArray",false);
		denRef = LoadString("DenRef");
	}
	
	private void FindAllValidHotspotItemDefIds()
	{
		_validHotspotItemDefIds = new HashSet<string>();
		List<HotSpotGroupDef> defs = HotSpotGroupChartData.instance.defList;
		for (int i = 0; i < defs.Count; ++i)
		{
			// Groups are matched by defID, so this does not need Init to have run.
			bool isValid = hotSpotGroupRefArray.Contains(defs[i].defID);
			if(isValid)
			{
				List<string> defIds = defs[i].denAccessoryRefArray;
				for(int j = 0; j < defIds.Count; ++j)
				{
					// Accessory IDs are added even if no matching DenAccessoryDef exists, and the
					// set removes duplicates.
					_validHotspotItemDefIds.Add(defs[i].denAccessoryRefArray[j]);
				}
			}
		}
	}

	public bool IsValidHotspotItem(string hotspotItemDefId)
	{
		if(_validHotspotItemDefIds == null)
		{
			// Built once per def; groups loaded later are not seen.
			FindAllValidHotspotItemDefIds();
		}
		return _validHotspotItemDefIds.Contains(hotspotItemDefId);
	}
}
public class HotSpotLocationChartData : ChartDataObject<HotSpotLocationDef, HotSpotLocationChartData>
{
	/// <summary>
	/// Runs entirely on the first step; it needs HotSpotGroupChartData loaded, and it skips missing
	/// or repeated groups.
	/// </summary>
	public IEnumerator Init()
	{
		for (int i = 0; i < defList.Count; ++i)
		{
			HotSpotLocationDef def = defList[i];
			if(def != null)
			{
				for (int j = 0; j < def.hotSpotGroupRefArray.Count; ++j)
				{
					HotSpotGroupDef groupDef = HotSpotGroupChartData.GetDefWithDefID(def.hotSpotGroupRefArray[j]);
					if(groupDef != null)
					{
						if( ! def.hotSpotGroupDefs.Contains(groupDef))
							def.hotSpotGroupDefs.Add(groupDef);
					}
				}
			}
		}
		
		yield break;
	}
}
