/*
 * Tells the player they lack sapphires. The store item popup is hidden while this one is open and
 * shown again on close. It shows the bonus of offer "36748" and offers routes to treasure hunts,
 * buying sapphires or membership renewal. Buying first shows the redeem popup if purchases are
 * unredeemed; otherwise it opens the sapphire IAP window when IAP is initialized, or a not-ready
 * popup when it is not.
 */
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_NeedSapphires : UIPopup
{
	public UIGrid grid;
	public UILabel labelSapphireBonus;

	//SAPPHIRE 2.0: sapphire bonus label

	//=============OVERRIDE=============//
	protected override void OnOpen()
	{
		base.OnOpen();
		
		//FCFS hides the shop while this window is up
		if(UI_Popup_StoreItem.instance != null)
		{
			UI_Popup_StoreItem.instance.isVisible = false;
		}

		if (grid != null)
		{
			// Asks the grid to lay out its children again now that the popup is showing.
			grid.repositionNow = true;
		}

		//SAPPHIRE 2.0: fill in sapphire bonus label
		if (labelSapphireBonus != null)
		{
			IAPDef offer = IAPChartData.GetDefWithDefID("36748", true);
			// Shown as "+" followed by the offer's sapphire count, so 500 displays as "+500".
			labelSapphireBonus.text = "+" + offer.sapphires;
		}
	}


	protected override void OnClose()
	{
		base.OnClose();

		if(UI_Popup_StoreItem.instance != null)
		{
			UI_Popup_StoreItem.instance.isVisible = true;
		}
	}

	//=============BUTTONS=============//
	public void btnClicked_GotoTreasureHunts()
	{
		AJPWWindowManager.CloseAll(false);
		UI_HUD.instance.Loading(true);
		UI_HUD.instance.BtnClicked_TreasureHunts();
	}

	public void BtnClicked_BuySapphires()
	{
		if (UI_DenCustomize.instance != null)//denCustomization
		{
			AJPWWindowManager.CloseWindow("UI_Window_DenCustomize");
		}

		if (SingletonManagerBase<HotSpotManager>.instance != null && SingletonManagerBase<HotSpotManager>.instance.isCustomizing)
		{
			SingletonManagerBase<HotSpotManager>.instance.Close();
		}

		AJPWWindowManager.CloseAll(false);

		// Unredeemed purchases take priority. This popup's own Close is called only in the
		// initialized branch.
		if (SingletonManagerBase<IAPManager>.instance.HasUnredeemedPurchases)
		{
			SingletonManagerBase<IAPManager>.instance.ShowRedeemPopup();
		}
		else
		{
			if(SingletonManagerBase<IAPManager>.instance.IsInitialized)
			{
				UI_HUD.instance.Loading(true);
				UI_Window_IAP.Open(UI_Window_IAP.Mode.SAPPHIRES);
				Close();
			}
			else
			{
				UI_HUD.PopupIapNotReady();
			}
		}
	}

	public void BtnCLicked_JoinTheClub()
	{
		UI_Window_IAP.Open(UI_Window_IAP.Mode.MEMBERSHIP_RENEW);
		Close();
	}
}
