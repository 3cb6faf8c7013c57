/*
 * Describes one journey book region loaded from a chart row: a localized name ref, a reward ref
 * and a page image ref, each read with the fallback "Missing".
 */
using UnityEngine;
using System;

[System.Serializable]
public class JourneyBookRegionDef : BaseDef
{
    public string nameDefID;
    public string rewardDefID;
    public string pageImageDefID;

    public override void LoadEntry()
    {
        base.LoadEntry();

        nameDefID = LoadString("LocalizedName", "Missing");
        rewardDefID = LoadString("RewardRef", "Missing");

        pageImageDefID = LoadString("PageImageRef", "Missing");
        
    }
}

public class JourneyBookRegionChartData : ChartDataObject<JourneyBookRegionDef, JourneyBookRegionChartData>
{

}
