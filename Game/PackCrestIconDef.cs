/*
 * Bundled defs for pack crest icons that add no fields of their own, with the chart loading their
 * assets under Images/Crests/Icons/.
 */
using UnityEngine;


[System.Serializable]
public class PackCrestIconDef : BundledDef
{
    public override void LoadEntry()
    {
        base.LoadEntry();
    }
}


public class PackCrestIconChartData : ChartDataObject<PackCrestIconDef, PackCrestIconChartData>
{
    override public string BundleRoot
    {
        get
        {
            return "Images/Crests/Icons/";
        }
    }
}
