/*
 * Pack membership upsell loaded as a bundled window through AJPWWindowManager. The join button
 * opens the IAP details window for def "45360" and closes the popup, and the close button only
 * closes it.
 */
using System;
using UnityEngine;

using FENSANOR.NGUI;
public class UI_Popup_PackUpsell : UIPopup
{
	/// <summary>
	/// Shared by OpenWindow and CloseWindow, so both address the same bundled window.
	/// </summary>
	public const 	string		windowId = "UI_Popup_PackUpsell";

	//=============METHODS=============//
	public static void 	OpenWindow()
	{
		GCR.instance.StartCoroutine(
			AJPWWindowManager.OpenBundledWindow(
				windowId,
				(window) =>
				{
					UI_Popup_PackUpsell newWindow = window as UI_Popup_PackUpsell;
					newWindow.Setup();
				}));
	}

	public static void 	CloseWindow()
	{
		AJPWWindowManager.CloseWindow(windowId);
	}

	//=============BUTTONS=============//
	public void BtnClicked_Close()
	{
		CloseWindow();
	}

	private void Setup()
	{
	}

	//=============ANIMATION=============//
	protected override void OnOpen()
	{
		base.OnOpen();
	}

	protected override void OnClose()
	{
		base.OnClose();
	}

	public override void MOnDestroy()
	{
		base.MOnDestroy();
	}

	static Action<AJPWWindow> bup;
	public void Btn_Clicked_Join()
	{
		IAPDef inDef = IAPChartData.GetDefWithDefID("45360", true);

		UI_Window_IAP_Details.Open(inDef);

		CloseWindow();
	}
}
