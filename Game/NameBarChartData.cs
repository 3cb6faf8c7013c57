/*
 * Chart data for name bars, where each bundled def adds an asset name, a default color and a label
 * color, read from the chart after the base fields.
 */
using UnityEngine;


[System.Serializable]
public class NameBarDef : BundledDef
{
    #region Member fields

    public string assetName;
    public Color defaultColor;
    public Color labelColor;

    #endregion

    #region Public methods

    public override void LoadEntry()
    {
        base.LoadEntry();

        assetName               = LoadString("AssetName");
        defaultColor            = LoadColor("DefaultColor");
        labelColor              = LoadColor("LabelColor");
    }

    #endregion
}


public class NameBarChartData : ChartDataObject<NameBarDef, NameBarChartData>
{
}
