using System;
using MiniGames;
using MiniGames.TreasureHunt;
using UnityEngine;
using Xunit;

namespace Game.Tests.Screens
{
	/// <summary>
	/// A hunt started from its start window: the window asks the server to start it ("js" with the
	/// avatar and the hunt), and the server's yes joins the hunt's game and loads its level
	/// (Xt.TreasureHuntHandler.HandleStart); a hunt already dealt today is refused ("jerr").
	/// </summary>
	public class TreasureHuntStartTests : IDisposable
	{
		public TreasureHuntStartTests()
		{
			ScreenWorld.Boot();
		}

		public void Dispose()
		{
			ScreenWorld.Leave();
		}

		private static UI_Window_TreasureHunt_Start OpenStartWindow()
		{
			WindowManager.OpenWindow("UI_Window_TreasureHunt_Start");
			UI_Window_TreasureHunt_Start window = null;
			Assert.True(Player.RunUntil(() => (window = WindowManager.GetWindow("UI_Window_TreasureHunt_Start") as UI_Window_TreasureHunt_Start) != null, 600));
			window.Setup(TreasureHuntChartData.GetDefWithDefID("5001"));
			return window;
		}

		[Fact]
		public void TheServersYesToTheStartWindowsHuntLoadsItsLevelAndADealtHuntIsRefused()
		{
			OpenStartWindow().BtnClicked_StartHunt();
			Assert.True(Player.RunUntil(() => MiniGameBase.baseInstance is TreasureHuntsGameManager && MiniGameBase.baseInstance.IsManagedStarted, 600));
			Assert.Equal("MG_TreasureHunt", SingletonManagerBase<RoomManager>.instance.CurrentLevelDef.UnityLevelName);

			// The hunt is dealt (its board comes up); asked again the same day, the server says no.
			TreasureHuntsGameManager game = (TreasureHuntsGameManager)MiniGameBase.baseInstance;
			Assert.True(Player.RunUntil(() => game.uiManager.popup_treasureHuntSelectionWindow.activeSelf, 60));
			game.uiManager.gridSelection.GetComponentInChildren<TreasureHuntSelectionItem>().BtnClicked_GO();
			Assert.True(Player.RunUntil(() => game.CanTouchTap(), 60));
			string refused = null;
			CoreMessageManager.AddListener("Network.jerr", m => refused = "jerr");
			TreasureHuntHandler.StartTreasureHunt("5001", UserInfo.Me.User.CurrentAvInfo.invId);
			Assert.True(Player.RunUntil(() => refused != null, 60));
			Assert.Same(game, MiniGameBase.baseInstance);
		}
	}
}
