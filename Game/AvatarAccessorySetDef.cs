/*
 * Accessory set defs load special-property values and icon, music and effect IDs from their chart
 * row. Their accessoryIDs list is not loaded from the row. Instead, the chart's Init walks every
 * accessory def and appends its ID to the set it names, so Init must run after the accessory chart
 * has its defs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

// Purpose:  Used to store all information about sets of avatar accessories
//

[Serializable]
public class AvatarAccessorySetDef : LocalizedNameBundledDef {
	public SpecialPropertyType specialPropertyType;
	public float specialPropertyFloat = 0f;
	public string specialPropertyString;
	public bool specialPropertyBool;
	public string specialPropertyRef;
	public List<string> specialPropertyRefs;
	public string iconDefID;
	public string iconBGDefID;
	public bool hasAttachment = false;
	public string musicTrackID;
	public string overrideGroundCollisionFX;

	public List<string> accessoryIDs = new List<string>(); // manually set by AvatarAccessorySetChartData.Init()

	public AvatarAccessorySetDef() { }

	public override void LoadEntry() {
		base.LoadEntry();

		specialPropertyType = (SpecialPropertyType)LoadInt("SpecialProperty");
		specialPropertyFloat = LoadFloat("SpecialPropertyFloat");
		specialPropertyBool = LoadBool("SpecialPropertyBool");
		specialPropertyString = LoadString("SpecialPropertyString", "Missing");
		specialPropertyRef = LoadString("SpecialPropertyRef", "Missing");
		// This reads the same column as specialPropertyRef, once as a single string and once as a
		// list.
		specialPropertyRefs = LoadStringList("SpecialPropertyRef", true);
		musicTrackID = LoadString("MusicTrack", "Missing");
		iconDefID = LoadString("IconRef", "Missing");
		iconBGDefID = LoadString("IconBGRef", "Missing");
		hasAttachment = LoadBool("HasAttachment", false);
		overrideGroundCollisionFX = LoadString("OverrideGroundCollisionFX", "Missing");
	}
}

public class AvatarAccessorySetChartData : ChartDataObject<AvatarAccessorySetDef, AvatarAccessorySetChartData> {
	public AvatarAccessorySetChartData() { }

	public IEnumerator Init() {
		for (int i = 0; i < AvatarAccessoryChartData.instance.defList.Count; i++) {
			AvatarAccessoryDef accessoryDef = AvatarAccessoryChartData.instance.defList[i];
			// Accessories whose set ID is "-1" belong to no set and are skipped.
			if (accessoryDef.belongsToSet == "-1") {
				continue;
			}
			AvatarAccessorySetDef setDef = GetDefWithDefID(accessoryDef.belongsToSet);
			if (setDef.accessoryIDs == null) {
				setDef.accessoryIDs = new List<string>();
			}

			// Calling Init again appends every ID a second time, since the list is never cleared.
			setDef.accessoryIDs.Add(accessoryDef.defID);
		}

		// Nothing is yielded before this, so the whole pass finishes on the coroutine's first
		// step.
		yield break;
	}
}
