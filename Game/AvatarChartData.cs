/*
 * Provides the avatar chart together with several lists built on demand from it. Each list is
 * resolved once from a fixed list def ID through ListChartData, with each entry looked up by def
 * ID in this chart or in the bundle-ID chart, and is then cached in a NonSerialized field. Shop
 * availability and random picks are worked out fresh on every read from the cached shop list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AvatarChartData : ChartDataObject<AvatarDef, AvatarChartData>
{
	[NonSerialized]
	private List<AvatarDef> _avatarAccountCreationList;
	public List<AvatarDef> AvatarAccountCreationList
	{
		get
		{
			// The cache is filled only while it is null, so later changes to the list chart are
			// not picked up.
			if (_avatarAccountCreationList == null)
				_avatarAccountCreationList = ListChartData.GetGenericListWithDefID<AvatarDef>( inDef => GetDefWithDefID( inDef ), "18724" );
			return _avatarAccountCreationList;
		}
	}

	[NonSerialized]
	private List<AvatarDef> _avatarAccountShopList;
	public List<AvatarDef> AvatarAccountShopList
	{
		get
		{
			if (_avatarAccountShopList == null)
				_avatarAccountShopList = ListChartData.GetGenericListWithDefID<AvatarDef>( inDef => GetDefWithDefID( inDef ), "18723" );
			return _avatarAccountShopList;
		}
	}

	[NonSerialized]
	private List<string> _avatarWorldDynamicallyLoadedAnimationPaths;
	public List<string> AvatarWorldDynamicallyLoadedAnimationPaths
	{
		get
		{
			if( _avatarWorldDynamicallyLoadedAnimationPaths == null )
			{
				_avatarWorldDynamicallyLoadedAnimationPaths = new List<string>();
				// The paths are copied once from the cached animation list and are not rebuilt if
				// that list later changes.
				for( int i = 0; i < AvatarWorldDynamicallyLoadedAnimations.Count; i++ )
					_avatarWorldDynamicallyLoadedAnimationPaths.Add( AvatarWorldDynamicallyLoadedAnimations[ i ].path );
			}
			
			return _avatarWorldDynamicallyLoadedAnimationPaths;
		}
	}

	[NonSerialized]
	private List<BundleIDDef> _avatarWorldDynamicallyLoadedAnimations;
	public List<BundleIDDef> AvatarWorldDynamicallyLoadedAnimations
	{
		get
		{
			if (_avatarWorldDynamicallyLoadedAnimations == null)
				_avatarWorldDynamicallyLoadedAnimations = ListChartData.GetGenericListWithDefID<BundleIDDef>(
					inDef => BundleIDChartData.GetDefWithDefID( inDef ),
					"22043" );
			return _avatarWorldDynamicallyLoadedAnimations;
		}
	}

	/// <summary>
	/// A new list is built on every read, holding the shop avatars whose IsAvailableToBuy is true
	/// at that moment.
	/// </summary>
	public List<AvatarDef> AvailableAvatarDefs
	{
		get
		{
			List<AvatarDef> availableDefs = new List<AvatarDef>();

			for (int i = 0, iMax = AvatarAccountShopList.Count; i < iMax; i++)
			{
				AvatarDef def = AvatarAccountShopList[i];
				if (def.IsAvailableToBuy)
					availableDefs.Add( def );
			}
			return availableDefs;
		}
	}

	public override string BundleRoot
	{
		get { return "Avatars/"; }
	}
	public override bool SortInEditor
	{
		get { return true; }
	}

	public AvatarDef GetRandomAvailableAvatarDef()
	{
		List<AvatarDef> defs = AvailableAvatarDefs;
		if (defs.Count > 0)
		{
			// Unity's integer Range leaves out the upper bound, so with 3 defs the index is 0, 1
			// or 2.
			int index = UnityEngine.Random.Range( 0, defs.Count );
			return defs[ index ];
		}
		else
			return null;
	}
}
