using System;
using System.Linq;
using MiniGames;
using MiniGames.PhantomRunner;
using UnityEngine;
using Xunit;
using static Game.Tests.MiniGames.Games3Scene;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of PhantomRunner, PhantomPhrenzy, Overflow and PillBugs through the games' own code:
	/// the player's input goes to the game's own handlers, and the rule that decides the result is
	/// checked with the gems sent. The games that put an actor on the board get it from the start's
	/// actor prefabs.
	/// </summary>
	public partial class Games4MoreRoundTests : IDisposable
	{
		public Games4MoreRoundTests()
		{
			AssetBundle.assetResolver = GameStart.Prefabs.Resolve;
		}

		public void Dispose()
		{
			AssetBundle.assetResolver = null;
			UICamera.currentCamera = null;
		}

		/// <summary>
		/// The start's managers that put an actor on the board (they load the actor prefabs first),
		/// and the signed-in player's avatar.
		/// </summary>
		private static void ActorManagers()
		{
			AvatarInfo wolf = AvatarInfo.CreateDefault("1");
			wolf.userInfo = UserInfo.Me.User;
			UserInfo.Me.User.AddAvatar(wolf);
			UserInfo.Me.User.CurrentAvInfo = wolf;
			GameObject managers = new GameObject("actorManagers");
			managers.AddComponent<GlobalSettingsManager>();
			managers.AddComponent<BundleManager>();
			managers.AddComponent<ObjectCacheManager>();
			managers.AddComponent<AvatarManager>();
			new GameObject("UI_Actor_Canvas").AddComponent<UI_Actor_Canvas>();
		}

		[Fact]
		public void PhantomRunnerDistanceIsTheScoreAndTheUnpaidGemsArePaidWhenThePhantomCatchesUp()
		{
			Input.Reset();
			PhantomRunGameManager game = Level<PhantomRunGameManager>("MG_PhantomRunner");
			ActorManagers();
			Player.Run(2);
			game.MiniGameInit();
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
			Assert.Empty(GemsSent());

			// The next three walls hurt the runner: the phantom catches up.
			Assert.True(Player.RunUntil(() => game.FactUIOpen, 3000));
			Assert.Equal(0, game.player.health);

			// The gems held (under a batch of 250) are paid, and the distance run is the high score.
			Assert.True(game.EarnedGems >= 3);
			Assert.Equal(new[] { game.EarnedGems }, GemsSent());
			Assert.Equal((int)game.GetPlayerDistance(), MiniGameUserData.PhantomRunner.GetHighScore());
		}
	}
}
