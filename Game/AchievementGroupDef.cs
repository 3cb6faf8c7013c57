/*
 * Achievement group defs load a category ID, a name ID and a list of achievement IDs from their
 * chart row, then resolve these into def objects lazily on first read and keep the results. The
 * group chart adds a per-category lookup that scans the groups once per category ID and caches the
 * list it builds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


[Serializable]
public class AchievementGroupDef : BaseDef
{

	public string categoryDefID;
	public string localizedNameDefID;
	public List<string> achievementDefIDs;

	private bool _checkedCategoryDef = false;
	[System.NonSerialized]
	private AchievementCategoryDef _categoryDef;

	[System.NonSerialized]
	List<AchievementsDef> _achievementDefs = null;

	public AchievementGroupDef()
	{
	}

	public AchievementCategoryDef CategoryDef
	{
		get
		{
			if( !_checkedCategoryDef )
			{
				// The flag is set before the lookup, so the category is resolved at most once; the
				// ID "-1" is never looked up and leaves the result null.
				_checkedCategoryDef = true;
				if( categoryDefID != "-1" )
				{
					_categoryDef = AchievementCategoryChartData.GetDefWithDefID( categoryDefID );
				}
			}
			return _categoryDef;
		}
	}

	public List<AchievementsDef> AchievementDefs
	{
		get
		{
			if( _achievementDefs == null )
			{
				// IDs are resolved in list order, one entry per ID, and the same list is returned
				// on later reads.
				_achievementDefs = new List<AchievementsDef>();
				foreach( string defString in achievementDefIDs )
				{
					_achievementDefs.Add( AchievementsChartData.GetDefWithDefID(defString ) );
				}
			}
			return _achievementDefs;
		}
	}

	public override void LoadEntry()
	{
		base.LoadEntry();

		categoryDefID = LoadString( "CategoryRef", "Missing" );
		localizedNameDefID = LoadString( "LocalizedName", "Missing" );
		achievementDefIDs = LoadStringList( "AchievementsRefArray", false );
	}

}

public class AchievementGroupChartData : ChartDataObject<AchievementGroupDef, AchievementGroupChartData>
{
	Dictionary<string, List<AchievementGroupDef>> _categoryDefIDToAchievementsDict = new Dictionary<string, List<AchievementGroupDef>>();

	public AchievementGroupChartData()
	{
	}

	public List<AchievementGroupDef> GetAchievementGroupsForCategoryDefId (string inCategoryDefID)
	{
		// The first call for a category scans every group; later calls return the cached list, so
		// groups added to defList afterwards are not seen.
		if (!_categoryDefIDToAchievementsDict.ContainsKey (inCategoryDefID)) {
			List<AchievementGroupDef> achievementGroupDefs = new List<AchievementGroupDef> ();
			foreach (AchievementGroupDef def in instance.defList) {
				if (def.categoryDefID == inCategoryDefID) {
					achievementGroupDefs.Add (def);
				}
			}
			_categoryDefIDToAchievementsDict.Add (inCategoryDefID, achievementGroupDefs);
		}
		return _categoryDefIDToAchievementsDict [inCategoryDefID];
	}
}
