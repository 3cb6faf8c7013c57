using System;
using System.Collections.Generic;

/// <summary>
/// One achievement of the "Achievements" chart: its name, the progress that completes it, and the
/// triggers (tag refs; the second is the mini game it counts for) that advance it.
/// </summary>
[Serializable]
public class AchievementsDef : BaseDef
{
	public string localizedNameDefID;
	public int targetValueInt;
	public List<string> triggerDefIDs = new List<string>();

	public override void LoadEntry()
	{
		base.LoadEntry();
		localizedNameDefID = LoadString("LocalizedName", "-1");
		targetValueInt = LoadInt("TargetValue", 1);
		triggerDefIDs = LoadStringList("TriggerRefArray", false);
	}
}

public class AchievementsChartData : ChartDataObject<AchievementsDef, AchievementsChartData>
{
}
