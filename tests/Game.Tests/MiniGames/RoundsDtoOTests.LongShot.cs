using System;
using System.Linq;
using MiniGames;
using MiniGames.LongShot;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	public partial class RoundsDtoOTests
	{
		#region LongShot

		[Fact]
		public void LongShotTheLaunchTapFliesTheArmadilloUntilItStopsAndPaysTheDistanceRoundedUpPlusPickups()
		{
			LongShotGameManager game = FromStart<LongShotGameManager>("90120");

			// A tap before the armadillo sits in the swinging launcher does nothing: the touch
			// area is off until then.
			Finger(400f, 300f, true);
			Finger(400f, 300f, false);
			Assert.False(game.gameStart);
			Assert.True(Player.RunUntil(() => game.touchControls.activeSelf, 600));

			// The launcher swings and reels its bucket in: the shorter rope spins it faster, and a
			// faster spin launches harder.
			Assert.True(Player.RunUntil(() => game.launcher.rotateXSpeed > game.launcher.maxRotateXSpeed / 3, 180));

			// The launch tap: the armadillo flies, lands on the course, bounces and rolls over
			// rocks and springs until it stops; the round ends there.
			Finger(400f, 300f, true);
			Finger(400f, 300f, false);
			Assert.True(game.gameStart);
			Assert.True(Player.RunUntil(() => game.winCondition == EWinCondition.FAILURE, 60 * 120));
			Assert.Null(Player.LastException);
			Assert.True(game.distance > 5f);

			// The fun fact comes up; its green button pays the distance (times the chart's
			// 20353, rounded up) plus the pickups and keeps the distance as the high score.
			MiniGamePopupUI fact = null;
			Assert.True(Player.RunUntil(() => (fact = UnityEngine.Object.FindObjectsOfType<MiniGamePopupUI>().FirstOrDefault(p => p.type == MiniGamePopupType.ResultSingleRoundFunFact)) != null, 600));
			fact.BtnClicked_Green();
			Assert.Equal((int)Math.Ceiling(game.distance * MiniGameBalanceChartData.GetDefWithDefID("20353", true).Float) + game.gemCount, GemsEarned());
			Assert.Equal((int)game.distance, MiniGameUserData.LongShot.GetHighScore());

			// The results' red button: back to the world.
			UnityEngine.Object.FindObjectsOfType<MiniGamePopupUI>().First(p => p.type == MiniGamePopupType.ResultSingleRound).BtnClicked_Red();
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelID == "1446" && !LevelManager.IsLoading, 3000));
		}

		#endregion
	}
}
