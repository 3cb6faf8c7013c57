using MiniGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// The games S–Z launched as the program launches them: the join, then the game's level, whose
	/// scene root (made by the start) holds the game.
	/// </summary>
	public class Games5LaunchTests : MiniGameTestBase
	{
		[Theory]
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
