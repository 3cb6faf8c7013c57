using MiniGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// The games M–Z launched as the program launches them: the join, then the game's level, whose
	/// scene root (made by the start) holds the game.
	/// </summary>
	public class Games4LaunchTests : MiniGameTestBase
	{
		[Theory]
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
			LoggedInInTown();
			SceneManager.SceneLoader = GameStart.Scenes.Load;
			SharedUtils.LoadMiniGame(inMiniGameID);
			Assert.True(Player.RunUntil(() => MiniGameBase.baseInstance != null && MiniGameBase.baseInstance.miniGameID == inMiniGameID, 300));
			Assert.Equal(inGameClass, MiniGameBase.baseInstance.GetType().FullName);
			Assert.Equal(ELevelType.MINIGAME, RoomManager.instance.CurrentLevelDef.levelType);
		}
	}
}
