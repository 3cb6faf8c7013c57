/*
 * Chart data for prize chests, where each def lists avatar and den accessory IDs, a bundle ID, gem
 * and sapphire amounts and a chest type. The type is stored as an int in the chart and cast
 * straight to EChestType, so chart values must follow that enum's numbering.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class PrizeChestDef : BaseDef
{
    #region Member fields
    public List<string> avatarAccessoryRefArray = new List<string>();
    public List<string> denAccessoryRefArray    = new List<string>();

    public string bundleID;

    public int gems;
    public int sapphires;

    public EChestType chestType;
    #endregion

    #region Public methods

    public override void LoadEntry()
    {
        base.LoadEntry();

        avatarAccessoryRefArray = LoadStringList("AvatarAccessoryRefArray");
        denAccessoryRefArray = LoadStringList("DenAccessoryRefArray");
        bundleID = LoadString("BundleID");
        gems = LoadInt("Gems");
        sapphires = LoadInt("Sapphires");
        chestType = (EChestType)LoadInt("ChestType");
    }
    #endregion
}


public class PrizeChestChartData : ChartDataObject<PrizeChestDef, PrizeChestChartData>
{
}
