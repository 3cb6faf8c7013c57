/*
 * Holds avatar eye definitions, each with an icon bundle ID. Two cached lists are built from the
 * chart: one of avatar eyes and one of pet eyes, each resolved once from its own list def ID.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

[System.Serializable]
public class AvatarEyeDef : BundledDef
{
	public string iconBundleID;

	public AvatarEyeDef() { }
	public override void LoadEntry()
	{
		base.LoadEntry();
		// An entry with no IconBundleID column value falls back to "Missing".
		iconBundleID = LoadString("IconBundleID", "Missing");
	}
}

public class AvatarEyeChartData : ChartDataObject<AvatarEyeDef, AvatarEyeChartData>
{
	[NonSerialized]
	private List<AvatarEyeDef> _avatarUserEyeList;
	public List<AvatarEyeDef> AvatarUserEyeList
	{
		get
		{
			if (_avatarUserEyeList == null)
				_avatarUserEyeList = ListChartData.GetGenericListWithDefID<AvatarEyeDef>(
					inDef => GetDefWithDefID( inDef ),
					"20009" );
			return _avatarUserEyeList;
		}
	}

	[NonSerialized]
	private List<AvatarEyeDef> _petUserEyeList;
	/// <summary>
	/// This has the same element type as the avatar list but a separate list ID and cache, so pets
	/// can offer a different set of eyes.
	/// </summary>
	public List<AvatarEyeDef> PetUserEyeList
	{
		get
		{
			if ( _petUserEyeList == null )
				_petUserEyeList = ListChartData.GetGenericListWithDefID<AvatarEyeDef>(
					inDef => GetDefWithDefID( inDef ),
					"30249" );
			return _petUserEyeList;
		}
	}
}
