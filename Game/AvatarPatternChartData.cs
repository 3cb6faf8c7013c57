/*
 * Holds avatar pattern definitions, each with an icon bundle ID, and a cached list of the user
 * patterns. That list is resolved once by list def ID.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class AvatarPatternDef : BundledDef
{
	public string iconBundleID;

	public AvatarPatternDef() { }
	public override void LoadEntry()
	{
		base.LoadEntry();
		// An entry with no value here gets "Missing" instead of null.
		iconBundleID = LoadString("IconBundleID", "Missing");
	}
}

public class AvatarPatternChartData : ChartDataObject<AvatarPatternDef, AvatarPatternChartData>
{
	[NonSerialized]
	private List<AvatarPatternDef> _avatarUserPatternList;
	public List<AvatarPatternDef> AvatarUserPatternList
	{
		get
		{
			if (_avatarUserPatternList == null)
				_avatarUserPatternList = ListChartData.GetGenericListWithDefID<AvatarPatternDef>(
					inDef => GetDefWithDefID( inDef ),
					"20008" );
			return _avatarUserPatternList;
		}
	}
}
