/*
 * Tells a member how many days remain on their subscription, showing a loading group until an
 * image arrives. OnOpen calls Setup, which fills in the day count, picks the singular or plural
 * day word and starts loading image "38285". Loading blanks the texture while it loads, and the
 * download callback reveals the content.
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_Member_Expiring : UIPopup
{
	[Header("SHARED")]
	public GameObject groupLoading;
	public GameObject groupNotLoading;

	public UITexture textureMain;
	public UILabel labelYourMembershipExpiresIn;
	public UILabel labelDaysLeft;
	public UILabel labelDays;
	
	//=============OVERRIDE=============//
	protected override void OnOpen()
	{
		base.OnOpen();
		Setup();
	}

	//=============BUTTONS=============//
	private void Setup()
	{
		Loading(true);

		int days = UserInfo.Me.DaysLeftOnSubscription;
		labelDaysLeft.text = days.ToString();
		labelYourMembershipExpiresIn.text = LocalizationChartData.Format("38162", string.Empty);
		// Exactly 1 uses "38281". Every other count, including 0, uses "38282".
		if(days == 1)
		{
			labelDays.text = LocalizationChartData.GetString("38281");
		}
		else//plural
		{
			labelDays.text = LocalizationChartData.GetString("38282");
		}

		SharedUtils.SetIconUsingImageDef(
			ChartDataObject<ImageDef, ImageChartData>.GetDefWithDefID("38285", true),
			textureMain,
			SharedUtils.EImageQuality.DeviceHigh,
			OnImageDownloaded,
			false);
	}

	public void BtnClicked_Renew()
	{
	}
	
	//=============MISC=============//
	private void Loading(bool inValue)
	{
		SharedUtils.SetActiveUI(groupLoading, inValue);
		SharedUtils.SetActiveUI(groupNotLoading, !inValue);

		if (inValue)
		{
			// Clearing the texture keeps a previous image from showing until the new one arrives.
			textureMain.mainTexture = null;
		}
	}

	private void OnImageDownloaded(Texture2D inTexture)
	{
		Loading(false);
	}
}
