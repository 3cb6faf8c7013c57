using MiniGames;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// The games A–L launched as the program launches them: the join, then the game's level, whose
	/// scene root (made by the start) holds the game.
	/// </summary>
	public class Games1LaunchTests : MiniGameTestBase
	{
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
