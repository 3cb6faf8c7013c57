using MiniGames;
using MiniGames.FingerDodge;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	public partial class RoundsDtoOTests
	{
		#region FingerDodge

		/// <summary>The finger on the screen (the mouse, through the UI camera), at a screen point.</summary>
		private static void Finger(float inX, float inY, bool inDown)
		{
			Input.SetMouse(new Vector3(inX, inY, 0f), 0, inDown);
			Player.Step();
		}

		private FingerDodgeGameManager NewFingerDodge()
		{
			FingerDodgeGameManager game = FromStart<FingerDodgeGameManager>("90112");
			Assert.True(Player.RunUntil(() => game.touchControls.activeSelf, 600));
			Player.Run(5);
			return game;
		}

		[Fact]
		public void FingerDodgeAPhantomHitEndsTheRunAndPaysFlooredMetresPlusPickups()
		{
			FingerDodgeGameManager game = NewFingerDodge();

			// The finger goes down in the middle: the run starts and the player climbs with the
			// scrolling level, picking up the gem of each pattern.
			Finger(960f, 420f, true);
			Assert.True(game.GameStart);
			Player.Run(480);
			Finger(962f, 420f, true);
			Assert.True(int.Parse(game.distanceLabel.text) > 2);
			Assert.True(int.Parse(game.gemCountLabel.text) > 0);

			// Moved left into the phantoms' column: the run is over, the fun fact comes up; its
			// green button shows the results and pays floor(metres × 0.1) + the pickups.
			Finger(680f, 420f, true);
			Assert.True(Player.RunUntil(() => !game.GameStart, 300));
			Assert.Equal("Pattern", game.Player.CollidingObjectName);
			int metres = int.Parse(game.distanceLabel.text), pickups = int.Parse(game.gemCountLabel.text);
			Finger(680f, 420f, false);
			MiniGamePopupUI popup = null;
			Assert.True(Player.RunUntil(() => (popup = System.Array.Find(Object.FindObjectsOfType<MiniGamePopupUI>(), p => p.type == MiniGamePopupType.ResultSingleRoundFunFact)) != null, 600));
			popup.BtnClicked_Green();
			Assert.Equal(Mathf.FloorToInt(metres * 0.1f) + pickups, GemsEarned());
		}

		[Fact]
		public void FingerDodgeAGemLeftAndTouchedAgainIsNotPickedUpTwice()
		{
			FingerDodgeGameManager game = NewFingerDodge();

			// The finger goes down in the middle and the first gem is picked up; the finger slides
			// off it to the right and back onto the hidden gem, then lifts: the count stays at one.
			Finger(960f, 420f, true);
			Assert.True(Player.RunUntil(() => game.gemCountLabel.text == "1", 600));
			Finger(1160f, 420f, true);
			Player.Run(2);
			Finger(960f, 420f, true);
			Player.Run(2);
			Finger(960f, 420f, false);
			Assert.Equal("1", game.gemCountLabel.text);
		}

		[Fact]
		public void FingerDodgeFirstLiftInTheFirstTwoMetresOnlyPausesTheRun()
		{
			FingerDodgeGameManager game = NewFingerDodge();

			// Lifted at once (the touch handler's lift on a phone): a warning, the obstacles stop
			// and the run waits for the finger.
			game.ScreenPressed(true);
			game.ScreenPressed(false);
			Assert.False(game.GameStart);
			Assert.True(game.fingerDownPopUpText.activeSelf);
			Assert.False(game.gameOverPopUpText.activeSelf);

			// Down again the run goes on; the second lift ends it, still under 2 m.
			game.ScreenPressed(true);
			Assert.True(game.GameStart);
			game.ScreenPressed(false);
			Assert.False(game.GameStart);
			Assert.True(game.gameOverPopUpText.activeSelf);
		}

		#endregion
	}
}
