using System;
using System.Collections.Generic;
using System.Linq;
using FENSANOR.NGUI;
using Game.Tests.Screens;
using UnityEngine;
using Xunit;

namespace Game.Tests.Windows
{
	/// <summary>
	/// Windows as the program lays them out (WindowClassMap's blank parts and the start's layouts),
	/// opened where the game opens them, doing the job their parts serve.
	/// </summary>
	public class WindowsComeUpWholeTests : IDisposable
	{
		public WindowsComeUpWholeTests()
		{
			ScreenWorld.Boot();
		}

		public void Dispose()
		{
			ScreenWorld.Leave();
		}

		[Fact]
		public void AChairTappedInTheShopIsBoughtInItsStorePopupAndReachesTheInventory()
		{
			// The shop's page system lists the store's items as its item template's copies.
			DenAccessoryDef chair = DenAccessoryChartData.GetDefWithDefID("9501");
			UI_Shop.Open(new List<PurchasableDef> { chair }, "1");
			UI_Shop shop = ScreenWorld.WaitOpen<UI_Shop>("UI_Window_Shop");
			UI_ShopItem tile = null;
			Assert.True(Player.RunUntil(() => (tile = shop.GetComponentsInChildren<UI_ShopItem>().FirstOrDefault(i => i.purchasableDef == chair)) != null, 600));

			int gems = UserInfo.Me.Gems;
			tile.BtnClicked_Item();
			Assert.True(Player.RunUntil(() => UI_Popup_StoreItem.instance != null && UI_Popup_StoreItem.instance.IsOpen, 600));
			UI_Popup_StoreItem.instance.BtnClicked_Buy();
			Assert.True(Player.RunUntil(() => UserInfo.Me.User.denAccessories.Any(a => a.def == chair), 600));
			Assert.Equal(gems - chair.cost, UserInfo.Me.Gems);
		}

		[Fact]
		public void TheLoginMenuWithASavedAccountOffersItAndItsAccountList()
		{
			// Logged out with a saved account, the login menu comes up with it; "not me" shows the
			// list of saved accounts, a button each.
			AccountListManager.instance.AddAccountToList("player", string.Empty, "token");
			AJPWWindowManager.CloseAll();
			UI_Window_Account_Login login = ScreenWorld.Open<UI_Window_Account_Login>(UIWindowId.Login);
			Assert.Equal("player", login.SelectedAccount.Username);
			Assert.Equal(LocalizationChartData.GetString("17602"), login.buttonPlay.GetComponent<UI_Btn_Master>().labelButton.text);

			login.BtnClicked_NotMe();
			UI_Window_AccountList accounts = login.windowAccountList;
			Assert.True(Player.RunUntil(() => accounts.IsOpen && accounts.GetComponentsInChildren<UI_Btn_AccountSelect>().Length > 0, 600));
			Assert.Same(accounts, AJPWWindowManager.GetWindow("UI_Window_AccountList"));
		}

		[Fact]
		public void BuddyRequestsAreAnsweredOneAtATimeWithTheirPopupsButtons()
		{
			// Two requests come in: the first is denied, the second shows next and is accepted.
			UI_ConfirmBuddy.QueueConfirmBuddyRequest("first", UserNameStatus.Unknown);
			UI_ConfirmBuddy.QueueConfirmBuddyRequest("second", UserNameStatus.Unknown);
			UI_ConfirmBuddy confirm = ScreenWorld.WaitOpen<UI_ConfirmBuddy>(UIWindowId.BuddyConfirm);
			ScreenWorld.Click(confirm, "btn_deny");
			Assert.Equal("btn_deny", confirm.LastButton);
			Assert.True(Player.RunUntil(() => confirm.IsOpen && confirm.LastButton == null, 600));

			ScreenWorld.Click(confirm, "btn_accept");
			Assert.Equal("btn_accept", confirm.LastButton);
			Assert.True(Player.RunUntil(() => !confirm.IsOpen, 600));
		}

		[Fact]
		public void TheNameWindowNamesAnAvatarFromItsThreeBarrels()
		{
			// Each barrel holds its name part list; the name is the picked parts, first, second and third.
			UI_Window_CreateAName.Open();
			UI_Window_CreateAName names = ScreenWorld.WaitOpen<UI_Window_CreateAName>("UI_Window_CreateAName");
			Assert.True(Player.RunUntil(() => !string.IsNullOrEmpty(names.generatedName), 600));
			string[] picked = null;
			string name = null;
			names.OnNameSelected += (n, id1, id2, id3) => { name = n; picked = new[] { id1, id2, id3 }; };
			names.BtnClicked_OK();

			string[] lists = { "17383", "17382", "17384" };
			for (int i = 0; i < 3; i++)
			{
				Assert.Contains(picked[i], ListChartData.GetListWithDefID(lists[i]));
			}
			Assert.Equal(LocalizationChartData.GetString(picked[0]) + " " + LocalizationChartData.GetString(picked[1]) + LocalizationChartData.GetString(picked[2]), name);
		}

		[Fact]
		public void AskingForAnotherPlayersItemOpensTheTradeWindowsRequestWindowWithIt()
		{
			// The buddy card's trade button: the trade window in request mode, its request window
			// (looked up by its id) showing the asked-for item.
			UI_Window_Trade_Request.Open(UserInfo.Me, new TradeItem(TradeItemType.DenAccessory, "9501", 1, null, null, null, null));
			UI_Window_Trade_Request request = ScreenWorld.WaitOpen<UI_Window_Trade_Request>("UI_Window_Trade_Request");
			Assert.True(ScreenWorld.WaitOpen<UI_Window_Trade>(UIWindowId.Trade).IsOpen);
			Assert.Equal("9501", request.TradeItem.defId);
			Assert.Same(request.requestList, AJPWWindowManager.GetWindow<UI_Window_Trade>(UIWindowId.Trade).myTradeRequestList);
		}
	}
}
