/*
 * Shows a promotional purchase popup and passes its product definition on to the details window.
 * OpenWindow loads the bundled window and calls Setup in its completion callback. If no definition
 * was supplied, OnOpen takes the first promotion among the products available to buy now. The
 * static instance tracks the open popup and is cleared on close and on destroy.
 */
using System.Collections.Generic;
using FENSANOR.NGUI;
using System;
using UnityEngine;

public class UI_Popup_IAP_Promotion : UIPopup
{
	public static UI_Popup_IAP_Promotion instance;
	
	//=============AJPWWindow=============//
	public static string windowId = "UI_Popup_IAP_Promotion";
	
	IAPDef _promoIAPDef;

	public static void OpenWindow(IAPDef inDef)
	{
		Action<AJPWWindow> onCompleteCallback = delegate (AJPWWindow window)
		{
			UI_Popup_IAP_Promotion newWindow = AJPWWindowManager.GetWindow<UI_Popup_IAP_Promotion>(windowId);
			newWindow.Setup(inDef);
		};

		GCR.instance.StartCoroutine(AJPWWindowManager.OpenBundledWindow(windowId, onCompleteCallback));
	}

	public static void CloseWindow()
	{
		AJPWWindowManager.CloseWindow(windowId);
	}

	public void Setup(IAPDef inDef)
	{
		_promoIAPDef = inDef;

	}

	protected override void OnOpen()
	{
		base.OnOpen();
		instance = this;

		//if we dont have a IAP Def as promo get one
		if (_promoIAPDef == null)
		{
			// HashSet enumeration order is unspecified, so when several promotions are available,
			// which one is chosen is not defined.
			HashSet<IAPDef> AvailableDefs = SingletonManagerBase<IAPManager>.instance.GetAvailableToBuyNowIAPDefs();
			foreach (IAPDef aDef in AvailableDefs)
			{
				if (aDef.isPromotion)
				{
					_promoIAPDef = aDef;
					break;
				}
			}
		}
	}

	protected override void OnClose()
	{
		base.OnClose();
		instance = null;
	}

	//=============MONOBEHAVIOUR=============//
	public override void MOnDestroy()
	{
		base.MOnDestroy();
		instance = null;
	}

	//=============BUTTONS=============//
	public void BtnClicked()
	{
		UI_Window_IAP_Details.Open(_promoIAPDef);
		Close();
	}
}
