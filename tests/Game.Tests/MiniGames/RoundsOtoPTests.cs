using System;
using System.Linq;
using MiniGames;
using MiniGames.PhantomRunner;
using UnityEngine;
using Xunit;
using static Game.Tests.MiniGames.MiniGameScene;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of PhantomRunner, PhantomPhrenzy, Overflow and PillBugs through the games' own code:
	/// the player's input goes to the game's own handlers, and the rule that decides the result is
	/// checked with the gems paid. Each game is launched from the start (FromStart).
	/// </summary>
	public partial class RoundsOtoPTests : MiniGameTestBase
	{
		public override void Dispose()
		{
			UICamera.currentCamera = null;
			Input.Reset();
			base.Dispose();
		}

		[Fact]
		public void PhantomRunnerDistanceIsTheScoreAndTheUnpaidGemsArePaidWhenThePhantomCatchesUp()
		{
			PhantomRunGameManager game = FromStart<PhantomRunGameManager>("90134");
			Assert.True(Player.RunUntil(() => game.uiManager.startScreen.activeSelf, 600));
			Assert.NotNull(GetField(game, "_playerObj"));

			// The start screen's button starts the run; a tap on the first wall ahead breaks it,
			// so the runner passes it unhurt and picks up the gems on the way.
			game.uiManager.BtnClicked_BeginRun();
			Player.Step();
			PhantomWall wall = UnityEngine.Object.FindObjectsOfType<PhantomWall>().OrderBy(w => w.transform.position.x).First(w => w.transform.position.x > 0f);
			Vector3 onWall = game.gameCamera.GetComponent<Camera>().WorldToScreenPoint(wall.transform.position);
			Input.SetMouse(onWall, 0, true);
			Player.Step();
			Input.SetMouse(onWall, 0, false);
			Player.Step();
			Assert.True(wall.wallBroken);
			Assert.True(Player.RunUntil(() => game.player.transform.position.x > wall.transform.position.x + 2f, 600));
			Assert.Equal(3, game.player.health);
			Assert.Equal(0, GemsEarned());

			// The next three walls hurt the runner: the phantom catches up.
			Assert.True(Player.RunUntil(() => game.FactUIOpen, 3000));
			Assert.Equal(0, game.player.health);

			// The gems held (under a batch of 250) are paid, and the distance run is the high score.
			Assert.True(game.EarnedGems >= 3);
			Assert.Equal(game.EarnedGems, GemsEarned());
			Assert.Equal((int)game.GetPlayerDistance(), MiniGameUserData.PhantomRunner.GetHighScore());
		}
	}
}
