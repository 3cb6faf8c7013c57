using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Class for controlling how a type of emote is shared with other players.
/// </summary>
[ System.Serializable ]
public class SharedEmoteOptions
{
	public SharedEmoteOptionType type;

	public int userID = -1;

	public int meshID = -1;

	public List< int > actMeshIDs = new List< int >();
}

/// <summary>
/// Defines a bundled emote that may either be a one-shot animation or persistent item (balloon, snowball)
/// </summary>
[System.Serializable]
public class AvatarEmoteDef : BundledDef
{
	/// <summary>
	/// Persistent emotes stay on the avatar (balloon, snowball) instead of playing once.
	/// </summary>
	public bool isPersistent = false;
	public float duration = 0.0f;
	public List<string> persistentListsDefIDs = new List<string>();
	public float scale = 0.0f;
	/// <summary>
	/// Read from the chart after the shared children list, so both come from the same row.
	/// </summary>
	public int sharedChildMeshCount;
	public bool isEdible = false;
	public List< string > sharedChildrenDefIDs = new List< string >();

	public AvatarEmoteDef() { }
	
	public override void LoadEntry()
	{
		base.LoadEntry();
		isPersistent = LoadBool("IsPersistent", false);
		duration = LoadFloat("Duration");
		persistentListsDefIDs = LoadStringList("PersistentLists", false);
		scale = LoadFloat("Scale");
		isEdible = LoadBool("IsEdible", false);
		sharedChildrenDefIDs = LoadStringList("SharedChildren", false);
		sharedChildMeshCount = LoadInt("SharedChildMeshCount");
	}
}

/// <summary>
/// An empty bundle root path means emote bundle paths are used without a prefix.
/// </summary>
[BundleRootPathAttribute( "" )]
public class AvatarEmoteChartData : ChartDataObject<AvatarEmoteDef, AvatarEmoteChartData>
{
	/// <summary>
	/// Cached once from the user emote list definition and never refreshed.
	/// </summary>
	[NonSerialized]
	private List<AvatarEmoteDef> _avatarUserEmoteList;
	public List<AvatarEmoteDef> AvatarUserEmoteList
	{
		get
		{
			if (_avatarUserEmoteList == null)
				_avatarUserEmoteList = ListChartData.GetGenericListWithDefID<AvatarEmoteDef>(
					inDef => GetDefWithDefID( inDef ),
					"18689" );
			return _avatarUserEmoteList;
		}
	}
}
