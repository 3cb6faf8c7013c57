using System;
using System.Linq;
using Game.Tests.Screens;
using MiniGames;
using MiniGames.SkeeBall;
using MiniGames.SmoothieMachine;
using MiniGames.Sorting;
using MiniGames.TouchPool;
using MiniGames.UI;
using MiniGames.WhackAPhantom;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of the minigames S–Z and the treasure hunt as the program plays them: started as the
	/// start starts it (offline, in the hub), the game launched the way the program launches it
	/// (SharedUtils.LoadMiniGame: the join, then the game's level, whose objects come from the
	/// start's scene loader, Start/Scenes.MiniGames.StoZ.cs), the player's input and the engine's
	/// physics fed, the result read from the game, the server's gems and the world it goes back to.
	/// </summary>
	public partial class RoundsStoZTests : MiniGameTestBase
	{
		public RoundsStoZTests()
		{
			Boot();
		}

		public override void Dispose()
		{
			Input.Reset();
			base.Dispose();
		}

		private static bool BackInTheHub()
		{
			return Player.RunUntil(() => SingletonManagerBase<RoomManager>.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading && !LevelManager.IsLoading, 600);
		}

		private static Vector3 Screen(Camera inCamera, Vector3 inWorld)
		{
			Vector3 p = inCamera.WorldToScreenPoint(inWorld);
			return new Vector3(p.x, p.y, 0f);
		}

		private static void Tap(Vector3 inScreen, int inFingers = 1)
		{
			Input.SetTouches(Enumerable.Range(0, inFingers).Select(f => new Touch(f, new Vector2(inScreen.x, inScreen.y), TouchPhase.Began)).ToArray());
			Player.Step();
			Input.SetTouches();
		}

		#region WhackAPhantom

		[Fact]
		public void WhackAPhantomScoresRisingHitsGoldMultipliesRedResetsAndPaysTickets()
		{
			WhackAPhantom_GameManager game = FromStart<WhackAPhantom_GameManager>("90156", inSettleFrames: 10);
			WhackAPhantom_UIManager ui = game.uiManager;
			Assert.True(ui.pop_playAgain.activeSelf);

			// Yes to "play?": the round costs 5 gems, paid to the server; the how-to-play popup
			// closes and the round runs.
			int gems = UserInfo.Me.Gems;
			ui.btnClicked_playAgain_yes();
			Assert.True(Player.RunUntil(() => UserInfo.Me.Gems == gems - 5 && ui.pop_howToPlay.activeSelf, 120));
			ui.btnClicked_closeHowToPlay();
			Assert.True(Player.RunUntil(() => game.gameState == WhackAPhantom_GameManager.EgameState.gameRunning, 60));

			// The level's phantoms come one a second: black ones in holes 0 to 3, a gold one, two
			// black, a red one, a black one. Each is whacked as it comes up: 10, 20, 30, 40, gold
			// 50 x2, 60 x2, 70 x2, red (nothing, back to 10 x1), 10. The gold one is hit with two
			// fingers at once: a hole scores once.
			int[] holes = { 0, 1, 2, 3, 4, 5, 6, 4, 8 };
			for (int i = 0; i < holes.Length; i++)
			{
				WhackAPhantom_Hole hole = game.holes[holes[i]];
				Assert.True(Player.RunUntil(() => hole.mole.canBeHit, 120));
				Tap(Screen(game.gameCamera, hole.transform.position), i == 4 ? 2 : 1);
				Player.Run(2);
				Assert.False(hole.mole.canBeHit);
			}
			Assert.Equal("470", ui.lbl_mainHUD_score.text);

			// Time up: the results show, and 470 x 0.004 = 1 ticket is paid as gems by the server.
			Assert.True(Player.RunUntil(() => ui._group_results.IsOpen, 3000));
			Assert.Equal(WhackAPhantom_GameManager.EgameState.results, game.gameState);
			Assert.Equal("Great Job!", ui.lbl_resultsPop_header.text);
			Assert.True(Player.RunUntil(() => UserInfo.Me.Gems == gems - 5 + 1, 120));
			Assert.Equal(470, MiniGameUserData.WhackAPhantom.GetHighScore());

			// The results close to "play again?"; no goes back to the world.
			ui._group_results.Close();
			Assert.True(Player.RunUntil(() => ui.pop_playAgain.activeSelf, 60));
			ui.btnClicked_playAgain_no();
			Assert.True(BackInTheHub());
		}

		#endregion

		#region SmoothieMachine

		/// <summary>
		/// The mouse held on the cup's row, frame by frame: the cup goes under the next fruit coming
		/// down to it when that is an inFruit, else to the far side, until an inFruit falls in.
		/// </summary>
		private static void CatchWithTheCup(SMGameManager inGame, string inFruit)
		{
			GameObject aimed = null;
			for (int frames = 0; frames < 3000; frames++)
			{
				if (aimed != null && !aimed.activeSelf)
					aimed = null;
				SMFruit next = UnityEngine.Object.FindObjectsOfType<SMFruit>().Where(f => f.transform.position.y > -3.2f).OrderBy(f => f.transform.position.y).FirstOrDefault();
				float x = inGame.smoothieCup.transform.position.x;
				if (next != null && next.transform.position.y < 1.5f)
				{
					float at = next.transform.position.x;
					bool wanted = next.name.StartsWith(inFruit, StringComparison.Ordinal);
					aimed = wanted ? next.gameObject : aimed;
					x = wanted ? at : at < 0f ? 1.5f : -1.5f;
				}
				Input.SetMouse(Screen(inGame.cam, new Vector3(x, inGame.smoothieCup.transform.position.y, 0f)), 0, true);
				Player.Step();
				if (aimed is object && aimed == null)
					return;
			}
			Assert.Fail("no " + inFruit + " caught");
		}

		[Fact]
		public void SmoothieMachineFiveCaughtFruitsOfTheFlavourMakeTheEmoteAWrongOneTakesALayer()
		{
			SMGameManager game = FromStart<SMGameManager>("90152", inSettleFrames: 10);

			// The flavour popup comes up; the player picks grape.
			Assert.True(Player.RunUntil(() => game.uiManager.popup_pickAFlavor.activeSelf, 120));
			game.uiManager.onPickGrape();
			Assert.True(Player.RunUntil(() => game.uiManager.popup_fillYourCupWith.activeSelf, 200));
			Assert.True(Player.RunUntil(() => !game.uiManager.popup_fillYourCupWith.activeSelf, 400));

			// The cup follows the held mouse (within the machine's width).
			Input.SetMouse(new Vector3(1800f, 300f, 0f), 0, true);
			Player.Run(2);
			Assert.Equal(1.5f, game.smoothieCup.transform.position.x, 3);
			Input.SetMouse(new Vector3(1800f, 300f, 0f), 0, false);

			// The machine drops fruits; the player holds the cup under those it wants and away from
			// the others (the engine reports what falls into it): two grapes fill two layers, an
			// orange spills one, then four grapes fill the cup.
			Transform layers = game.smoothieCup.transform.Find("Smoothie");
			foreach (string fruit in new[] { "SM_Grape", "SM_Grape", "SM_Orange" })
				CatchWithTheCup(game, fruit);
			Assert.True(layers.Find("Smoothie_01").gameObject.activeSelf);
			Assert.False(layers.Find("Smoothie_02").gameObject.activeSelf);
			for (int i = 0; i < 3; i++)
				CatchWithTheCup(game, "SM_Grape");
			Assert.False(game._gameFinished);
			CatchWithTheCup(game, "SM_Grape");
			Assert.True(game._gameFinished);
			Input.SetMouse(Vector3.zero, 0, false);

			// The reward: grape's persistent emote, kept for the next world visit; then the game
			// goes back to the world, where the avatar wears it (the offline server's room chat).
			Assert.True(Player.RunUntil(() => UserInfo.Me.PendingPersistentEmoteDefId == "21810", 200));
			string grape = SharedUtils.GetIntFromPersistentEmoteIndices(new[] { (int)SMGameManager.SMFlavor.SMFlavor_Grape }).ToString();
			Assert.Equal(grape, UserInfo.Me.PendingPersistentEmoteData);
			Assert.True(BackInTheHub());
			Assert.True(Player.RunUntil(() => Avatar_Local.instance != null && Avatar_Local.instance.info.persistentEmote != null, 120));
			Assert.Equal("21810", Avatar_Local.instance.info.persistentEmote.defID);
			Assert.Equal(grape, Avatar_Local.instance.info.persistentEmoteData);
		}

		#endregion

		#region Sorting

		[Fact]
		public void SortingPaysMatchesAndHeartsLeftPerWaveAndThreeMissesEndIt()
		{
			SortingGameManager game = FromStart<SortingGameManager>("90153", inSettleFrames: 10);
			SortingUIManager ui = game.uiManager;
			SortingReceptacle[] bins = game.GetComponentsInChildren<SortingReceptacle>();
			Func<SortingItemType, SortingReceptacle> bin = type => bins.First(b => b.receivingType == type);
			SortingReceptacle incinerator = bin(SortingItemType.Generic_1);
			int gems = UserInfo.Me.Gems;

			// The item on top of the belt's pile is picked up with the mouse, dragged over the bins
			// and down into the one the player chooses for it (the engine reports it), then let go.
			Func<Func<SortingItem, SortingReceptacle>, SortingItem> sort = choose =>
			{
				SortingItem onBelt = null;
				Assert.True(Player.RunUntil(() => (onBelt = game.sortingItemParent.GetComponentsInChildren<SortingItem>().FirstOrDefault()) != null, 400));
				Vector3 at = Screen(game.gameCamera, onBelt.transform.position);
				Input.SetMouse(at, 0, true);
				Player.Step();
				SortingItem item = game.sortingItemParent.GetComponentsInChildren<SortingItem>().Single(i => i.pickedUp);
				SortingReceptacle into = choose(item);
				// The finger moves on the held items' plane (z -4): above the bin, then into it.
				foreach (float y in new[] { 0f, into.transform.position.y })
				{
					Vector3 to = new Vector3(into.transform.position.x, y, -4f);
					at = Screen(game.gameCamera, to);
					Input.SetMouse(at, 0, true);
					Player.RunUntil(() => !item.gameObject.activeSelf || Vector2.Distance(item.transform.position, to) < 0.3f, 300);
				}
				Input.SetMouse(at, 0, false);
				Player.Step();
				Assert.False(item.gameObject.activeSelf);
				return item;
			};
			Func<SortingItem, SortingReceptacle> rightBin = item => item.sortingType >= SortingItemType.Generic_1 ? incinerator : bin(item.sortingType);
			Func<SortingItem, SortingReceptacle> wrongBin = item => item.sortingType == SortingItemType.A ? bin(SortingItemType.B) : bin(SortingItemType.A);
			Func<SortingItem, bool> good = item => item.sortingType < SortingItemType.Generic_1;

			// The how-to-play screen closes: the belt brings items. Wave 1: one item in a wrong
			// bin, then five good items sorted right (phantoms go to the incinerator and count
			// nothing): 5 matches x 1 gem + 2 hearts left x 5 gems.
			ui.BtnClicked_HowToPlayClose();
			sort(wrongBin);
			for (int matches = 0; matches < 5;)
				matches += good(sort(rightBin)) ? 1 : 0;
			Assert.True(Player.RunUntil(() => ui.waveResultsScreen.activeSelf, 400));
			Assert.Equal("2", ui.heartCountLabel.text);
			Assert.True(Player.RunUntil(() => UserInfo.Me.Gems == gems + 15, 120));

			// Wave 2: three good items burnt are three misses: the game ends, paying the wave's
			// matches (none), and its end screen shows the round's gems.
			ui.BtnClicked_NextWave();
			Assert.True(Player.RunUntil(() => game.spawners[0].enabled, 400));
			for (int misses = 0; misses < 3;)
				misses += good(sort(item => good(item) ? incinerator : rightBin(item))) ? 1 : 0;
			Assert.True(Player.RunUntil(() => ui.endGameScreen.activeSelf, 400));
			Assert.False(game.spawners[0].enabled);
			Assert.Equal(15f, ui.overallGemsTicker.m_max);
			Assert.Equal(gems + 15, UserInfo.Me.Gems);
			ui.BtnClicked_Close();
			Assert.True(BackInTheHub());
		}

		#endregion

		#region TouchPool

		/// <summary>
		/// The mouse held on the creature (following it) until it is logged; as a player does, it
		/// goes onto the creature once no other swims beside it (another one under the finger could
		/// be logged first), and waits on open water meanwhile.
		/// </summary>
		private static void HoldOn(TouchPoolGame inGame, Creature inCreature)
		{
			bool onIt = false;
			int putDown = 0;
			for (int frames = 0; inCreature != null && frames < 3600; frames++)
			{
				// Not logged after four seconds on it (the finger came down on a button, or the
				// creature fled): the finger tries again.
				onIt = onIt && frames - putDown < 240;
				Vector3[] others = inGame.creatureManager.GetComponentsInChildren<Creature>().Where(c => c != inCreature).Select(c => c.transform.position).ToArray();
				Func<Vector3, float> room = at => others.Select(c => Vector3.Distance(c, at)).DefaultIfEmpty(99f).Min();
				if (!onIt && room(inCreature.transform.position) > 2f)
				{
					// The finger is lifted off the open water (it may have come down on the game's
					// buttons, which take no touch) and put down on the creature.
					onIt = true;
					putDown = frames;
					Input.SetMouse(Screen(inGame.gameCamera, inCreature.transform.position), 0, false);
					Player.Step();
				}
				Vector3 to = inCreature.transform.position;
				if (!onIt)
				{
					Vector3[] water = Enumerable.Range(0, 77).Select(i => new Vector3(i % 11 - 5f, 0f, i / 11 - 3f)).ToArray();
					to = water.OrderByDescending(w => Mathf.Min(room(w), Vector3.Distance(w, inCreature.transform.position))).First();
				}
				// Another creature the touch crossed may be logged first: its fact pauses the game until closed.
				if (inGame.uiManager.pop_FunFact.activeSelf && inGame.IsPaused())
					inGame.uiManager.BtnClicked_CloseFunFact();
				Input.SetMouse(Screen(inGame.gameCamera, to), 0, true);
				Player.Step();
			}
			Assert.True(inCreature == null);
		}

		[Fact]
		public void TouchPoolLoggedCreatureSpillsGemsTouchedGemsArePaidInBatchesOf100()
		{
			TouchPoolGame game = FromStart<TouchPoolGame>("90154", inSettleFrames: 10);
			game.uiManager.BtnClicked_CloseHowToPlay();
			int gems = UserInfo.Me.Gems;

			// A touch held on a ray long enough logs it: it spills 5 to 15 gems, counts, and a new
			// ray comes.
			Creature ray = game.creatureManager.GetComponentsInChildren<Creature>().First(c => c.creatureType == CreatureType.Ray);
			int rayId = ray.creatureID;
			HoldOn(game, ray);
			int spilled = game.gemContainer.GetComponentsInChildren<FloatingGem>().Length;
			Assert.InRange(spilled, 5, 15);
			Assert.Equal(1, game.GetCreatureCount(CreatureType.Ray));
			Assert.True(game.GetCreatureCaptured(CreatureType.Ray, rayId));
			Assert.Contains(game.creatureManager.GetComponentsInChildren<Creature>(), c => c.creatureType == CreatureType.Ray);

			// A creature logged for the first time shows its fact (the game waits meanwhile).
			Assert.True(Player.RunUntil(() => game.uiManager.pop_FunFact.activeSelf, 120));
			Assert.True(game.IsPaused());
			string[] facts = { "Hermit crabs", "Horseshoe crabs", "Rays", "Sea slugs", "A sea star", "Sea urchins" };
			Assert.Contains(facts, f => game.uiManager.funfactUI.factDescription.text.StartsWith(f));
			game.uiManager.BtnClicked_CloseFunFact();
			Assert.False(game.IsPaused());

			// The touch goes after the rising gems: each it touches is collected.
			CollectTheRisingGems(game);
			Assert.True(game.GemsEarned > 0);
			Assert.Equal(game.GemsEarned.ToString(), game.uiManager.lbl_numGems.text);

			// The player holds on one creature after another (logging any it crosses too) and goes
			// after their gems: the server is paid once 100 are earned, not before; the rest on leaving.
			for (int logs = 0; game.GemsEarned < 100 && logs < 40; logs++)
			{
				Player.Run(5);
				Assert.Equal(gems, UserInfo.Me.Gems);
				Creature next = game.creatureManager.GetComponentsInChildren<Creature>().First();
				for (int frames = 0; next != null && frames < 1800; frames++)
				{
					if (game.uiManager.pop_FunFact.activeSelf && game.IsPaused())
						game.uiManager.BtnClicked_CloseFunFact();
					Input.SetMouse(Screen(game.gameCamera, next.transform.position), 0, true);
					Player.Step();
				}
				CollectTheRisingGems(game);
			}
			Assert.True(Player.RunUntil(() => UserInfo.Me.Gems == gems + 100, 120));
			int earned = game.GemsEarned;
			game.uiManager.BtnClicked_ExitGame();
			Assert.True(Player.RunUntil(() => UserInfo.Me.Gems == gems + earned, 120));
			game.uiManager.BtnClicked_QuitGameConfirmation_Yes();
			Assert.True(BackInTheHub());
		}

		[Fact]
		public void TouchPoolFromTheOfflineMenusGamesTabPlaysOnTheOfflineAccountAndGoesBackToTheLoginMenu()
		{
			// Logged out from the settings, the login menu's offline menu, its Games tab: the game's tile.
			int gems = UserInfo.Me.Gems;
			UI_HUD.instance.BtnClicked_Settings();
			ScreenWorld.WaitOpen<UI_Settings>("UI_Window_Settings").BtnClicked_LogOut();
			ScreenWorld.Click(ScreenWorld.WaitOpen<FENSANOR.NGUI.UIPopup>("UI_Popup_YesNo"), "btn_yes");
			UI_Window_Account_Login login = null;
			Func<bool> atTheLoginMenu = () => (login = AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login)) != null && login.IsOpen && !CoreLoadingManager.IsLoading;
			Assert.True(Player.RunUntil(atTheLoginMenu, 3000));
			login.BtnClicked_OfflineMode();
			UI_Window_OfflineMode menu = ScreenWorld.WaitOpen<UI_Window_OfflineMode>("UI_Window_OfflineMode");
			menu.BtnClicked_Games();
			int row = MiniGameChartData.instance.defList.FindIndex(d => d.defID == "90154");
			Assert.True(Player.RunUntil(() => menu.grid.transform.childCount > row, 60));
			UI_Btn_OfflineModeItem tile = menu.grid.transform.GetChild(row).GetComponent<UI_Btn_OfflineModeItem>();
			Assert.Equal(new[] { "Games", "Touch Pool" }, new[] { menu.labelCurrentMenu.text, tile.label.text });
			tile.BtnClicked();

			// Nobody had logged in: the game's level logs into the offline server first, and the game
			// starts on its local account and avatar (the one a game's emote is put on).
			TouchPoolGame game = null;
			Assert.True(Player.RunUntil(() => (game = MiniGameBase.baseInstance as TouchPoolGame) != null && game.uiManager.pop_howToPlay.activeSelf && !LevelManager.IsLoading, 600));
			Assert.True(NetworkManager.IsFakeServerMode);
			Assert.Equal(gems, UserInfo.Me.User.Gems);
			Assert.NotNull(UserInfo.Me.User.CurrentAvInfo);
			game.uiManager.BtnClicked_CloseHowToPlay();

			// A creature held on until it is logged, its gems touched; the exit pays them (the level
			// joined the game) and asks to quit (no member check offline); yes goes back to the login
			// level and its menu.
			HoldOn(game, game.creatureManager.GetComponentsInChildren<Creature>().First());
			CollectTheRisingGems(game);
			int earned = game.GemsEarned;
			Assert.True(earned > 0);
			game.uiManager.BtnClicked_ExitGame();
			Assert.Equal(earned.ToString(), game.uiManager.lbl_quitGameConfirmation_totalGemsEarned.text);
			game.uiManager.BtnClicked_QuitGameConfirmation_Yes();
			Assert.True(Player.RunUntil(() => atTheLoginMenu() && RoomManager.instance.CurrentLevelID == "1470", 600));
			Assert.Null(Player.LastException);

			// The offline account kept them: logged in offline, the hub shows them.
			login.BtnClicked_Skip();
			Assert.True(BackInTheHub());
			Assert.Equal(gems + earned, UserInfo.Me.Gems);
		}

		/// <summary>The touch goes after the rising gems until none is left (a fact that comes up is closed).</summary>
		private static void CollectTheRisingGems(TouchPoolGame inGame)
		{
			FloatingGem[] rising;
			for (int frames = 0; (rising = inGame.gemContainer.GetComponentsInChildren<FloatingGem>()).Length > 0 && frames < 600; frames++)
			{
				if (inGame.uiManager.pop_FunFact.activeSelf && inGame.IsPaused())
					inGame.uiManager.BtnClicked_CloseFunFact();
				Input.SetMouse(Screen(inGame.gameCamera, rising[0].transform.position), 0, true);
				Player.Step();
			}
			Input.SetMouse(Vector3.zero, 0, false);
			Player.Step();
		}

		#endregion

		#region SkeeBall

		[Fact]
		public void SkeeBallScoresRingTimesMultiplierTheLitRingRaisesItAndTicketsArePaid()
		{
			SkeeBall_GameManager game = FromStart<SkeeBall_GameManager>("90151", inSettleFrames: 10);
			SkeeBall_UIManager ui = game.uiManager;
			int gems = UserInfo.Me.Gems;
			ui.btnClicked_playAgain_yes();
			Assert.True(Player.RunUntil(() => ui.pop_howToPlay.activeSelf, 60));
			ui.btnClicked_closeHowToPlay();
			Assert.True(Player.RunUntil(() => game.gameState == SkeeBall_GameManager.EgameState.gameRunning, 60));
			Assert.True(Player.RunUntil(() => UserInfo.Me.Gems == gems - 5, 60));
			SkeeBall_GameBall ball = UnityEngine.Object.FindObjectOfType<SkeeBall_GameBall>();
			Collider[] rings = { game.triggerPoints25, game.triggerPoints50, game.triggerPoints100, game.triggerPoints250center, game.triggerPoints250left, game.triggerPoints250right, game.triggerPoints300 };
			int[] values = { 25, 50, 100, 250, 250, 250, 300 };

			// Each ball: a tap stops the aim when it points at the ring, a second one the charge;
			// the ball rolls, jumps and flies into the ring (the engine reports it). Ball 1 goes
			// into the lit ring, which raises the multiplier (to 2) before its points count; the
			// others into the 25 ring (or the 50 when the 25 is lit). The lit ring moves on after
			// each ball, never staying.
			int score = 0, multiplier = 1;
			for (int b = 0; b < game.totalBalls; b++)
			{
				int lit = Array.FindIndex(game.ringHiLights, r => r.activeSelf);
				int ring = b == 0 ? lit : lit == 0 ? 1 : 0;
				Vector3 target = rings[ring].transform.position - game.launcher.transform.position;
				float aim = Mathf.Atan2(target.x, target.z) * Mathf.Rad2Deg;
				Assert.True(Player.RunUntil(() => Mathf.Abs(Mathf.DeltaAngle(game.launcher.transform.localEulerAngles.y, aim)) < 1f, 600));
				Tap(Vector3.zero);
				Player.Step();
				// The charge climbs from 0 even though a frame's step (35 a second) is below 1.
				Assert.True(game.launcher.chargeAmmount > 0f);
				Tap(Vector3.zero);
				Assert.Equal(SkeeBall_GameBall.EBallState.Launched, ball.ballState);
				multiplier += ring == lit ? 1 : 0;
				score += values[ring] * multiplier;
				Assert.True(Player.RunUntil(() => ui.lbl_mainHUD_score.text != (score - values[ring] * multiplier).ToString(), 900));
				Assert.Equal(score.ToString(), ui.lbl_mainHUD_score.text);
				Assert.Equal(multiplier.ToString(), ui.lbl_mainHUD_multiplyer.text);
				if (b < game.totalBalls - 1)
					Assert.NotEqual(lit, Array.FindIndex(game.ringHiLights, r => r.activeSelf));
			}

			// The last ball ends the round: tickets = score x 0.004, paid as gems; the results
			// show, then "play again?", and no goes back to the world.
			Assert.Equal(SkeeBall_GameManager.EgameState.results, game.gameState);
			Assert.True(Player.RunUntil(() => UserInfo.Me.Gems == gems - 5 + (int)(score * 0.004f), 120));
			Assert.Equal(score, MiniGameUserData.SkeeBall.GetHighScore());
			Assert.True(Player.RunUntil(() => ui._group_results.IsOpen, 60));
			ui._group_results.Close();
			Assert.True(Player.RunUntil(() => ui.pop_playAgain.activeSelf, 60));
			ui.btnClicked_playAgain_no();
			Assert.True(BackInTheHub());
		}

		#endregion
	}
}
