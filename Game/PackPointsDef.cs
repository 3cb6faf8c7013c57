/*
 * Chart rows that pair a user XP amount and a pack XP amount with a localization ID, read from
 * UserXP, PackXP and LocalizationRef.
 */
using UnityEngine;

public class PackPointsDef : BaseDef
{
    public int userXp;
    public int packXp;

    public string localizationDefId;

    public override void LoadEntry()
    {
        base.LoadEntry();

        userXp = LoadInt("UserXP");
        packXp = LoadInt("PackXP");

        localizationDefId   = LoadString("LocalizationRef");
    }
}

public class PackPointsChartData : ChartDataObject<PackPointsDef, PackPointsChartData>
{
}
