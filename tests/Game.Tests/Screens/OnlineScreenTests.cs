using System;
using GameServerStandIn;
using UnityEngine;
using Xunit;

namespace Game.Tests.Screens
{
	/// <summary>The screens' server answers through the server stand-in, logged in as the start's --online does.</summary>
	public class OnlineScreenTests : IDisposable
	{
		readonly GameServer _server = ScreenWorld.BootOnline("spinner");

		public void Dispose()
		{
			ScreenWorld.Leave();
			if (RealServerManager.instance != null) RealServerManager.instance.Disconnect();
			_server.Dispose();
		}

		[Fact]
		public void TheDailySpinTurnsTheWheelToTheServersPrizeAndTheServerRefusesASecondSpinThatDay()
		{
			UI_Window_DailySpin spin = null;
			Assert.True(Network.ServerStandIn.RunUntil(() => (spin = WindowManager.GetWindow("UI_Window_DailySpin") as UI_Window_DailySpin) != null && spin.IsOpen));
			Account account = _server.GetAccount("spinner");
			int gems = account.Gems;
			spin.BtnClicked_Spin();
			Assert.True(Network.ServerStandIn.RunUntil(() => spin.labalTotalGemsEarned.text != string.Empty, 20000));

			// The wheel stopped on the slot of the prize the server paid (60 degrees a slot).
			int won = account.Gems - gems;
			Assert.Equal(won.ToString(), spin.labalTotalGemsEarned.text);
			Assert.Equal(account.Gems, UserInfo.Me.Gems);
			int prize = spin.slots.FindIndex(s => PrizeChestChartData.GetDefWithDefID(s.prizeChestDefID).gems == won);
			Assert.InRange(spin.wheel.localEulerAngles.z - prize * 60f, -10f, 10f);

			spin.BtnClicked_Spin();
			Assert.True(Network.ServerStandIn.RunUntil(() => AJPWWindowManager.GetWindow("UI_Popup_OK") != null));
			Assert.Equal(gems + won, account.Gems);
		}
	}
}
