using System.Globalization;
using System.Linq;
using MiniGames;
using MiniGames.Pushy;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	public partial class PvpRoundsMtoPTests
	{
		#region Pushy

		/// <summary>Alice's finger held on the deck at (x, z) as the game's camera sees it, then lifted.</summary>
		private void AliceHolds(PushyGameManager inGame, float inX, float inZ, float inSeconds)
		{
			Vector3 at = inGame.gameCamera.WorldToScreenPoint(new Vector3(inX, 0.838f, inZ));
			at.z = 0f;
			Input.SetMouse(at, 0, true);
			Player.RunSeconds(inSeconds);
			Input.SetMouse(at, 0, false);
			Player.Step();
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void PushyBobFallingOffTheDeckIsAlicesWinPaidMoreTheLessTimeWasLeftAndTheRematchNoLeavesForTheHub(bool inBobLeaves)
		{
			PushyGameManager game = InvitedByBob<PushyGameManager>("90138");
			int gems = _server.GetAccount("Alice").Gems;

			// Both movers are on their platforms (Bob, the inviter, player 1 at z 3; Alice at z -3).
			Assert.True(Wait(() => game.localPlayer.gameObject.activeInHierarchy && game.otherPlayer.gameObject.activeInHierarchy && game.uiManager.pop_howToPlay.activeSelf));
			Assert.Equal(-3f, game.localPlayer.mTransform.position.z, 2);
			// Alice closes the how-to-play, Bob is ready: both count down, then both start the clock.
			game.uiManager.btnClicked_closeHowToPlay();
			Bob("mm", "90138", "ready", "0");
			Assert.True(BobGets("mm", d => d[2] == "start"));
			Assert.True(Wait(() => game.uiManager.pop_321Go.activeSelf));
			Bob("mm", "90138", "startGame");
			Assert.True(BobGets("mm", d => d[2] == "goFinished"));
			Assert.True(Wait(() => game.gameState == PushyGameManager.EgameState.gameRunning));

			// A harmless mistake: a press on her own avatar is a stop, not a move; then she runs left
			// along her lane, and Bob sees where she is.
			Vector3 me = game.localPlayer.mTransform.position;
			AliceHolds(game, me.x, me.z, 0.5f);
			Assert.Equal(me, game.localPlayer.mTransform.position);
			Assert.DoesNotContain(_bob.Got, d => d[0] == "mm" && d[2] == "move");
			AliceHolds(game, 1f, -3f, 0.5f);
			Assert.True(game.localPlayer.mTransform.position.x < me.x - 1f);
			Assert.True(BobGets("mm", d => d[2] == "move" && float.Parse(d[3], CultureInfo.InvariantCulture) < me.x - 1f && d.Length == 6));
			// The last move, sent as she stops, is where she stands.
			float stopX = game.localPlayer.mTransform.position.x;
			Assert.True(Wait(() => Mathf.Abs(float.Parse(_bob.Got.Last(d => d[0] == "mm" && d[2] == "move")[3], CultureInfo.InvariantCulture) - stopX) < 0.01f));

			// Bob runs off the edge and falls: Alice sees him fall, and wins. Time gems run from 100
			// (nobody left) down to 25 (all 30 s left), from the seconds the timer showed.
			Bob("mm", "90138", "move", "-10", "3");
			Bob("mm", "90138", "fell");
			Assert.True(Wait(() => game.otherPlayer.opponentFell));
			// Bob leaving in the second while the round halts after his fall ends it no second time.
			if (inBobLeaves)
			{
				Assert.True(Wait(() => game.gameState == PushyGameManager.EgameState.halting));
				Bob("ml");
			}
			Assert.True(Wait(() => game.winCondition == EWinCondition.SUCCESS));
			int secondsLeft = int.Parse(game.uiManager.lbl_timerUI.text);
			int paid = (int)Mathf.Lerp(100, 25, secondsLeft / 30f) + game.bonusGems;
			Assert.True(Wait(() => _server.GetAccount("Alice").Gems == gems + paid));
			Assert.True(Wait(() => game.uiManager.lbl_resultsPop_gemsEarned.GetComponent<UI_Tick>().m_max == paid));

			// The results close to the rematch question; No leaves for the hub. With Bob gone they
			// close to the hub.
			game.uiManager.btnClicked_closeResultsPopup();
			if (inBobLeaves)
			{
				Assert.True(Wait(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading));
				Assert.Equal(gems + paid, _server.GetAccount("Alice").Gems);
				return;
			}
			MiniGamePopupUI rematch = null;
			Assert.True(Wait(() => (rematch = Object.FindObjectsOfType<MiniGamePopupUI>().FirstOrDefault(p => p.type == MiniGamePopupType.AlertChoiceRematch && p.gameObject.activeInHierarchy)) != null));
			rematch.BtnClicked_Red();
			Assert.True(Wait(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading));
			Assert.True(BobGets("ml", d => d[2] == "Alice"));
		}

		#endregion
	}
}
