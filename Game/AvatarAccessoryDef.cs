/*
 * Accessory defs load attach points, LOD priority, sort tags, table placement, color ID groups and
 * set membership from their chart row. Colors and the pet-accessory flag are worked out lazily on
 * first read and cached. The chart adds attach-point queries: one collects every def whose
 * attachPoint matches, ignoring attachPoint2 and attachPoint3, and the other picks one of those at
 * random.
 */
using UnityEngine;

using System.Collections.Generic;

using System;

#pragma warning disable 0649, 0168

// Purpose:  Used to store all information about accessories that can be
//           applied to avatars
//

[Serializable]
public class AvatarAccessoryDef : PurchasableDef {
	public ActorMeshAccessoryLODPriority lodPriority;
	public ActorMeshAccessoryAttachPoint attachPoint;
	public ActorMeshAccessoryAttachPoint attachPoint2;
	public ActorMeshAccessoryAttachPoint attachPoint3;
	public List<string> sortTags = new List<string>();
	public Vector3 tablePosition = Vector3.zero;
	public Vector3 tableRotation = Vector3.zero;
	public float tableScale = 1;
	public List<List<string>> colorDefIDs = new List<List<string>>();
	private List<List<Color>> _colors;
	public string bundleTag;
	public string belongsToSet;
	public bool hasAttachment = false;
	public bool hasSetAttachment = false;

	private bool _checkedIsPetAccessory = false;
	private bool _isPetAccessory = false;

	public AvatarAccessoryDef() {
	}

	public List<List<Color>> colors {
		get {
			// Each inner ID list becomes one list of primary colors. IDs with no ColorDef are
			// skipped, so a group of three IDs with one unknown yields two colors. The lists are
			// built once, so later changes to colorDefIDs are not picked up.
			if (_colors == null) {
				_colors = new List<List<Color>>();

				for (int colorsArrayCounter = 0; colorsArrayCounter < colorDefIDs.Count; colorsArrayCounter++) {

					List<string> colorsInArray = colorDefIDs[colorsArrayCounter];
					List<Color> newColorArray = new List<Color>();
					for (int j = 0; j < colorsInArray.Count; j++) {
						ColorDef newDef = ColorChartData.GetDefWithDefID(colorsInArray[j]);
						if (newDef == null) {
							continue;
						}
						newColorArray.Add(newDef.primaryColor);
					}

					colors.Add(newColorArray);
				}
			}
			return _colors;
		}
	}



	public bool isPetAccessory {
		get {
			// This is decided once, from parentChartName: it is true only for defs from the chart
			// named PetAccessoryChart.
			if (!_checkedIsPetAccessory) {
				_checkedIsPetAccessory = true;
				if (parentChartName == "PetAccessoryChart") {
					_isPetAccessory = true;
				}
			}
			return _isPetAccessory;
		}
	}

	public override void LoadEntry() {
		base.LoadEntry();
		
		lodPriority = (ActorMeshAccessoryLODPriority)LoadInt("LODPriority");
		bundleTag = LoadString("BundleTag", "Missing");

		attachPoint = (ActorMeshAccessoryAttachPoint)LoadInt("AttachPoint");
		attachPoint2 = (ActorMeshAccessoryAttachPoint)LoadInt("AttachPoint2");
		attachPoint3 = (ActorMeshAccessoryAttachPoint)LoadInt("AttachPoint3");

		string tag = LoadString("SortTag", "Missing");
		// Tags are '&'-separated, so "A&B" gives two tags and a value without '&' gives one; Clear
		// keeps a reload from appending to old tags.
		string[] s = tag.Split('&');
		sortTags.Clear();

		for (int i = 0; i < s.Length; i++) {
			sortTags.Add(s[i]);
		}

		tableScale = LoadFloat("TableScale");
		tablePosition = LoadVector3("TablePosition");
		tableRotation = LoadVector3("TableRotation");
		colorDefIDs = LoadColorRefList("ColorList");

		hasAttachment = LoadBool("HasAttachment", false);
		hasSetAttachment = LoadBool("HasSetAttachment", false);

		belongsToSet = LoadString("BelongsToSet", "Missing");
	}

	// Useful Shortcut!
	public AvatarAccessorySetDef BelongsToSetDef {
		get {
			// "-1" returns null without a lookup; any other ID is looked up again on every read.
			if (belongsToSet != "-1") {
				return AvatarAccessorySetChartData.GetDefWithDefID(belongsToSet);
			}
			return null;
		}
	}
}

public class AvatarAccessoryChartData : ChartDataObject<AvatarAccessoryDef, AvatarAccessoryChartData> {
	public AvatarAccessoryChartData() {
	}

	public override string BundleRoot { get { return "AvatarAccessories/"; } }
	public override bool SortInEditor { get { return true; } }

	public static List<AvatarAccessoryDef> GetListOfDefsForAttachPoint(ActorMeshAccessoryAttachPoint inAttachPoint) {

		List<AvatarAccessoryDef> returnList = new List<AvatarAccessoryDef>();
		AvatarAccessoryDef def;
		for (int i = 0; i < instance.defList.Count; i++) {
			def = instance.defList[i];
			if (def.attachPoint == inAttachPoint) {
				returnList.Add(def);
			}
		}
		return returnList;
	}

	public static AvatarAccessoryDef GetRandomDefWithAttachPoint(ActorMeshAccessoryAttachPoint inAttachPoint) {
		List<AvatarAccessoryDef> listOfDefs = GetListOfDefsForAttachPoint(inAttachPoint);
		// Random.Range with integers excludes the upper bound, so with 3 matches the index is 0, 1
		// or 2; with no match the result is null.
		return listOfDefs.Count > 0 ? listOfDefs[UnityEngine.Random.Range(0, listOfDefs.Count)] : null;
	}
}
