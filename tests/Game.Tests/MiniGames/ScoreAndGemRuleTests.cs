using MiniGames.PhantomPhrenzy;
using MiniGames.PhantomRunner;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Score and gem rules of the games P where a fault would be real, on the games launched from
	/// the start: PhantomRunner's gem batches, PhantomPhrenzy's combo score.
	/// </summary>
	public class ScoreAndGemRuleTests : MiniGameTestBase
	{
		[Fact]
		public void PhantomRunnerPaysGemsInBatchesOf250()
		{
			PhantomRunGameManager game = FromStart<PhantomRunGameManager>("90134");
			game.EarnGems(240);
			Assert.Equal(0, GemsEarned());
			game.EarnGems(15);
			Assert.Equal(255, GemsEarned());
			game.EarnGems(10);
			Assert.Equal(255, GemsEarned());
			Assert.Equal(265, game.EarnedGems);
		}

		[Fact]
		public void PhantomPhrenzyComboRaisesEachHitAndAMissBreaksIt()
		{
			PhrenzyGame game = FromStart<PhrenzyGame>("90133");

			// Three phantoms hit by one gesture: 2500 × 1, × 2, × 3; at 100 points a gem.
			game.scoreManager.OnHitPhantoms(3);
			Assert.Equal(15000, game.scoreManager.TotalScore);
			Assert.Equal(150, game.scoreManager.ComputeGemsForCurrentLevel());

			// A gesture that hits nothing breaks the combo: the next hit counts once.
			game.scoreManager.OnHitFailure();
			game.scoreManager.OnHitPhantoms(1);
			Assert.Equal(17500, game.scoreManager.TotalScore);
		}
	}
}
