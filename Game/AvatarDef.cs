/*
 * Avatar defs load what defines an avatar or pet: environment, scale, icon, default eye and
 * pattern IDs, footstep sound, body size, jiggle strength, localized name IDs and four default
 * color IDs. An avatar counts as a pet when its pet trait ID passes isValidDefID. Trading and
 * recycling are allowed unless the inherited cant flags forbid them.
 */
using UnityEngine;

using System.Collections.Generic;

using System;

#pragma warning disable 0649, 0168

// Purpose:  Used to store all information how to define an avatar
//

[Serializable]
public class AvatarDef : PurchasableDef {
	public EnvironmentType environmentType;
	public float scale = 1;
	public float movementOffset = 0;
	public string iconDefID;
	public string defaultEyeDefID;
	public string defaultPatternDefID;
	public bool defaultEyelashes = false;

	public string colorBody1DefID;
	public string colorBody2DefID;
	public string colorPatternDefID;
	public string colorEyeDefID;
	
	public FootstepSoundType footstepSoundType;
	public BodySize bodySize;
	public string petTraitRef;
	public string descriptionRef;
	public bool isUnlocked = false;
	public bool hasAttachment = false;

	public string redemptionNameDefId;
	public string pluralNameDefId;
	public string petTypeNameDefId;

	public float uiDaisRotation;
	public JiggleStrength jiggleStrength;
	
	public bool isPet { get { return BaseDef.isValidDefID(petTraitRef); } }
	
	public AvatarDef() {
	}
	
	public override void LoadEntry() {
		base.LoadEntry();

		environmentType = (EnvironmentType)LoadInt("EnvironmentType");
		isUnlocked = LoadBool("IsUnlocked");
		scale = LoadFloat("Scale");
		movementOffset = LoadFloat("MovementOffset");
		iconDefID = LoadString( "IconRef", "Missing" );
		defaultEyeDefID = LoadString( "DefaultEyeRef", "Missing" );
		defaultPatternDefID = LoadString( "DefaultPatternRef", "Missing" );
		defaultEyelashes = LoadBool("DefaultEyeLashes");
		uiDaisRotation = LoadFloat("UIDaisRotation");

		petTypeNameDefId = LoadString("PetTypeLocRef", "Missing");

		petTraitRef = LoadString("PetTraitRef", "Missing");
		descriptionRef = LoadString("DescriptionRef", "Missing");
		int footstepInt = LoadInt("FootstepSoundType");
		// Any negative value, such as -1, becomes 0 before the enum cast.
		footstepInt = Mathf.Max(footstepInt, 0);	// Treat missing values as 0
		footstepSoundType = (FootstepSoundType)footstepInt;
		jiggleStrength = (JiggleStrength)LoadInt("JiggleStrength");
		bodySize = (BodySize)LoadInt("BodySize");
		
		List<List<string>> defaultColorArrayOfArrays = LoadColorRefList("DefaultColor");
		
		// Only the first color list is used, and only when it holds exactly four IDs, read in the
		// order body 1, body 2, pattern, eye; otherwise the four color IDs keep their earlier
		// values.
		if (defaultColorArrayOfArrays != null &&
		    defaultColorArrayOfArrays.Count > 0 &&
		    defaultColorArrayOfArrays[0] != null &&
		    defaultColorArrayOfArrays[0].Count == 4) {
			colorBody1DefID = defaultColorArrayOfArrays[0][0];
			colorBody2DefID = defaultColorArrayOfArrays[0][1];
			colorPatternDefID = defaultColorArrayOfArrays[0][2];
			colorEyeDefID = defaultColorArrayOfArrays[0][3];
		}

		redemptionNameDefId = LoadString("LocalizedRedemptionName", "Missing");
		pluralNameDefId = LoadString("LocalizedPluralName", "Missing");
		hasAttachment = LoadBool("HasAttachment", false);
	}
	
	/// <summary>
	/// These invert the inherited cantTrade and cantRecycle flags, so a plain avatar is tradable
	/// and recyclable.
	/// </summary>
	public override bool canTrade {
		get { return !cantTrade; }
	}
	
	public override bool canRecycle {
		get { return !cantRecycle; }
	}
}
