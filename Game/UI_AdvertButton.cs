/*
 * Button that keeps the advert image and list defs handed to Setup and opens the advert popup with
 * them when clicked. Setup shows the loading group and gives the button its own icon from a fixed
 * image def. The HUD loading indicator runs from the click until the window callback.
 */
using FENSANOR.NGUI;
using UnityEngine;

[ManagedBehaviourManagerAttribute("AJPWWindowManager")]
public class UI_AdvertButton : UI_InteractiveButton
{
	public UITexture buttonTexture;
	public GameObject groupLoadingAdvertTexture;

	ImageDef _imageDef;
	ListDef _listDef;

    public void Setup(string inListDefID, ImageDef inImageDef, ListDef inListDef)
    {
		// The loading group stays on until a caller passes false to Loading.
		Loading(true);
		_imageDef = inImageDef;
		_listDef = inListDef;

		ImageDef buttonImage = ImageChartData.GetDefWithDefID("30002", true);
		// If either the def or the texture is null, the icon is simply left unset.
		if (buttonImage != null && buttonTexture != null)
		{
			SharedUtils.SetIconUsingImageDef(buttonImage, buttonTexture);
		}
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();

		if (buttonTexture != null)
		{
			// Drops the texture reference when the button is destroyed.
			buttonTexture.mainTexture = null;
		}
	}

	void QueueSapphireStorePopup()
	{
		AJPWWindowManager.QueuePopup("UI_Popup_SapphireShopInfo", null, null, null);
	}

	public void BtnClicked_()
	{
		UI_HUD.instance.Loading(true);
		AJPWWindowManager.OpenWindow<UI_Popup_Advert>("UI_Popup_Advert", OnWindowDownloaded);
	}
	
	void OnWindowDownloaded(AJPWWindow inWindow)
	{
		UI_HUD.instance.Loading(false);
		UI_Popup_Advert popupAdvert = (inWindow as UI_Popup_Advert);
		if (popupAdvert != null)
		{
			// Hands on the defs stored by Setup.
			popupAdvert.Setup(_listDef, _imageDef);
		}
	}

	public void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoadingAdvertTexture, inValue);
	}
}
