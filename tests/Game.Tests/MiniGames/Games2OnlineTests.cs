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
			_server = StartClean();
		}

		public void Dispose()
		{
			AssetBundle.assetResolver = null;
			if (RealServerManager.instance != null)
				RealServerManager.instance.Disconnect();
			_server.Dispose();
		}

		[Fact]
		public void HorseRaceOnTheServerStandInRunsTheRaceAndPaysThePlace()
		{
			HorseRaceGameManager game = null;
			string gameScene = RoomManager.FindLevelDef(ChartDataObject<MiniGameDef, MiniGameChartData>.GetDefWithDefID("90116").levelRef).UnityLevelName;
			SceneManager.SceneLoader = inScene =>
			{
				GameObject root = new GameObject(inScene);
				if (inScene != gameScene)
				{
					root.AddComponent<LevelBase>();
					return;
				}
				root.SetActive(false);
				root.AddComponent<LevelBase>();
				game = root.AddComponent<HorseRaceGameManager>();
				game.miniGameID = "90116";
				Games2RoundTests.HorseRaceScene(game);
				Games3Scene.Fill(game, new Dictionary<Type, object> { { typeof(HorseRaceGameManager), game } }, 4);
				root.SetActive(true);
			};
			GameObject managers = new GameObject("managers");
			managers.AddComponent<GlobalSettingsManager>();
			managers.AddComponent<NetworkManager>();
			managers.AddComponent<RealServerManager>();
			managers.AddComponent<FakeServerManager>();
			managers.AddComponent<AccountListManager>();
			managers.AddComponent<RoomManager>();
			Player.Run(3);
			Games2RoundTests.ActorManagers();

			// The rider logs in and starts the race: the stand-in seats the rider in lane 0, the AI
			// riders in the others.
			_server.CreateAccount("rider", "secret");
			LoginStatus? status = null;
			CoreMessageManager.AddListener("OnLogin", m => status = m.GetParam<LoginStatus>("status"));
			NetworkManager.Login("rider", "secret");
			Assert.True(RunUntil(() => status == LoginStatus.Success));
			MinigameXtHandler.Init();
			int gems = _server.GetAccount("rider").Gems;
			SharedUtils.LoadMiniGame("90116");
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
