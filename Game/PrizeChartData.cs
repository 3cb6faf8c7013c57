/*
 * Chart data for prizes, where each def holds a list of prize chest IDs and a percentage field
 * that is kept as the raw chart string and not parsed into numbers here.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class PrizeDef : BaseDef
{
    #region Member fields
    public string prizeChestPercentage;
    public List<string> prizeChestRefArray = new List<string>();
    #endregion

    #region Public methods

    public override void LoadEntry()
    {
        base.LoadEntry();

        prizeChestRefArray = LoadStringList("PrizeChestRefArray");
        prizeChestPercentage = LoadString("PrizeChestPercentage");
    }
    #endregion
}


public class PrizeChartData : ChartDataObject<PrizeDef, PrizeChartData>
{
}
