/*
 * Bundled defs for pack crest patterns that add no fields of their own, with the chart loading
 * their assets under Images/Crests/Patterns/.
 */
using UnityEngine;


[System.Serializable]
public class PackCrestPatternDef : BundledDef
{
    public override void LoadEntry()
    {
        base.LoadEntry();
    }
}


public class PackCrestPatternChartData : ChartDataObject<PackCrestPatternDef, PackCrestPatternChartData>
{
    override public string BundleRoot
    {
        get
        {
            return "Images/Crests/Patterns/";
        }
    }
}
