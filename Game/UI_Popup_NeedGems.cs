/*
 * Tells the player they lack gems and offers two routes: a currency exchange shop or the games
 * window. Both buttons first close den customization, any hotspot customizing session and all
 * other windows. Buy More then waits on GCR for the shop instance to clear and reopens the shop.
 * The shop's open callback fills it with exchange offers, dropping ticket offers while calendar
 * "28151" is unavailable.
 */
using System.Collections;
using System.Collections.Generic;
using FENSANOR.NGUI;
using UnityEngine;

public class UI_Popup_NeedGems : UIPopup
{
	public void BtnClicked_BuyMore()
	{
		if (UI_DenCustomize.instance != null)//denCustomization
		{
			AJPWWindowManager.CloseWindow("UI_Window_DenCustomize");
		}

		AJPWWindowManager.CloseAll(false);
		UI_HUD.instance.Loading(true);
		// The shop is closed explicitly so the coroutine below can wait for its instance to go
		// away before reopening it.
		AJPWWindowManager.CloseWindow("UI_Window_Shop", false);


		if (SingletonManagerBase<HotSpotManager>.instance != null && SingletonManagerBase<HotSpotManager>.instance.isCustomizing)
		{
			SingletonManagerBase<HotSpotManager>.instance.Close();
		}

		GCR.instance.StartCoroutine(OpenSapphireExchange());
	}

	IEnumerator OpenSapphireExchange()
	{
		// Polls once per frame, and the shop is opened only once the old instance is null.
		while (UI_Shop.instance != null)
		{
			yield return null;
		}

		AJPWWindowManager.OpenWindow<UI_Shop>("UI_Window_Shop", StoreOpened);
	}

	void StoreOpened(AJPWWindow inWindow)
	{
		List<string> gemConvertIDs = CurrencyExchangeChartData.GetDefIDs();

		List<PurchasableDef> itemsToDisplay = new List<PurchasableDef>();

		StoreDef store = StoreChartData.GetDefWithDefID("29591", true);

		for (int i = 0; i < gemConvertIDs.Count; i++)
		{
			string gemID = gemConvertIDs[i];
			CurrencyExchangeDef gemConvert = CurrencyExchangeChartData.GetDefWithDefID(gemID, true);
			// Looked up inside the loop, so it is fetched once for each exchange def.
			CalendarDef ticketsCalendarDef = CalendarChartData.GetDefWithDefID("28151", true);

			// Filter out tickets while calendar is inactive.
			if (gemConvert.resultCurrencyType == CurrencyType.Tickets &&
				!ticketsCalendarDef.IsAvailable)
			{
				continue;
			}

			itemsToDisplay.Add(gemConvert);
		}

		// Only show store if we have enough info to show (The CurrencyExchangeChart data hasn't loaded yet)
		if (itemsToDisplay.Count > 0)
		{
			UI_Shop.Open(itemsToDisplay, store.defID, UI_Shop.EStoreSkin.SAPPHIRE);
		}
	}

	public void BtnClicked_GotoGames()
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
		UI_HUD.instance.Loading(true);
		AJPWWindowManager.OpenWindow<UI_Window_Games>("UI_Window_Games");
	}

}
