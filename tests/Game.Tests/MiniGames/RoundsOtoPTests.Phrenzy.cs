using System.Linq;
using MiniGames.PhantomPhrenzy;
using UnityEngine;
using Xunit;
using static Game.Tests.MiniGames.MiniGameScene;

namespace Game.Tests.MiniGames
{
	public partial class RoundsOtoPTests
	{
		/// <summary>The player's finger draws a stroke through the points (down, moves, up).</summary>
		private static void Stroke(params Vector2[] inPoints)
		{
			Input.SetMouse(inPoints[0], 0, true);
			Player.Step();
			foreach (Vector2 point in inPoints.Skip(1))
			{
				Input.SetMouse(point, 0, true);
				Player.Step();
			}
			Input.SetMouse(inPoints[inPoints.Length - 1], 0, false);
			Player.Step();
		}

		[Fact]
		public void PhantomPhrenzyClearingTheLastLevelWinsAndPaysItsComboScoreAsGems()
		{
			PhrenzyGame game = FromStart<PhrenzyGame>("90133");
			int gems = UserInfo.Me.Gems;

			// Medium: the story book opens on chapter 0 and is closed, then the level starts.
			Assert.True(Player.RunUntil(() => game.uiManager.titleScreen.activeSelf, 60));
			game.uiManager.BtnClicked_DifficultyMedium();
			Assert.True(Player.RunUntil(() => game.uiManager.IsStoryBookOpen, 300));
			game.uiManager.BtnClicked_closeStoryMode();
			Enemy enemy = null;
			Assert.True(Player.RunUntil(() => (enemy = Object.FindObjectsOfType<Enemy>().FirstOrDefault(e => e.Activated)) != null, 600));
			// The game's pet (36414) stands at the player's pet spot.
			Assert.Equal(game.player.petNode, ((ActorBase)GetField(game.player, "_pet")).transform.parent);

			// The phantom has crossed the activator; a vertical stroke misses it, one horizontal
			// stroke defeats it: the level is cleared.
			Stroke(new Vector2(400f, 200f), new Vector2(400f, 260f), new Vector2(400f, 320f), new Vector2(400f, 380f));
			Player.RunSeconds(0.2f);
			Assert.Equal(1, enemy.Health);
			Assert.Empty(GemsSent());
			Assert.Equal(0, UserInfo.Me.Gems - gems);
			Stroke(new Vector2(200f, 300f), new Vector2(280f, 300f), new Vector2(360f, 300f), new Vector2(440f, 300f));

			// 2500 points at 100 a gem.
			Assert.True(Player.RunUntil(() => UserInfo.Me.Gems != gems, 300));
			Assert.Equal(25, GemsEarned());
			Assert.True(game.DifficultyHardUnlocked);
		}
	}
}
