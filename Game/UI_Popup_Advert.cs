/*
 * Popup showing a downloaded image with an optional localized title. Its button either teleports
 * to a fixed level or just closes the popup, depending on the configured type.
 */
using FENSANOR.NGUI;
using System;
using UnityEngine;

public class UI_Popup_Advert : AJPWWindow
{
  public enum Type
  {
    PREMIUMSHOP
  }

  public UI_Popup_Advert.Type type;
  public UILabel labelButton;
  public UILabel labelTitle;
  public UITexture texture;
  public GameObject groupLoading;
  public GameObject groupTitle;

  public void BtnClicked()
  {
    if (type == UI_Popup_Advert.Type.PREMIUMSHOP)
      SingletonManagerBase<RoomManager>.instance.TeleportToLevel("1442", true, true);
    this.Close();
  }

  public void Setup(ListDef inListDef, ImageDef inImageDef)
  {
    this.Loading(true);
    // A localizedNameID of "-1" means there is no title, so the title group is hidden and the
    // label is left unchanged.
    bool inActive = inListDef.localizedNameID != "-1";
    SharedUtils.SetActiveUI(this.groupTitle, inActive);
    if (inActive)
      this.labelTitle.text = LocalizationChartData.GetString(inListDef.localizedNameID);
    // The loading group stays visible until OnTextureDL runs for the downloaded texture.
    SharedUtils.SetIconUsingImageDef(inImageDef, this.texture, new Action<Texture2D>(this.OnTextureDL), false);
  }

  private void OnTextureDL(Texture2D inTexture)
  {
    this.Loading(false);
  }

  private void Loading(bool inValue)
  {
    SharedUtils.SetActiveUI(this.groupLoading, inValue);
  }
}
