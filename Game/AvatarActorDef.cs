using UnityEngine;


using System;

#pragma warning disable 0649, 0168

// Purpose:  Used to store all information about a character.
//

[Serializable]
public class AvatarActorDef : BundledDef {
	
	/// <summary>
	/// Carries only the base bundled data.
	/// </summary>
	public AvatarActorDef() {
	}
	
	public override void LoadEntry() {
		base.LoadEntry();
	}
}

public class AvatarActorChartData : ChartDataObject<AvatarActorDef, AvatarActorChartData> {
	public AvatarActorChartData() { }

	/// <summary>
	/// Actor prefab bundles resolve under this root.
	/// </summary>
	public override string BundleRoot { get { return "ActorPrefabs/"; } }
}
