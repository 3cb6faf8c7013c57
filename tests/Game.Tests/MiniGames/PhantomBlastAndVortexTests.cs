using System.Linq;
using MiniGames.PhantomBlast;
using MiniGames.PhantomVortexGame;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of PhantomBlast and PhantomVortex as the program plays them: launched from the start
	/// (the level from Start/Scenes.MiniGames.PhantomToTrivia.cs), the player's buttons, touches
	/// and mouse, the gems paid by the server.
	/// </summary>
	public class PhantomBlastAndVortexTests : MiniGameTestBase
	{
		public override void Dispose()
		{
			Input.Reset();
			base.Dispose();
		}

		#region PhantomBlast

		/// <summary>A level from the level select: it loads, the how-to-play closes, the start button starts it.</summary>
		private static void PlayBlastLevel(PhantomBlastGameManager inGame, int inLevel)
		{
			inGame.uiManager.BtnClicked_Menu();
			EventDelegate.Execute(inGame.uiManager.pagedLevelSelectScreen.levelButtons[inLevel].GetComponent<UIButton>().onClick);
			Player.RunSeconds(2.5f);
			inGame.uiManager.BtnClicked_Continue();
			Player.Step();
			inGame.uiManager.BtnClicked_StartLevel();
			// The finger drags up from where it touched: the ball rolls ahead over the gem to the finish.
			Input.SetMouse(new Vector3(400f, 300f, 0f), 0, true);
			Player.Step();
			Input.SetMouse(new Vector3(400f, 400f, 0f), 0, true);
			Assert.True(Player.RunUntil(() => inGame.uiManager.successPopup.gameObject.activeSelf, 600));
			Input.SetMouse(new Vector3(400f, 400f, 0f), 0, false);
			Player.Step();
			inGame.uiManager.successPopup.gameObject.SetActive(false);
		}

		[Fact]
		public void PhantomBlastPaysGemsTimesTheStarMultiplierPlusTheNewStarsBonus()
		{
			PhantomBlastGameManager game = FromStart<PhantomBlastGameManager>("90132", inSettleFrames: 5);
			Assert.True(game.uiManager.startScreenContainer.activeSelf);
			game.uiManager.BtnClicked_StartGame();

			// Level 1, finished well under its three-star time (20 s) with its gem: the gem counts
			// three times, and all three stars are new (5 + 10 + 20).
			PlayBlastLevel(game, 0);
			Assert.Equal(1 * 3 + 35, GemsEarned());

			// The same level again: no star is new, so only the gem counts.
			PlayBlastLevel(game, 0);
			Assert.Equal(38 + 3, GemsEarned());
		}

		[Fact]
		public void PhantomBlastStarsComeFromTheLevelTimes()
		{
			PhantomBlastLevelManager levels = FromStart<PhantomBlastGameManager>("90132").levelManager;
			// Level 2: two stars under 60 s, three under 30 s; any finishing time earns one.
			Assert.Equal(3, levels.CaclulateStarsEarned(1, 29999));
			Assert.Equal(2, levels.CaclulateStarsEarned(1, 30000));
			Assert.Equal(2, levels.CaclulateStarsEarned(1, 59999));
			Assert.Equal(1, levels.CaclulateStarsEarned(1, 60000));
			Assert.Equal(0, levels.CaclulateStarsEarned(1, 0));
		}

		#endregion

		#region PhantomVortex

		private PVGameManager NewVortex()
		{
			return FromStart<PVGameManager>("90135");
		}

		/// <summary>
		/// The player holds the torch just behind the next phantom, on its far side from the
		/// nearest lit shaft (whose way does not pass the candy): the phantom flees from the torch into it.
		/// </summary>
		private static void CatchOnePhantom(PVGameManager inGame)
		{
			PhantomMover phantom = null;
			Assert.True(Player.RunUntil(() => (phantom = Object.FindObjectsOfType<PhantomMover>().FirstOrDefault(p => p.gameObject.activeInHierarchy)) != null, 300), "" + Player.LastException);
			int caught = inGame.gameTotalPhantoms;
			Assert.True(Player.RunUntil(() =>
			{
				if (inGame.gameTotalPhantoms > caught)
				{
					return true;
				}
				// The nearest lit shaft whose way from the phantom does not pass the candy.
				Vector3 at = phantom.transform.position, candy = inGame.candyPosition;
				System.Func<Vector3, float> candyOffTheWay = shaft => Vector3.Distance(candy, at + Vector3.ClampMagnitude(Vector3.Project(candy - at, shaft - at), Vector3.Distance(shaft, at)) * (Vector3.Dot(candy - at, shaft - at) < 0f ? 0f : 1f));
				Vector3[] lit = inGame.lights.Where(l => l != null && l.state == PhantomKiller.EState.on)
					.Select(l => l.transform.parent.position).OrderBy(l => candyOffTheWay(l) < 1.5f).ThenBy(l => Vector3.Distance(l, phantom.transform.position)).Take(1).ToArray();
				if (lit.Length == 0)
				{
					return false; // no shaft lit for the moment: the torch waits
				}
				// When even that way passes the candy, the phantom is led round the candy first: to a
				// point beside it, across that way from it.
				Vector3 to = lit[0];
				if (candyOffTheWay(to) < 1.5f)
				{
					Vector3 across = Vector3.Cross(to - at, Vector3.up).normalized;
					to = candy + across * (Vector3.Dot(candy - at, across) > 0f ? -2.5f : 2.5f);
				}
				Vector3 away = phantom.transform.position - to;
				away.y = 0f;
				Input.SetMouse(inGame.gameCamera.WorldToScreenPoint(phantom.transform.position + away.normalized * 1.2f));
				return false;
			}, 6000), "caught " + inGame.gameTotalPhantoms + ", success " + inGame.success);
		}

		[Fact]
		public void PhantomVortexPaysPerCatchWhenTheLevelsPhantomsAreCaught()
		{
			PVGameManager game = NewVortex();
			// The candy's place and the phantoms' sides come from the engine's random numbers: a fixed
			// seed plays the same round each run (with some, a phantom the torch does not lead reaches
			// the candy first).
			Random.InitState(1);
			game.uiManager.BtnClicked_titleScreenPlay();
			game.uiManager.BtnClicked_infoScreenClose();

			// Level 1: one phantom; catching it ends the level, 3 gems a catch.
			CatchOnePhantom(game);
			Player.RunSeconds(1.5f);
			Assert.True(game.success);
			Assert.Equal(3, GemsEarned());

			// Level 2: two phantoms; the level goes on after the first catch.
			game.uiManager.BtnClicked_levelCompleteNext();
			Assert.Equal(2, game.level);
			CatchOnePhantom(game);
			Player.RunSeconds(1.5f);
			Assert.Equal(3, GemsEarned());
			CatchOnePhantom(game);
			Player.RunSeconds(1.5f);
			Assert.Equal(3 + 6, GemsEarned());
			Assert.Equal(3, game.gameTotalPhantoms);
		}

		[Fact]
		public void PhantomVortexPastSixPhantomsGetsFasterAndSpawnsSoonerDownToTheMinimum()
		{
			PVGameManager game = NewVortex();
			game.PlayGame();
			for (int i = 0; i < 5; i++)
			{
				game.NextLevel();
			}
			Assert.Equal(6, game.level);
			Assert.Equal(2f, game.currentPhantomSpeed);
			for (int i = 0; i < 8; i++)
			{
				game.NextLevel();
			}
			Assert.Equal(2f + 8 * 0.2f, game.currentPhantomSpeed, 3);
			Assert.Equal(0.75f, (float)MiniGameScene.GetField(game, "_currentDelayTime"), 3);
		}

		#endregion
	}
}
