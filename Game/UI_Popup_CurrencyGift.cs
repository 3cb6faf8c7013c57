/*
 * Shows a currency icon and a localized amount line for a gift of gems, sapphires or tickets. The
 * label is set at once while the icon downloads.
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_CurrencyGift : UIPopup
{
  public UITexture uiTexture;
  public UILabel label;
  public TweenPosition tweenPosition;

  public void Setup(CurrencyType inCurrencyType, int inAmount)
  {
    string inputID = string.Empty;
    string inputKey = string.Empty;
    // Any other currency leaves both strings empty. The empty key then skips formatting below, so
    // the label ends up blank.
    switch (inCurrencyType)
    {
      case CurrencyType.Gems:
        inputID = "21573";
        inputKey = LocalizationChartData.GetString("46450");
        break;
      case CurrencyType.Sapphires:
        inputID = "29498";
        inputKey = LocalizationChartData.GetString("46451");
        break;
      case CurrencyType.Tickets:
        inputID = "38944";
        inputKey = LocalizationChartData.GetString("46452");
        break;
    }
    SharedUtils.SetIconUsingImageDefID(inputID, this.uiTexture, SharedUtils.EImageQuality.High, new System.Action<Texture2D>(this.OnTextureDownload), true, true, true);
    if (inputKey.Length > 0)
      inputKey = string.Format(inputKey, inAmount.ToString());
    this.label.text = inputKey;
  }

  public void OnFinished()
  {
    this.Close();
  }

  private void OnTextureDownload(Texture2D inTexture)
  {
    // Once the image loads, the width is fixed at 100 and the height follows the image's aspect
    // ratio.
    this.uiTexture.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
    this.uiTexture.width = 100;
  }
}
