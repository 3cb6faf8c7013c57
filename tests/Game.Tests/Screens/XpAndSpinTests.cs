using System;
using FENSANOR.NGUI;
using UnityEngine;
using Xunit;

namespace Game.Tests.Screens
{
	/// <summary>
	/// XP pushed by the server ("#pp") after an action that earns it, and the daily spin.
	/// </summary>
	public class XpAndSpinTests : IDisposable
	{
		public XpAndSpinTests()
		{
			ScreenWorld.Boot();
		}

		public void Dispose()
		{
			ScreenWorld.Leave();
		}

		[Fact]
		public void AGamesGemsEarnXpTheNotifyShowsItAndTheSecondGameLevelsUp()
		{
			MiniGameDef game = ChartDataObject<MiniGameDef, MiniGameChartData>.instance.defList[0];
			MinigameXtHandler.Join(game);
			Assert.True(Player.RunUntil(() => MinigameXtHandler.serialGems >= 0, 30));
			MinigameXtHandler.GiveGems(5, game.defID);
			UI_Popup_XPNotify notify = ScreenWorld.WaitOpen<UI_Popup_XPNotify>("UI_Popup_XPNotify");
			Assert.Equal(50, UserInfo.Me.TotalPoints);
			Assert.Equal(0, UserInfo.Me.User.level);
			Assert.Equal(1f, notify.tweenShow.localScale.x);

			// Level 1 takes 100 points (GlobalChartData PointsPerLevel): the level-up shows larger.
			MinigameXtHandler.GiveGems(5, game.defID);
			Assert.True(Player.RunUntil(() => UserInfo.Me.User.level == 1 && notify.tweenShow.localScale.x == 1.2f, 120));
			// Once the bar has filled, the popup shows the new level.
			Assert.True(Player.RunUntil(() => notify.labelCurrentLevel.text == "1", 300));
			Assert.Equal(0, UserInfo.Me.PointsTowardNext);

			// The XP window (the own name bar's click) shows the total and one of its phrases (ListChartData 45549).
			Avatar_Local.instance.ActorUI.OnNameBarClick();
			UI_Window_UserXP xp = ScreenWorld.WaitOpen<UI_Window_UserXP>("UI_Window_UserXP");
			Assert.Equal("100", xp.labelMyPoints.text);
			Assert.Contains(xp.slideshow.GetComponentInChildren<UILabel>().text, ListChartData.GetLocalizedStringsFromListWithDefID("45549"));
		}

		[Fact]
		public void TheDailySpinComesAtLoginAndAddsTheServersPrizeOncePerDay()
		{
			UI_Window_DailySpin spin = null;
			Assert.True(Player.RunUntil(() => (spin = WindowManager.GetWindow("UI_Window_DailySpin") as UI_Window_DailySpin) != null && spin.IsOpen, 600));
			int gems = UserInfo.Me.Gems;
			spin.BtnClicked_Spin();
			Assert.True(Player.RunUntil(() => spin.labalTotalGemsEarned.text != string.Empty, 1500));

			// The prize is one of the chart's gem chests; the first day's streak is 1.
			int won = UserInfo.Me.Gems - gems;
			Assert.Contains(won, ChartDataObject<PrizeChestDef, PrizeChestChartData>.instance.defList.ConvertAll(c => c.gems));
			Assert.Equal(won.ToString(), spin.labalTotalGemsEarned.text);
			// The wheel stopped on the prize's slot (60 degrees a slot).
			int prize = spin.slots.FindIndex(s => PrizeChestChartData.GetDefWithDefID(s.prizeChestDefID).gems == won);
			Assert.InRange(spin.wheel.localEulerAngles.z - prize * 60f, -10f, 10f);
			Assert.Equal(SingletonManagerBase<NetworkManager>.instance.GetCurrentJamaaTimeDay() | 1 << 24, UserInfo.Me.GetUserVar("21674"));

			// The same day the server refuses a second spin.
			spin.BtnClicked_Spin();
			Assert.NotNull(ScreenWorld.WaitOpen<UIPopup>("UI_Popup_OK"));
			Assert.Equal(gems + won, UserInfo.Me.Gems);
		}
	}
}
