using System;
using System.Collections.Generic;
using System.Linq;
using Game.Tests.Network;
using GameServerStandIn;
using GameStart;
using MiniGames;
using MiniGames.PVPCheckers;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// The PVP games M–P played as the start plays them: Alice (the program, in the hub) takes Bob's
	/// invite (Bob is a bare client of the server stand-in), the game's level comes from the start's
	/// scene loader, and the moves go between the two through the server stand-in.
	/// </summary>
	public partial class Games3PvpTests : IDisposable
	{
		readonly GameServer _server = ServerStandIn.StartClean();
		SecondClient _bob;

		public void Dispose()
		{
			if (_bob != null) _bob.Disconnect();
			if (RealServerManager.instance != null) RealServerManager.instance.Disconnect();
			_server.Dispose();
			AssetBundle.assetResolver = null;
		}

		private bool Wait(Func<bool> inCondition, int inMillis = 8000)
		{
			return ServerStandIn.RunUntil(() => { if (_bob != null) _bob.ProcessEventQueue(); return inCondition(); }, inMillis);
		}

		/// <summary>Alice in the hub, Bob on his own socket; Bob invites her to the game and she accepts on its popup.</summary>
		private T InvitedByBob<T>(string inGameId) where T : MiniGameBase
		{
			foreach (string name in new[] { "Alice", "Bob" })
				_server.CreateAccount(name, "secret").Avatars.Add(new Avatar { InvId = 1, DefId = "1", Name = name });
			AssetBundle.assetResolver = Prefabs.Resolve;
			Scenes.Register();
			Scenes.CreateMain();
			UI_Window_Account_Login login = null;
			Assert.True(Player.RunUntil(() => (login = AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login)) != null && login.IsOpen, 3000));
			login.Close();
			NetworkManager.Login("Alice", "secret");
			Assert.True(Wait(() => UserInfo.Me.AvatarList.Count > 0));
			GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1446"));
			Assert.True(Wait(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading));

			// Bob comes into her room (she sees him) and invites her.
			_bob = new SecondClient(_server, "Bob", "secret");
			Bob("rj", RoomManager.instance.CurrentRoomName);
			Assert.True(Wait(() => UserInfo.GetByUserName("Bob") != null));
			Bob("mp", inGameId, "0", "Alice");
			UI_Popup_GameInvite invite = null;
			Assert.True(Wait(() => (invite = AJPWWindowManager.GetWindow("UI_Popup_GameInvite") as UI_Popup_GameInvite) != null && invite.isSetup));
			invite.BtnClicked_Accept();
			Assert.True(Wait(() => MiniGameBase.baseInstance is T && !CoreLoadingManager.IsLoading));
			return (T)MiniGameBase.baseInstance;
		}

		private void Bob(string inCmd, params string[] inParams)
		{
			_bob.Send(inCmd, inParams);
		}

		private bool BobGets(string inCmd, Func<string[], bool> inCheck)
		{
			return Wait(() => _bob.Got.Exists(d => d[0] == inCmd && inCheck(d)));
		}

		#region PVPCheckers

		/// <summary>Alice's finger on a board square, where the game's camera sees it.</summary>
		private void AliceTaps(CheckerManager inGame, int inRow, int inCol)
		{
			Vector3 at = inGame.gameBoard.gameCamera.WorldToScreenPoint(inGame.gameBoard.boardSquares[inRow * 4 + inCol].transform.position);
			Input.SetTouches(new Touch(0, new Vector2(at.x, at.y), TouchPhase.Began));
			Player.Step();
			Input.SetTouches();
			Player.Step();
		}

		[Fact]
		public void PVPCheckersTapsMoveAndJumpAPieceForGemsAndBobLeavingIsAWinPaid()
		{
			CheckerManager game = InvitedByBob<CheckerManager>("90127");
			int gems = _server.GetAccount("Alice").Gems;
			Func<CheckerPiece.CheckerType, CheckerPiece[]> pieces = t => UnityEngine.Object.FindObjectsOfType<CheckerPiece>().Where(p => p.checkerType == t && p.standard.activeSelf).ToArray();

			// Both ready (Alice closes the how-to-play): Bob, the inviter (seat 0), moves first,
			// his (2,1) to (3,1), which Alice sees from her side as (5,2) to (4,2).
			Assert.True(Wait(() => game.gameBoard.movesAvailable != null));
			game.uiManager.btnClicked_closeHowToPlay();
			Bob("mm", "90127", "ready", "-1");
			Assert.True(BobGets("mm", d => d[2] == "start" && d[3] == "0"));
			Bob("mm", "90127", "move", "2", "1", "3", "1", "", "");
			Wait(() => false, 1500);
			Bob("mm", "90127", "endTurn");
			Assert.True(Wait(() => game.gameState == CheckerManager.CheckersGameState.MyMove));

			// A tap on Bob's piece selects nothing; her piece (2,1) steps to (3,1): Bob is told
			// the move and his turn starts.
			AliceTaps(game, 6, 0);
			Assert.Null(game.selectedCell);
			AliceTaps(game, 2, 1);
			AliceTaps(game, 3, 1);
			Assert.True(BobGets("mm", d => d[2] == "move" && string.Join(" ", d.Skip(3)) == "2 1 3 1  "));
			Assert.True(BobGets("mm", d => d[2] == "startTurn"));

			// Bob's (2,3) to (3,3); Alice jumps his piece at (4,2), is paid for the capture.
			Bob("mm", "90127", "move", "2", "3", "3", "3", "", "");
			Wait(() => false, 1500);
			Bob("mm", "90127", "endTurn");
			Assert.True(Wait(() => game.gameState == CheckerManager.CheckersGameState.MyMove));
			AliceTaps(game, 3, 1);
			AliceTaps(game, 5, 2);
			Assert.True(BobGets("mm", d => d[2] == "move" && string.Join(" ", d.Skip(3)) == "3 1 5 2 4 2"));
			Assert.True(Wait(() => pieces(CheckerPiece.CheckerType.NetworkPlayer).Length == 11));
			Assert.Equal(5, game.gemsWon);

			// Bob leaves: Alice wins, paid the capture and the minimum for a quick game; the
			// results' close takes her back to the world.
			Bob("ml");
			Assert.True(Wait(() => game.winCondition == EWinCondition.SUCCESS));
			Assert.True(Wait(() => _server.GetAccount("Alice").Gems == gems + 5 + 50));
			game.uiManager.btnClicked_closeResultsPopup();
			Assert.True(Wait(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading));
		}

		#endregion
	}
}
