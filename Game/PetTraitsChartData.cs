/*
 * Chart data for pet traits, where each def adds only a localized name def ID read from the
 * LocalizedName column.
 */
using UnityEngine;

/*********
 * Data for the pet traits
 *********/
[System.Serializable]
public class PetTraitDef : BaseDef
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


public class PetTraitChartData : ChartDataObject<PetTraitDef, PetTraitChartData>
{
}
