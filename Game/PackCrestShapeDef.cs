/*
 * Bundled defs for pack crest shapes, each with an icon scale read from IconScale, with the chart
 * loading their assets under Images/Crests/Shapes/.
 */
using UnityEngine;


[System.Serializable]
public class PackCrestShapeDef : BundledDef
{
    public float iconScale;

    public override void LoadEntry()
    {
        base.LoadEntry();

        iconScale = LoadFloat("IconScale");
    }
}


public class PackCrestShapeChartData : ChartDataObject<PackCrestShapeDef, PackCrestShapeChartData>
{
    override public string BundleRoot
    {
        get
        {
            return "Images/Crests/Shapes/";
        }
    }
}
