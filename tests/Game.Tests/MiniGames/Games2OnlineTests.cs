using System;
using System.Collections.Generic;
using GameServerStandIn;
using MiniGames;
using MiniGames.HorseRace;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Game.Tests.Network.ServerStandIn;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// The server-run games D–L played online: the program logged in to the server stand-in, the
	/// game launched the way the program launches it.
	/// </summary>
	public class Games2OnlineTests : IDisposable
	{
		private readonly GameServer _server;

		public Games2OnlineTests()
		{
			_server = Screens.ScreenWorld.BootOnline("rider");
		}

		public void Dispose()
		{
			Screens.ScreenWorld.Leave();
			if (RealServerManager.instance != null)
				RealServerManager.instance.Disconnect();
			_server.Dispose();
		}

		[Fact]
		public void HorseRaceOnTheServerStandInRunsTheRaceAndPaysThePlace()
		{
			// The rider, logged in from the start, starts the race: the stand-in seats the rider in
			// lane 0, the AI riders in the others.
			int gems = _server.GetAccount("rider").Gems;
			SharedUtils.LoadMiniGame("90116");
			HorseRaceGameManager game = null;
			Assert.True(RunUntil(() => (game = MiniGameBase.baseInstance as HorseRaceGameManager) != null, 30000));
			Assert.True(RunUntil(() => game != null && game._gameState == HorseRaceGameManager.GameState.RACING, 30000));

			// The race is run to the line; the stand-in places the riders and the rider is paid
			// the place's gems.
			Assert.True(RunUntil(() => game._gameState == HorseRaceGameManager.GameState.RACE_RESULTS, 60000));
			Assert.InRange(game._myPlayer._finishPlace, 1, 6);
			int place = game._myPlayer._finishPlace;
			Assert.True(RunUntil(() => _server.GetAccount("rider").Gems != gems));
			Assert.Equal(Games2RoundTests.HORSE_RACE_PLACE_GEMS[place - 1], _server.GetAccount("rider").Gems - gems);
		}
	}
}
