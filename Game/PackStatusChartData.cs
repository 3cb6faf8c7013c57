/*
 * Purchasable pack status defs, each adding a day count and an image chart reference to the
 * purchasable fields that the base class loads.
 */
using UnityEngine;


public class PackStatusDef : PurchasableDef
{
    #region Member fields
    public int days;
    public string imageChartRef;
    #endregion

    #region Public methods

    public override void LoadEntry()
    {
        base.LoadEntry();

        days                = LoadInt("Days");
        imageChartRef       = LoadString("ImageChartRef");
    }
    #endregion
}


public class PackStatusChartData : ChartDataObject<PackStatusDef, PackStatusChartData>
{
}
