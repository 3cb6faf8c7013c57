using System;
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

		private static void Touch(Component inBody, PhantomRunObject.PhantomRunObjectType inType)
		{
			GameObject thing = new GameObject(inType.ToString());
			thing.AddComponent<Rigidbody>();
			thing.AddComponent<PhantomRunObject>().type = inType;
			inBody.gameObject.SendMessage("OnTriggerEnter", thing.AddComponent<BoxCollider>());
		}

		[Fact]
		public void PhantomRunnerDistanceIsTheScoreAndTheUnpaidGemsArePaidWhenThePhantomCatchesUp()
		{
			PhantomRunGameManager game = NewGame<PhantomRunGameManager>("90134", g =>
			{
				ActorManagers();
				PhantomRunLevelGenerator level = new GameObject("level").AddComponent<PhantomRunLevelGenerator>();
				TerrainTile tile = Prefab<TerrainTile>("tile");
				tile.length = 20f;
				level.templates = new[] { new PhantomRunLevelGenerator.Template { distanceThreshold = 1000f, targetSpeed = 8f, tiles = new[] { tile.gameObject } } };
				level.tutorialTempates = new PhantomRunLevelGenerator.Template { targetSpeed = 6f, tiles = new[] { tile.gameObject } };
				level.testTemplate = new PhantomRunLevelGenerator.Template { tiles = new GameObject[0] };
				level.checkPointTile = Prefab<TerrainTile>("checkpoint").gameObject;
				level.backgroundObstacles = new GameObject[0];
				g.levelGenerator = level;
				g.player = new GameObject("player").AddComponent<PhantomRunPlayer>();
				g.player.gameObject.AddComponent<CharacterController>();
				g.gameCamera = new GameObject("camera").AddComponent<PhantomRunCamera>();
				g.gameCamera.gameObject.AddComponent<Camera>();
			});
			Player.Run(10);
			game.MiniGameInit();
			Player.RunSeconds(1f);
			Assert.NotNull(GetField(game, "_playerObj"));

			// The start screen's button starts the run; after 2 s the runner has gone some way.
			game.uiManager.BtnClicked_BeginRun();
			Player.RunSeconds(2f);
			int distance = (int)game.GetPlayerDistance();
			Assert.True(distance > 10, "ran " + distance);

			// A gem is picked up (held, under a batch of 250), then three boulders: the phantom
			// catches the runner.
			Touch(game.player, PhantomRunObject.PhantomRunObjectType.Gem);
			Assert.Empty(GemsSent());
			for (int i = 0; i < 3; i++)
			{
				Touch(game.player, PhantomRunObject.PhantomRunObjectType.Boulder);
				Player.RunSeconds(1.2f);
			}
			Assert.Equal(0, game.player.health);
			Player.RunSeconds(2.5f);

			// The unpaid gem is paid, and the distance run is the high score.
			Assert.Equal(new[] { 1 }, GemsSent());
			Assert.True(game.FactUIOpen);
			int run = (int)game.GetPlayerDistance();
			Assert.True(run >= distance);
			Assert.Equal(run, MiniGameUserData.PhantomRunner.GetHighScore());
		}
	}
}
