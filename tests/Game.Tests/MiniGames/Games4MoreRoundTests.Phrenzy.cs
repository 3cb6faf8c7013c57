using System.Linq;
using GestureRecognizer;
using MiniGames.PhantomPhrenzy;
using UnityEngine;
using Xunit;
using static Game.Tests.MiniGames.Games3Scene;

namespace Game.Tests.MiniGames
{
	public partial class Games4MoreRoundTests
	{
		[Fact]
		public void PhantomPhrenzyClearingTheLastLevelWinsAndPaysItsComboScoreAsGems()
		{
			PhrenzyGame game = NewGame<PhrenzyGame>("90133", g =>
			{
				ActorManagers();
				SetField(g, "_miniGameData", new PhrenzyData { basePhantomHitScore = 2500, comboCooldown = 2f, scorePerGem_Group10Thousand = new[] { 100 } });
				// One level of one wave: a phantom that one horizontal stroke defeats.
				Enemy phantom = Prefab<Enemy>("phantom");
				phantom.gameObject.AddComponent<Rigidbody>();
				phantom.gestures = new[] { GestureTypes.Horizontal };
				g.enemyManager = new GameObject("enemies").AddComponent<EnemyManager>();
				g.enemyManager.enemyPrefabs = new[] { phantom };
				g.levelData = new GameObject("levels").AddComponent<PhrenzyLevelData>();
				WaveSet waves = new WaveSet();
				waves.spawnPoints.Add(new GameObject("spawn").transform);
				Wave wave = new Wave();
				wave.spawns.Add(new SingleSpawn { phantom = EnemyType.Proto, time = 0.1f, gestures = "-" });
				waves.waves.Add(wave);
				g.levelData.levels.Add(new Level { medium = waves, cameraNode = new GameObject("cameraNode").transform });
				g.gestureManager = new GameObject("gestures").AddComponent<GestureManager>();
				g.gestureManager.enemyUIPrefab = Prefab<EnemyGestureUI>("enemyUI");
				g.player = new GameObject("player").AddComponent<PhrenzyPlayer>();
				g.player.gameObject.AddComponent<Animator>();
			});
			game.MiniGameInit();

			// Medium: the story book opens on chapter 0 and is closed, then the level starts.
			game.uiManager.BtnClicked_DifficultyMedium();
			Player.Step();
			game.uiManager.OnStoryPopupOpened();
			Player.Run(2);
			game.uiManager.BtnClicked_closeStoryMode();
			game.uiManager.OnStoryPopupClosed();
			Player.RunSeconds(3.5f);
			Enemy enemy = Object.FindObjectsOfType<Enemy>().Single(e => e.gameObject.name.Contains("Clone"));
			// The game's pet (36414) stands at the player's pet spot.
			Assert.Equal(game.player.petNode, ((ActorBase)GetField(game.player, "_pet")).transform.parent);

			// The phantom reaches the activator; one horizontal stroke defeats it: level cleared.
			GameObject activator = new GameObject("activator");
			activator.AddComponent<EnemyActivator>();
			enemy.gameObject.SendMessage("OnTriggerEnter", activator.AddComponent<BoxCollider>());
			Assert.Empty(GemsSent());
			game.OnGestureRecognized(null, new Result("Horizontal", 1f));

			// 2500 points at 100 a gem.
			Assert.Equal(2500, game.scoreManager.TotalScore);
			Assert.Equal(new[] { 25 }, GemsSent());
			Assert.True(game.DifficultyHardUnlocked);
		}
	}
}
