/*
 * Avatar action defs load an animation name, a server name and camera-facing rotation settings
 * from their chart row; the chart also exposes one fixed list of these actions.
 */
using UnityEngine;

using System.Collections.Generic;

using System;

#pragma warning disable 0649, 0168

// Purpose:  Used to store all information related to an avatar action
//
[System.Serializable]
public class AvatarActionDef : BaseDef {
	public string animationName;
	public string serverName;
	public bool rotateTowardCamera;
	public float rotateDegrees;

	public AvatarActionDef() {
	}

	public override void LoadEntry() {
		base.LoadEntry();
		
		animationName = LoadString("AnimationName", "Missing");
		serverName = LoadString( "ServerName", "Missing" );
		rotateTowardCamera = LoadBool("RotateTowardCamera", false);
		rotateDegrees = LoadFloat("RotateDegrees");
	}
}

[BundleRootPathAttribute("")]
public class AvatarActionChartData : ChartDataObject<AvatarActionDef, AvatarActionChartData> {
	public AvatarActionChartData() { }

	[NonSerialized]
	private List<AvatarActionDef> _lionActionCodeList = null;
	public List<AvatarActionDef> LionActionCodeList { 
		get {
			// The list is built once through ListChartData from the list def with that fixed ID,
			// mapping each entry ID to an action def; it is not serialized, so it is never written
			// out.
			if (_lionActionCodeList == null) {
				_lionActionCodeList = ListChartData.GetGenericListWithDefID<AvatarActionDef>(inDef => AvatarActionChartData.GetDefWithDefID(inDef),
							"39629");
			}		
			return _lionActionCodeList;
		}		
	}
}
