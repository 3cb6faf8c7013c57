/*
 * Sort defs link an attach point to an image ID and a localization ID; the chart finds the sort
 * def for a given attach point.
 */
using UnityEngine;
using System;

// Purpose: store sort type information for avatar accessories

[Serializable]
public class AvatarAccessorySortDef : BaseDef {
	public string imageRef;
	public string localizationRef;
	public ActorMeshAccessoryAttachPoint attachPoint;

	public AvatarAccessorySortDef() { }

	public override void LoadEntry() {
		base.LoadEntry();

		imageRef = LoadString("ImageRef", "Missing");
		localizationRef = LoadString("LocalizationRef", "Missing");
		attachPoint = (ActorMeshAccessoryAttachPoint)LoadInt("AttachPoint");
	}
}

public class AvatarAccessorySortChartData : ChartDataObject<AvatarAccessorySortDef, AvatarAccessorySortChartData> {
	public AvatarAccessorySortChartData() { }

	public static AvatarAccessorySortDef GetDefWithAttachPoint(ActorMeshAccessoryAttachPoint inAttachPoint) {
		// This is a linear scan that returns the first def in list order with that attach point,
		// or null when none matches.
		for (int i = 0; i < instance.defList.Count; i++) {
			if (instance.defList[i].attachPoint == inAttachPoint) {
				return instance.defList[i];
			}
		}
		return null;
	}
}
