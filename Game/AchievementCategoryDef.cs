/*
 * Achievement category defs add nothing to the base def; their chart lets group defs resolve
 * categories by ID.
 */
using UnityEngine;
using System;

[Serializable]
public class AchievementCategoryDef : BaseDef
{
	public AchievementCategoryDef() { }

	public override void LoadEntry ()
	{
		base.LoadEntry ();
	}
}

public class AchievementCategoryChartData : ChartDataObject<AchievementCategoryDef, AchievementCategoryChartData>
{
	public AchievementCategoryChartData() { }
}
