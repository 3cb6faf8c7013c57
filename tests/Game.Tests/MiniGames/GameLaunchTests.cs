/*
 * Launches every mini game by its ID the way the program does. It checks that the root of the
 * loaded level holds a MiniGameBase of the expected class, carrying the ID it was launched under.
 * FromStart, from MiniGameTestBase, does the join and the level load and returns the game
 * component. Each InlineData row pairs one ID with one full type name.
 */
using MiniGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Each game launched as the program launches them: the join, then the game's level, whose
	/// scene root (made by the start) holds the game.
	/// </summary>
	public class GameLaunchTests : MiniGameTestBase
	{
		/// <summary>
		/// Most IDs run in sequence from 90101 to 90156 with gaps, while the claw machine and the
		/// treasure hunt use IDs outside that run. The class names follow no single pattern
		/// (CottonCandy_GM, PhrenzyGame, CheckerManager), so each is given in full.
		/// </summary>
		[Theory]
		[InlineData("90101", "MiniGames.ArtStudio.PaintingGameManager")]
		[InlineData("90102", "MiniGames.BestDressed.BestDressedGameManager")]
		[InlineData("90103", "MiniGames.BestGuess.BestGuessGameManager")]
		[InlineData("90104", "MiniGames.Bowling.BowlingGameManager")]
		[InlineData("90105", "MiniGames.Breakout.BreakoutGameManager")]
		[InlineData("90106", "MiniGames.CarnivalDarts.CarnivalDartsGameManager")]
		[InlineData("27649", "MiniGames.ClawMachine.Claw3DGameManager")]
		[InlineData("90108", "MiniGames.Cookoff.CookoffGameManager")]
		[InlineData("90109", "MiniGames.CottonCandy.CottonCandy_GM")]
		[InlineData("90110", "MiniGames.DogJump.DogJumpManager")]
		[InlineData("90111", "MiniGames.FallingPhantoms.FallingPhantomsGameManager")]
		[InlineData("90112", "MiniGames.FingerDodge.FingerDodgeGameManager")]
		[InlineData("90113", "MiniGames.FourGem.FourGemGameManager")]
		[InlineData("90114", "MiniGames.GemBreaker.GemBreakerGame")]
		[InlineData("90115", "MiniGames.HiddenImage.HiddenImageGameManager")]
		[InlineData("90116", "MiniGames.HorseRace.HorseRaceGameManager")]
		[InlineData("90117", "MiniGames.HorseRacePVP.HorseRacePVPGameManager")]
		[InlineData("90118", "MiniGames.HotCocoaMachine.HCMGameManager")]
		[InlineData("90119", "MiniGames.JourneysMineSweeper.JourneysMineSweeperGameManager")]
		[InlineData("90120", "MiniGames.LongShot.LongShotGameManager")]
		[InlineData("90121", "MiniGames.MadLibs.MadLibsGameManager")]
		[InlineData("90122", "MiniGames.Marbles.MarblesGameManager")]
		[InlineData("90123", "MiniGames.Match3.Match3GameManager")]
		[InlineData("90124", "MiniGames.MatchingCube.MatchingCubeGameManager")]
		[InlineData("90125", "MiniGames.MazeRunner.MazeRunnerGame")]
		[InlineData("90126", "MiniGames.Overflow.OverflowGameManager")]
		[InlineData("90127", "MiniGames.PVPCheckers.CheckerManager")]
		[InlineData("90128", "MiniGames.PVPHotAirBalloon.PVPHotAirBalloonGameManager")]
		[InlineData("90129", "MiniGames.PVPStack.PVPStackGame")]
		[InlineData("90130", "MiniGames.PVPWoodChop.PVPWoodChopGameManager")]
		[InlineData("90132", "MiniGames.PhantomBlast.PhantomBlastGameManager")]
		[InlineData("90133", "MiniGames.PhantomPhrenzy.PhrenzyGame")]
		[InlineData("90134", "MiniGames.PhantomRunner.PhantomRunGameManager")]
		[InlineData("90135", "MiniGames.PhantomVortexGame.PVGameManager")]
		[InlineData("90136", "MiniGames.PillBugs.PillBugsGameManager")]
		[InlineData("90137", "MiniGames.PopN.PopNGameManager")]
		[InlineData("90138", "MiniGames.Pushy.PushyGameManager")]
		[InlineData("90139", "MiniGames.PvpTrivia.PvpTriviaGameManager")]
		[InlineData("90150", "MiniGames.Scooped.ScoopedGameManager")]
		[InlineData("90151", "MiniGames.SkeeBall.SkeeBall_GameManager")]
		[InlineData("90152", "MiniGames.SmoothieMachine.SMGameManager")]
		[InlineData("90153", "MiniGames.Sorting.SortingGameManager")]
		[InlineData("90154", "MiniGames.TouchPool.TouchPoolGame")]
		[InlineData("20979", "MiniGames.TreasureHunt.TreasureHuntsGameManager")]
		[InlineData("90156", "MiniGames.WhackAPhantom.WhackAPhantom_GameManager")]
		public void TheGamesLevelRootHoldsTheGame(string inMiniGameID, string inGameClass)
		{
			// The game is typed as MiniGameBase so one method serves every row; the real class is
			// checked by name below.
			MiniGameBase game = FromStart<MiniGameBase>(inMiniGameID);
			// miniGameID must equal the launch ID, so a game started under one ID cannot report
			// another.
			Assert.Equal(inMiniGameID, game.miniGameID);
			// FullName includes the namespace, so a class with the same short name in another
			// game's namespace would not pass.
			Assert.Equal(inGameClass, game.GetType().FullName);
		}
	}
}
