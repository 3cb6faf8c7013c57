/*
 * Explains membership differently to guests and account holders, showing one of two groups and
 * setting Message from "38601" or "38602". Its create-account button closes all windows and opens
 * the registration window. Closing this popup also closes "UI_Popup_Member_New".
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_Member_MoreInfo : UIPopup
{
	public GameObject		groupIsGuest;
	public GameObject		groupIsNotGuest;

	//=============OVERRIDE=============//
	protected override void OnOpen()
	{
		base.OnOpen();

		bool isGuest = UserInfo.Me.IsGuest;

		SharedUtils.SetActiveUI(groupIsGuest, isGuest);
		SharedUtils.SetActiveUI(groupIsNotGuest, !isGuest);

		if(isGuest)
		{
			Message = LocalizationChartData.GetString("38601");
		}
		else
		{
			Message = LocalizationChartData.GetString("38602");
		}
	}

	//=============BUTTONS=============//
	public void BtnClicked_CreateAccount()
	{
		// Everything is closed before registration opens, so the new window is not swept up with
		// the rest.
		AJPWWindowManager.CloseAll(false);
		Close();
		AJPWWindowManager.OpenWindow<AJPWWindow>("UI_Window_Account_Register");
	}

	//=============AJPWWindow=============//
	protected override void OnClose()
	{
		base.OnClose();
		AJPWWindowManager.CloseWindow("UI_Popup_Member_New");
	}

}
