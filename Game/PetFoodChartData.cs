/*
 * Chart data for pet food, where each def adds only a localized name def ID read from the
 * LocalizedName column.
 */
using UnityEngine;

/*********
 * Data for the pet food
 *********/
[System.Serializable]
public class PetFoodDef : BaseDef
{
    #region Member fields

    [Header("Localization")]
    public string localizedNameDefID;

    #endregion

    #region Public methods

    public override void LoadEntry()
    {
        base.LoadEntry();

        localizedNameDefID = LoadString("LocalizedName");
    }

    #endregion
}


public class PetFoodChartData : ChartDataObject<PetFoodDef, PetFoodChartData>
{
}
