/*
 * Chart of pet accessories that reuses the avatar accessory def, loads bundles from
 * AvatarAccessories/ and is sorted in the editor.
 */
using UnityEngine;

public class PetAccessoryChartData : ChartDataObject<AvatarAccessoryDef, PetAccessoryChartData>
{
    override public string BundleRoot
    {
        get
        {
            return "AvatarAccessories/";
        }
    }
    public override bool SortInEditor
    {
        get
        {
            return true;
        }
    }
}
