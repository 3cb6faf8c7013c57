/*
 * Suggestion button in the "what next" popups. Setup shows the localized label and starts the
 * image load, keeping the loading group visible until the image callback arrives. A click opens
 * the first destination that applies, in this order: the den, a level teleport, then a window or
 * store. Both popup variants are closed afterwards.
 */
using UnityEngine;

[ManagedBehaviourManager("AJPWWindowManager")]
public class UI_Btn_WhatNext : ManagedBehaviour
{
  private UI_Popup_WhatNext.WhatNextOption _whatNextOption;

  public UILabel label;

  public UITexture texture;

  public GameObject groupLoading;

  public void Setup(UI_Popup_WhatNext.WhatNextOption inOption)
  {
    this.Loading(true);
    this._whatNextOption = inOption;
    this.label.text = LocalizationChartData.GetString(inOption.locString);
    // OnImageDownloaded hides the loading group.
    SharedUtils.SetIconUsingImageDefID(inOption.imageString, this.texture, SharedUtils.EImageQuality.DeviceHigh, new System.Action<Texture2D>(this.OnImageDownloaded), false, true, true);
  }

  private void OnImageDownloaded(Texture2D inTexture)
  {
    this.Loading(false);
  }

  public void BtnClicked()
  {
    // The den option takes priority over levelID, and levelID over windowIdString; only one
    // destination runs.
    if (this._whatNextOption.GoToDen)
    {
      UI_HUD.instance.BtnClicked_Den();
    }
    else if (BaseDef.isValidDefID(this._whatNextOption.levelID))
    {
      SingletonManagerBase<RoomManager>.instance.TeleportToLevel(this._whatNextOption.levelID, true, true);
    }
    else if (BaseDef.isValidDefID(this._whatNextOption.windowIdString))
    {
      WindowDef windowDef = ChartDataObject<WindowDef, WindowChartData>.GetDefWithDefID(this._whatNextOption.windowIdString, true);
      // Window def "3049" opens a store instead of a window: a StoreManager2D is added to this
      // object, given shopIdString and opened. The listed store def IDs get the sapphire skin.
      if (windowDef.defID == "3049")
      {
        StoreManager2D storeManager2D = base.gameObject.AddComponent<StoreManager2D>();
        storeManager2D.storeChartDefID = this._whatNextOption.shopIdString;
        StoreDef storeDef = ChartDataObject<StoreDef, StoreChartData>.GetDefWithDefID(this._whatNextOption.shopIdString, true);
        if (storeDef.defID == "2223" || storeDef.defID == "29421" || storeDef.defID == "29430" || storeDef.defID == "29429" || storeDef.defID == "30150" || storeDef.defID == "29415")
        {
          storeManager2D.storeSkin = UI_Shop.EStoreSkin.SAPPHIRE;
        }
        // The den customize window is closed before the store opens.
        AJPWWindowManager.CloseWindow("UI_Window_DenCustomize", false);
        storeManager2D.BtnClicked_Open();
      }
      else
      {
        AJPWWindowManager.OpenWindow<FENSANOR.NGUI.AJPWWindow>(windowDef.defName, null);
      }
    }
    // Both popups close whatever branch ran, including when no destination was valid.
    AJPWWindowManager.CloseWindow("UI_Popup_WhatNext", false);
    AJPWWindowManager.CloseWindow("UI_Popup_WhatNext_Store", false);
  }

  private void Loading(bool inValue)
  {
    SharedUtils.SetActiveUI(this.groupLoading, inValue);
  }
}
