/*
 * Fills a store-item panel's name label, price label and status badges from a PurchasableDef.
 */
using UnityEngine;
using FENSANOR.NGUI;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_ShopItemWindow : ManagedBehaviour
{
    public UITexture iconItem;
    public UILabel labelItemName;
    public UILabel labelItemPrice;
    public GameObject groupIsMemberItem;
    public GameObject groupIsOnSale;
    public GameObject groupIsNew;

    public void BtnClicked_Buy()
    {
    }

    public void BtnClicked_SwapColor()
    {
    }

    /// <summary>
    /// The name comes from the localization ID and the price is the formatted GetCost. OnSale and
    /// New each show only their own badge, Normal and unknown statuses hide all three, and
    /// Clearance leaves every badge as it was.
    /// </summary>
    public void UpdateWindowPropertiesFromShop(PurchasableDef inDef)
    {
        string name = LocalizationChartData.GetString(inDef.localizedNameID);

        labelItemName.text = name;
        labelItemPrice.text = SharedUtils.FormatNumber(inDef.GetCost());

        switch(inDef.GetStoreStatus()) {
            case PurchasableDefStatus.OnSale:
                SharedUtils.SetActiveUI(groupIsMemberItem, false);
                SharedUtils.SetActiveUI(groupIsOnSale, true);
                SharedUtils.SetActiveUI(groupIsNew, false);
                break;
            case PurchasableDefStatus.New:
                SharedUtils.SetActiveUI(groupIsMemberItem, false);
                SharedUtils.SetActiveUI(groupIsOnSale, false);
                SharedUtils.SetActiveUI(groupIsNew, true);
                break;
            case PurchasableDefStatus.Clearance:
                break;
            case PurchasableDefStatus.Normal:
            default:
                SharedUtils.SetActiveUI(groupIsMemberItem, false);
                SharedUtils.SetActiveUI(groupIsOnSale, false);
                SharedUtils.SetActiveUI(groupIsNew, false);
                break;
        }
    }
}
