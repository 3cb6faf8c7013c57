/*
 * Achievement tag defs hold only base fields; the paired chart stores and serves them.
 */
using UnityEngine;


using System;

#pragma warning disable 0649, 0168

[Serializable]
public class AchievementTagsDef : BaseDef {

	public AchievementTagsDef() {
	}
}

public class AchievementTagsChartData : ChartDataObject<AchievementTagsDef, AchievementTagsChartData> {
	public AchievementTagsChartData() {
	}
}
