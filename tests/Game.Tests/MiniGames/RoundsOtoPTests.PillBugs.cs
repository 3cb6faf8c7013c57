using System.Linq;
using MiniGames;
using MiniGames.PillBugs;
using UnityEngine;
using Xunit;
using static Game.Tests.MiniGames.MiniGameScene;

namespace Game.Tests.MiniGames
{
	public partial class RoundsOtoPTests
	{
		[Fact]
		public void PillBugsClearingTheBluePegsWinsAndPaysScorePlusBugsLeftTimesTheChartFactor()
		{
			PillBugsGameManager game = FromStart<PillBugsGameManager>("90136");

			// Easy; the locked level 1-2 doesn't start, level 1-1 does: its instructions are
			// closed, then ready, go.
			game.UI_DifficultySelect.BtnClicked_Easy();
			game.UI_LevelSelect.levels[1].BtnClicked_Level();
			Player.Run(5);
			Assert.False(game.playLevel);
			game.UI_LevelSelect.levels[0].BtnClicked_Level();
			Assert.True(Player.RunUntil(() => UI_PillBugs_HUD.instance != null && (bool)GetField(UI_PillBugs_HUD.instance, "_instructionsOpen"), 300));
			UI_PillBugs_HUD.instance.CloseInstructions();
			Assert.True(Player.RunUntil(() => game.playLevel, 600));
			Assert.Equal(2, Object.FindObjectsOfType<Peg>().Count(p => p.pegColor == Peg.EPegColor.BLUE && p.gameObject.activeInHierarchy));

			// A tap fires a bug down through the column of pegs: both blue pegs are hit, the
			// bugs fall out at the bottom, and the level is won.
			Input.SetMouse(new Vector3(300f, 200f, 0f), 0, true);
			Player.Step();
			Input.SetMouse(new Vector3(300f, 200f, 0f), 0, false);
			Assert.True(Player.RunUntil(() => game.winCondition == EWinCondition.SUCCESS, 600), "" + Player.LastException);
			Assert.True(game.score >= 300);
			Assert.Equal(0, GemsEarned());

			// The fun fact's green button shows the results, which pay
			// (bugs left × 100 + score) × 0.01 gems; the next level is unlocked.
			Object.FindObjectOfType<UI_PillbugsPopupActions>().ButtonGreen(MiniGamePopupType.ResultSingleRoundFunFact);
			Assert.Equal(Mathf.RoundToInt((game.pillBugs * 100 + game.score) * 0.01f), GemsEarned());
			Assert.True(MiniGameUserData.PillBugs.IsLevelUnLocked(0));
		}
	}
}
