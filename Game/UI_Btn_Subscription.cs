/*
 * Store button for one subscription IAP def. Setup fills the name, the localized price from Unity
 * IAP product metadata and the icon; a click opens the subscription details window for that def.
 */
using UnityEngine;
using UnityEngine.Purchasing;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_Subscription : ManagedBehaviour
{
  public UILabel labelPrice;

  public UILabel labelName;

  public UITexture textureIcon;

  public GameObject groupLoading;

  private IAPDef _iapDef;

  public override void MOnDestroy()
  {
    base.MOnDestroy();
    // Drops the icon texture reference when the button is destroyed.
    this.textureIcon.mainTexture = null;
  }

  public void Setup(IAPDef inIAPDef)
  {
    if (inIAPDef != null)
    {
      this._iapDef = inIAPDef;
      this.gameObject.name = this._iapDef.defName;
      Product product = this._iapDef.Product;
      // Without a product, the price label keeps its prefab text.
      if (product != null)
      {
        this.labelPrice.text = product.metadata.localizedPriceString;
      }
      this.labelName.text = LocalizationChartData.GetString(this._iapDef.localizedNameID);
      SharedUtils.SetIconUsingImageDefID(this._iapDef.iconImageRef, this.textureIcon, SharedUtils.EImageQuality.DeviceHigh, null, true, true, true);
    }
  }

  public void BtnClicked()
  {
    if (this._iapDef != null)
    {
      UI_Window_Subscription_Details.Open(this._iapDef);
    }
  }

  private void LoadingPurchase(bool inValue)
  {
    SharedUtils.SetActiveUI(this.groupLoading, inValue);
  }
}
