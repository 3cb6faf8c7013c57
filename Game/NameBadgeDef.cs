/*
 * Bundled def for a name badge, read from chart columns: its kind, its asset name and a default
 * and a label color.
 */
using UnityEngine;

[System.Serializable]
public class NameBadgeDef : BundledDef
{
    public enum EBadgeType
    {
        BAR,
        BADGE
    }

    public EBadgeType badgeType;
    public string assetName;
    public Color defaultColor;
    public Color labelColor;

    public override void LoadEntry()
    {
        base.LoadEntry();
        // The column holds the enum as an integer, where 0 is BAR and 1 is BADGE.
        badgeType = (EBadgeType)LoadInt("BadgeType");
        assetName = LoadString("AssetName");
        defaultColor = LoadColor("DefaultColor");
        labelColor = LoadColor("LabelColor");
    }
}

public class NameBadgeChartData : ChartDataObject<NameBadgeDef, NameBadgeChartData> {
}
