/*
 * Shows a membership-expired image with a renew button that opens the IAP window in renewal mode.
 * Setup runs from both MAwake and OnOpen. Each run shows the loading group and requests image def
 * "37753", and the download callback switches to the content group.
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_Member_Expired : UIPopup
{
	public GameObject groupLoading;
	public GameObject groupNotLoading;

	public UITexture textureMain;

	//=============OVERRIDE=============//
	protected override void OnOpen()
	{
		base.OnOpen();
		Setup();
	}

	//=============MONOBEHAVIOUR=============//
	public override void MAwake()
	{
		base.MAwake();
		Setup();
	}

	//=============BUTTONS=============//
	private void Setup()
	{
		Loading(true);
		
		SharedUtils.SetIconUsingImageDef(
			ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("37753", true), 
			textureMain, 
			SharedUtils.EImageQuality.DeviceHigh,
			OnImageDownloaded,
			false);
	}

	public void BtnClicked_Renew()
	{
		UI_Window_IAP.Open(UI_Window_IAP.Mode.MEMBERSHIP_RENEW);
		Close();
	}

	private void OnImageDownloaded(Texture2D inTexture)
	{
		Loading(false);
	}

	/// <summary>
	/// The two groups are always set to opposite states.
	/// </summary>
	private void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
		SharedUtils.SetActiveUI(groupNotLoading, !inValue);
	}

}
