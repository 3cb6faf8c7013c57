/*
 * Purchasable den def that links to its level, its image and its environment type. On first use it
 * collects the hotspot locations whose denRef matches its own defID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class DenDef : PurchasableDef
{
	public string                                   levelRef;
	public string                                   imageChartRef;
	public string                                   localizedName;
	public LevelEnvironmentType                     environmentType;
	
	private Dictionary<string, HotSpotLocationDef>  _locations;
	
	public override void LoadEntry()
	{
		base.LoadEntry();
		imageChartRef = LoadString("ImageChartRef");
		levelRef = LoadString ("LevelRef");
		localizedName = LoadString( "LocalizedName" );
		environmentType = (LevelEnvironmentType)LoadInt("EnvironmentType");
	}
	
	public Dictionary<string, HotSpotLocationDef>.ValueCollection locationDefs
	{
		get
		{
			if(_locations == null)
			{
				// The first read builds the map; it stays fixed afterward, even if the location
				// chart changes.
				FindAllLocationDefs();
			}
			return _locations.Values;
		}
	}
	
	private void FindAllLocationDefs()
	{
		_locations = new Dictionary<string, HotSpotLocationDef>();
		List<HotSpotLocationDef> defs = HotSpotLocationChartData.instance.defList;
		for (int i = 0; i < defs.Count; ++i)
		{
			// Dictionary.Add throws if two locations share a defID.
			if(defs[i].denRef == defID)
				_locations.Add(defs[i].defID, defs[i]);
		}
		
	}
	
	public override bool canTrade {
		get {
			// Trade and recycle permissions are the inverse of the cantTrade and cantRecycle
			// flags.
			return !cantTrade;
		}
	}
	
	public override bool canRecycle {
		get {
			return !cantRecycle;
		}
	}
}

public class DenChartData : ChartDataObject<DenDef, DenChartData>
{

}
