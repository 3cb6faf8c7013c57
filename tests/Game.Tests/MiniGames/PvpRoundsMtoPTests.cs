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
	public partial class PvpRoundsMtoPTests : PvpTestBase
	{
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

		[Theory]
		[InlineData("1", EWinCondition.SUCCESS)]
		[InlineData("0", EWinCondition.FAILURE)]
		[InlineData("-1", EWinCondition.TIE)]
		public void PVPCheckersGameOverNamesTheWinnersSeatAndAQuickGamePaysTheMinimum(string inWinner, EWinCondition inResult)
		{
			// Bob invited: he sits in seat 0, Alice in seat 1. His game over comes to her as it is.
			CheckerManager game = InvitedByBob<CheckerManager>("90127");
			int gems = _server.GetAccount(_me).Gems;
			Assert.True(Wait(() => game.gameBoard.movesAvailable != null));
			Bob("mm", "90127", "gameover", inWinner);
			Assert.True(Wait(() => game.gameState == CheckerManager.CheckersGameState.GameEnded));
			Assert.Equal(inResult, game.winCondition);
			// A game over in seconds pays the minimum, 50; a loss halves it, floored to a
			// multiple of 50 but never below the minimum.
			Assert.True(Wait(() => _server.GetAccount(_me).Gems == gems + 50));
		}

		#endregion
	}
}
