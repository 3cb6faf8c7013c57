using System.Linq;
using MiniGames;
using MiniGames.PhantomPhrenzy;
using MiniGames.PhantomRunner;
using MiniGames.PillBugs;
using UnityEngine;
using Xunit;
using static Game.Tests.MiniGames.Games3Scene;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Score and gem rules of the games P where a fault would be real: PhantomRunner's gem
	/// batches, PhantomPhrenzy's combo score and gem bands, PillBugs' results payout, PhantomBlast's
	/// steam vents.
	/// </summary>
	public class Games4RuleTests
	{
		[Fact]
		public void PhantomRunnerPaysGemsInBatchesOf250()
		{
			PhantomRunGameManager game = NewGame<PhantomRunGameManager>("90134");
			game.EarnGems(240);
			Assert.Empty(GemsSent());
			game.EarnGems(15);
			Assert.Equal(new[] { 255 }, GemsSent());
			game.EarnGems(10);
			Assert.Equal(new[] { 255 }, GemsSent());
			Assert.Equal(265, game.EarnedGems);
		}

		[Fact]
		public void PhantomPhrenzyComboRaisesEachHitAndGemsComeIn10000PointBands()
		{
			PhrenzyGame game = NewGame<PhrenzyGame>("90133", g => SetField(g, "_miniGameData", new PhrenzyData
			{
				basePhantomHitScore = 2500,
				comboCooldown = 2f,
				scorePerGem_Group10Thousand = new[] { 100, 200, 500 }
			}));
			Player.Step();

			// Three phantoms hit by one gesture: 2500 × 1, × 2, × 3.
			game.OnAttackComplete(3, 1, 0, GestureTypes.Horizontal);
			Assert.Equal(15000, game.scoreManager.TotalScore);
			// The first 10000 points at 100 a gem, the next 5000 at 200 a gem.
			Assert.Equal(100 + 25, game.scoreManager.ComputeGemsForCurrentLevel());

			// A gesture that hits nothing breaks the combo: the next hit counts once.
			game.OnAttackComplete(0, 0, 0, GestureTypes.Vertical);
			game.OnAttackComplete(1, 0, 0, GestureTypes.Vertical);
			Assert.Equal(17500, game.scoreManager.TotalScore);

			// Past 20000 points the last band (500 a gem) takes the rest: 100 + 50 + 15000 / 500.
			game.scoreManager.AddScore(17500);
			Assert.Equal(100 + 50 + 30, game.scoreManager.ComputeGemsForCurrentLevel());
		}

		[Fact]
		public void PillBugsResultsPayScorePlusLeftBugsTimesTheChartFactor()
		{
			PillBugsGameManager game = NewGame<PillBugsGameManager>("90136");
			SetField(game, "_score", 540);
			SetField(game, "_pillBugs", 3);
			UI_PillBugs_Results results = new GameObject("results").AddComponent<UI_PillBugs_Results>();
			results.Results();
			// (3 × 100 + 540) × 0.01 = 8.4, rounded to 8.
			Assert.Equal(new[] { 8 }, GemsSent());
		}

		[Fact]
		public void PhantomBlastSteamVentsTakeTurnsOnAndOff()
		{
			Player.Reset();
			PhantomBlastSteamAlternator vents = new GameObject("vents").AddComponent<PhantomBlastSteamAlternator>();
			vents.delayTime = 0.5f;
			vents.playTime = 1f;
			vents.offTime = 1f;
			vents.obstaclesFX = Enumerable.Range(0, 3).Select(i =>
			{
				GameObject vent = new GameObject("vent" + i);
				new GameObject("push").AddComponent<skCommon.ForceTrigger>().transform.SetParent(vent.transform, false);
				return vent;
			}).ToArray();
			skCommon.ForceTrigger[] pushes = vents.obstaclesFX.Select(v => v.GetComponentInChildren<skCommon.ForceTrigger>(true)).ToArray();
			System.Func<bool[]> on = () => pushes.Select(p => p.gameObject.activeSelf).ToArray();

			// The first vent blows at once, the others follow every half second.
			Player.Step();
			Assert.Equal(new[] { true, false, false }, on());
			Player.RunSeconds(0.6f);
			Assert.Equal(new[] { true, true, false }, on());
			// Each blows for a second, then rests for a second.
			Player.RunSeconds(0.5f);
			Assert.Equal(new[] { false, true, true }, on());
			Player.RunSeconds(1f);
			Assert.Equal(new[] { true, false, false }, on());
		}
	}
}
