using System;
using MiniGames;
using UnityEngine;
using Xt;
using Xunit;

namespace Game.Tests.Screens
{
	/// <summary>
	/// A hunt started from its start window: the window asks the server to start it ("js" with the
	/// avatar and the hunt), and the server's yes joins the hunt's game and loads its level
	/// (Xt.TreasureHuntHandler.HandleStart).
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

		[Fact]
		public void TheServersYesToTheStartWindowsHuntLoadsItsLevel()
		{
			// The start window's "js" (TreasureHuntHandler.StartTreasureHunt) gets no offline answer:
			// the server's yes comes in as the server sends it.
			XtRouter.OnStringMessage(new[] { "js", "-1", "1" });
			Assert.True(Player.RunUntil(() => MiniGameBase.baseInstance != null && MiniGameBase.baseInstance.IsManagedStarted, 600));
			Assert.IsType<global::MiniGames.TreasureHunt.TreasureHuntsGameManager>(MiniGameBase.baseInstance);
			Assert.Equal("MG_TreasureHunt", RoomManager.instance.CurrentLevelDef.UnityLevelName);
		}
	}
}
