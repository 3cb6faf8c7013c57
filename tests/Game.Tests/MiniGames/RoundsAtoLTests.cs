using System;
using System.Linq;
using Game.Tests.Screens;
using MiniGames;
using MiniGames.UI;
using MiniGames.ArtStudio;
using MiniGames.BestGuess;
using MiniGames.Breakout;
using MiniGames.CarnivalDarts;
using MiniGames.ClawMachine;
using MiniGames.Cookoff;
using MiniGames.CottonCandy;
using MiniGames.DogJump;
using MiniGames.HiddenImage;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of the games ArtStudio to DogJump and HiddenImage as the program plays them: launched with
	/// SharedUtils.LoadMiniGame (a games list tile's call), the level made by the start's scene
	/// loader, the game fed the input it reads, to its result and back to the world.
	/// </summary>
	public class RoundsAtoLTests : MiniGameTestBase
	{
		/// <summary>The mouse pressed at one point and let go at another, a few frames apart.</summary>
		private static void Swipe(Vector2 inFrom, Vector2 inTo)
		{
			Input.SetMouse(inFrom, 0, true);
			Player.Run(3);
			Input.SetMouse(inTo, 0, false);
			Player.Run(3);
		}

		/// <summary>
		/// The back button pressed until the game asks to quit (the login's popups close first),
		/// answered yes: the game's level is left for the town.
		/// </summary>
		private static void QuitToTheWorld()
		{
			FENSANOR.NGUI.UIPopup popup = null;
			for (int i = 0; i < 6 && (popup = UnityEngine.Object.FindObjectOfType<FENSANOR.NGUI.UIPopup>()) == null; i++)
			{
				Input.TapKey(KeyCode.Escape);
				Player.Run(3);
			}
			Assert.NotNull(popup);
			UICamera.Click(Array.Find(popup.GetComponentsInChildren<Transform>(true), t => t.name == "btn_yes").gameObject);
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelDef.levelType != ELevelType.MINIGAME && !LevelManager.IsLoading, 600));
		}

		[Fact]
		public void ArtStudioAMouseStrokePaintsUndoTakesItBackAndTheSaveBeforeLeavingKeepsThePainting()
		{
			PaintingGameManager game = FromStart<PaintingGameManager>("90101");
			Assert.True(game.IsBlankCanvas);

			// A stroke with the mouse (held past the wait for a second finger): the canvas is
			// painted and unsaved; undo takes it away, undo again brings it back.
			Input.SetMouse(new Vector2(400f, 300f), 0, true);
			Player.RunSeconds(0.5f);
			Input.SetMouse(new Vector2(500f, 310f));
			Player.Run(3);
			Input.SetMouse(new Vector2(500f, 310f), 0, false);
			Player.Run(3);
			Assert.False(game.IsBlankCanvas);
			Assert.True(game.HasUnsavedChanages);
			game.uiManager.BtnClicked_Undo();
			Assert.True(game.IsBlankCanvas);
			game.uiManager.BtnClicked_Undo();
			Assert.False(game.IsBlankCanvas);

			// Leaving asks to save first: yes, into the first slot; once saved the game is left.
			game.uiManager.BtnClicked_Exit();
			game.uiManager.BtnClicked_PopupYes();
			PaintingSaveLoadScreen saves = game.uiManager.saveLoadScreen;
			saves.BtnClicked_Thumbnail(saves.thumbnails[0]);
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelDef.levelType != ELevelType.MINIGAME && !LevelManager.IsLoading, 600));
			Assert.NotEmpty(SharedUtils.Load("ArtStudioPainting_default_0"));
		}

		[Fact]
		public void BestGuessEachRightAnswerPaysTheStreakTimesTenAndAWrongOneEndsTheStreak()
		{
			BestGuessGameManager game = FromStart<BestGuessGameManager>("90103", inClosePopups: true);
			Vector3 trueSide = game._triggerVolume.transform.position, falseSide = LevelBase.instance.defaultSpawnPoint.position;
			trueSide.y = falseSide.y;

			// The hub's first popups closed, the game launched; the how-to-play closed, the server
			// starts the quiz with a statement; the player reads it, taps the floor on its side and
			// walks there (into the true side's volume, or out of it onto the false side round the
			// spawn point) until the 10 s are up: right twice (10, then 20 gems), then wrong (the
			// streak ends).
			game.uiManager.BtnClicked_CloseHowToPlay();
			int[] paid = { 10, 30, 30 };
			for (int question = 0; question < 3; question++)
			{
				Assert.True(Player.RunUntil(() => MiniGameScene.GetField(game, "_gameState").ToString() == "GameState_ShowQuestion" && game.uiManager.lbl_question.text.Length > 0, 600));
				bool isTrue = ((string)MiniGameScene.GetField(game, "_answer")).Length == 0, walkTrue = question < 2 ? isTrue : !isTrue;
				Player.RunSeconds(1f);
				World.InteractiveTests.TapAt(walkTrue ? trueSide : falseSide);
				Player.RunSeconds(3f);
				Assert.Equal(walkTrue, game._playerAnsweredTrue);
				Assert.True(Player.RunUntil(() => MiniGameScene.GetField(game, "_gameState").ToString() == "GameState_ShowAnswer", 600));
				Player.Run(2);
				Assert.Equal(paid[question], game._earnedGems);
				Assert.Equal(question < 2 ? (isTrue ? game._trueFX : game._falseFX).activeSelf : false, game._trueFX.activeSelf || game._falseFX.activeSelf);
			}
			Assert.Equal(30, GemsEarned());

			// The quit button, confirmed: back to the town.
			game.uiManager.btnClicked_quitGameX();
			game.uiManager.btnClicked_quitConfirmationYes();
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelDef.levelType != ELevelType.MINIGAME && !LevelManager.IsLoading, 600));
		}

		[Fact]
		public void BreakoutBallFallingPastThePaddleCostsALifeAndClearingTheBlocksWinsScoreOver50Gems()
		{
			BreakoutGameManager game = FromStart<BreakoutGameManager>("90105");
			BreakoutUIManager ui = game.uiManager;

			// The title's play, then level 1 (a red block in the middle, a yellow one at the right
			// edge); its how-to-play, then 3, 2, 1, go: the ball goes up from the paddle.
			Player.RunSeconds(1f);
			ui.BtnClicked_playGame();
			ui.TitleScreenExit_tweenCompete();
			UnityEngine.Object.FindObjectOfType<BreakoutUILevelSelectButton>().BtnClicked_LevelSelected();
			Player.RunSeconds(0.5f);
			ui.BtnClicked_titleScreenInfoClose();
			Player.RunSeconds(4.5f);

			// The paddle kept at the right edge: the ball breaks the red block (200) and falls past
			// it, a life is lost; the next ball goes up from there into the yellow one, the first
			// block of that life (200): only blocks are gone, the level is won.
			Input.SetAxis("Horizontal", 1f);
			Player.RunSeconds(15f);
			Input.SetAxis("Horizontal", 0f);
			Assert.Equal(2, game.Lives);
			Assert.Equal(BreakoutGameManager.EgameState.levelOver, game.gameState);
			Assert.True(ui.pop_levelResultsWin.activeSelf);
			Assert.Equal("400", ui.lbl_score.text);
			Assert.Equal(8, GemsEarned());
			Assert.Equal(1, game.LevelsUnlocked);

			// The close button, exit: back to the town.
			ui.BtnClicked_CloseGame();
			ui.BtnClicked_QuitConfirmationExit();
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelDef.levelType != ELevelType.MINIGAME && !LevelManager.IsLoading, 600));
		}

		/// <summary>The play paid (5 gems) and the how-to-play that opens then closed: the round starts.</summary>
		private static CarnivalDartsWeapon StartDarts(CarnivalDartsGameManager inGame)
		{
			MGUICancelConfirmGroup confirm = UnityEngine.Object.FindObjectOfType<MGUICancelConfirmGroup>();
			Assert.True(confirm.IsOpen);
			confirm.BtnClicked_Confirm();
			Player.Run(6);
			MGUIGroup howToPlay = (MGUIGroup)MiniGameScene.GetField(MiniGameScene.GetField(inGame, "_uiManager"), "_group_HowToPlay");
			Assert.True(howToPlay.IsOpen);
			howToPlay.Close();
			return (CarnivalDartsWeapon)MiniGameScene.GetField(inGame, "_weapon");
		}

		/// <summary>
		/// Space pressed once the bow holds a dart and, to hit, a balloon (one of inWhich) drifts
		/// 0.8 to 1.3 on the +x side of the bow's line: the balloons drift 1 a second to -x, and the
		/// dart, flying 5 a second, crosses their row 6 ahead in about a second. To miss, once no
		/// balloon will cross its line then.
		/// </summary>
		private static void FireDart(CarnivalDartsWeapon inWeapon, bool inHit, Func<CarnivalDartsBalloonTarget, bool> inWhich = null)
		{
			Func<CarnivalDartsBalloonTarget, float> ahead = b => b.transform.position.x - inWeapon.transform.position.x;
			Func<Func<CarnivalDartsBalloonTarget, bool>, bool> any = which => UnityEngine.Object.FindObjectsOfType<CarnivalDartsBalloonTarget>().Any(b => b.IsHittable() && which(b));
			Assert.True(Player.RunUntil(() => (bool)MiniGameScene.GetField(inWeapon, "_isLoaded")
				&& (inHit ? any(b => (inWhich == null || inWhich(b)) && ahead(b) >= 0.8f && ahead(b) <= 1.3f) : !any(b => ahead(b) > -0.2f && ahead(b) < 2.3f)), 1800));
			Input.TapKey(KeyCode.Space);
			Player.Run(2);
		}

		[Fact]
		public void CarnivalDartsPaidPlayEndsWhenTheDartsAreGoneAndPaysScoreOver200()
		{
			CarnivalDartsGameManager game = FromStart<CarnivalDartsGameManager>("90106");
			int gems = UserInfo.Me.Gems;

			// The play costs 5 gems; once paid, the how-to-play screen opens and its close starts
			// the round.
			CarnivalDartsWeapon weapon = StartDarts(game);
			Assert.Equal(gems - 5, UserInfo.Me.Gems);

			// Space pressed before the first dart is loaded: nothing flies. Then two darts fired
			// (space) as a balloon drifts into their way pop it (the dart's body meets the
			// balloon's trigger): 100 points each; the other eight are fired where no balloon will
			// be and fly past.
			Input.TapKey(KeyCode.Space);
			Player.Run(2);
			Assert.Equal(10, weapon.CurrentAmmo);
			for (int dart = 0; dart < 10; dart++)
			{
				FireDart(weapon, dart < 2);
				Player.RunSeconds(1.5f);
				Assert.Equal(100 * Math.Min(dart + 1, 2), game.Score);
			}
			Assert.Equal(0, weapon.CurrentAmmo);

			// The last dart gone, the round ends: 200 / 200 = 1 gem, and the results show it.
			Player.RunSeconds(12f);
			Assert.Equal(1, UserInfo.Me.Gems - (gems - 5));
			Assert.True(((MGUIGroup)MiniGameScene.GetField(MiniGameScene.GetField(game, "_uiManager"), "_group_results")).IsOpen);
		}

		[Fact]
		public void CarnivalDartsLetterMissedComesBackButACollectedOneIsNotOfferedAgain()
		{
			CarnivalDartsGameManager game = FromStart<CarnivalDartsGameManager>("90106");
			CarnivalDartsWeapon weapon = StartDarts(game);
			Func<char, bool> shown = letter => GameObject.Find("Letter" + letter) != null;
			Func<string> available = () => new string(((System.Collections.Generic.List<char>)MiniGameScene.GetField(game, "_availableLetters")).ToArray());

			// Letters come on balloons in order, the first after 10 to 20 s of play: P. Left to
			// drift past the row's end, its balloon gives the letter back, to the end of the list.
			Assert.True(Player.RunUntil(() => shown('P'), 3000));
			Assert.Equal('H', game.GetAvailableLetter());
			Assert.True(Player.RunUntil(() => !shown('P'), 1200));
			Assert.EndsWith("P", available());

			// The next, H, popped: worth 1000 (the first collected; the next is worth 2000), and its
			// balloon leaving afterwards does not give it back.
			Assert.True(Player.RunUntil(() => shown('H'), 3000));
			FireDart(weapon, true, b => b.transform.Find("LetterH").gameObject.activeSelf);
			Player.RunSeconds(2.5f);
			Assert.Equal(1000, game.Score);
			Assert.Equal(2000, game.GetLetterPointValue());
			Assert.Equal("ANTOMP", available());
		}

		[Fact]
		public void ClawMachineServerDecidesEachPaidPlayAndAWonPrizeGoesToTheInventory()
		{
			Claw3DGameManager game = FromStart<Claw3DGameManager>("27649");
			int gems = UserInfo.Me.Gems, prizes = UserInfo.Me.User.denAccessories.Count + UserInfo.Me.User.avatarAccessories.Count;

			// Play after play (25 gems each): the crane is steered, dropped (space), and the
			// server's answer decides it; the results show and the pay menu comes back.
			bool won = false;
			for (int play = 1; play <= 40 && !won; play++)
			{
				Assert.True(game.menuPopUp.activeSelf);
				game.MenuYes();
				Assert.True(Player.RunUntil(() => UserInfo.Me.Gems == gems - 25 * play, 60));
				Input.SetAxis("Horizontal", 1f);
				Player.RunSeconds(0.3f);
				Input.SetAxis("Horizontal", 0f);
				Input.TapKey(KeyCode.Space);
				Assert.True(Player.RunUntil(() => game.resultsObj.activeSelf, 600));
				won = game.resultsLabelWin.activeSelf;
				Assert.True(Player.RunUntil(() => game.menuPopUp.activeSelf, 600));
				Assert.Equal(won ? EWinCondition.SUCCESS : EWinCondition.FAILURE, game.winCondition);
			}

			// A win gives the machine's prize (offline: a den item or one of the shipped clothes).
			Assert.True(won);
			Player.Run(6);
			Assert.Equal(prizes + 1, UserInfo.Me.User.denAccessories.Count + UserInfo.Me.User.avatarAccessories.Count);
			game.MenuNo();
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelDef.levelType != ELevelType.MINIGAME && !LevelManager.IsLoading, 600));
		}

		/// <summary>The engine's event system: a drag from one object (it may hand out the object dragged) dropped on another.</summary>
		private static void Drag(GameObject inFrom, GameObject inOnto)
		{
			PointerEventData drag = new PointerEventData(EventSystem.current) { pointerDrag = inFrom };
			ExecuteEvents.Execute(inFrom, drag, ExecuteEvents.beginDragHandler);
			ExecuteEvents.Execute(drag.pointerDrag, drag, ExecuteEvents.dragHandler);
			ExecuteEvents.Execute(inOnto, drag, ExecuteEvents.dropHandler);
			ExecuteEvents.Execute(drag.pointerDrag, drag, ExecuteEvents.endDragHandler);
		}

		[Fact]
		public void CookoffOrdersServedEarlyTipTenLateFiveAndThreeQuartersOfTheTipsMakeTwoStars()
		{
			CookoffGameManager game = FromStart<CookoffGameManager>("90108");
			CookoffUIManager ui = game.UIManager;

			// The juice hut, its first stage: its how-to-play, then its goal (two customers, 10
			// gems each at most); play starts it and the two walk up to the counter.
			ui.btnClicked_levelSelect_melvillesHut();
			Player.RunSeconds(0.5f);
			ui.btnClicked_stageSelect_selectStage(UnityEngine.Object.FindObjectOfType<CookoffUIStageSelectButton>());
			Player.RunSeconds(0.5f);
			ui.btnClicked_howToPlay_close();
			Assert.Equal("20", ui.lbl_yourGoal_gemCount.text);
			ui.btnClicked_yourGoalPop_play();
			CookoffCustomer[] customers = null;
			Assert.True(Player.RunUntil(() => (customers = UnityEngine.Object.FindObjectsOfType<CookoffCustomer>()).Length == 2 && customers.All(c => c.enabled), 120));
			CookoffCustomer first = customers.Single(c => c.transform.position.x < 0.5f);
			CookoffCustomer second = customers.Single(c => c != first);
			GameObject barsA = GameObject.Find("CandyBarAShelf"), barsB = GameObject.Find("CandyBarBShelf");

			// The first wants candy bar A: a B is refused; an A at once tips 10; the second gets
			// its B after 7 of its 10 s: 5.
			Drag(barsB, first.gameObject);
			Player.Run(2);
			Assert.True(first.enabled);
			Drag(barsA, first.gameObject);
			Player.RunSeconds(7f);
			Drag(barsB, second.gameObject);
			Player.RunSeconds(2f);
			CookoffTip[] tips = UnityEngine.Object.FindObjectsOfType<CookoffTip>();
			Assert.Equal(new[] { 5, 10 }, tips.Select(t => t.TipAmount).OrderBy(t => t).ToArray());
			foreach (CookoffTip tip in tips)
				ExecuteEvents.Execute(tip.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

			// Both have left: 15 of the 20 possible is 75 %, two stars; the tips are paid as gems.
			Player.RunSeconds(6f);
			Assert.Equal(2, game._rankCache["40108"]);
			Assert.Equal("15", ui.lbl_levelComplete_gemsThisRound.text);
			Assert.Equal(15, GemsEarned());

			// The results' menu shows the close button; pressed, no keeps it there; pressed again,
			// yes: back to the town.
			GameObject close = (GameObject)MiniGameScene.GetField(ui, "_closeButton");
			ui.btnClicked_levelComplete_toMenu();
			Assert.True(close.activeSelf);
			ui.BtnClicked_TryClose();
			ui.BtnClicked_QuitGameConfirmation_No();
			Assert.True(close.activeSelf);
			ui.BtnClicked_TryClose();
			ui.BtnClicked_QuitGameConfirmation_Yes();
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelDef.levelType != ELevelType.MINIGAME && !LevelManager.IsLoading, 600));
		}

		/// <summary>The pointer moved onto a thing of the scene, as the main camera sees it, then pressed and let go there.</summary>
		private static void Click(Component inThing)
		{
			Vector3 at = Camera.main.WorldToScreenPoint(inThing.transform.position);
			at.z = 0f;
			Input.SetMouse(at);
			Player.Step();
			Input.SetMouse(at, 0, true);
			Player.Step();
			Input.SetMouse(at, 0, false);
			Player.Step();
		}

		/// <summary>Where the main camera sees CottonCandy's machine.</summary>
		private static Vector3 Machine(CottonCandy_GM inGame)
		{
			Vector3 at = Camera.main.WorldToScreenPoint(inGame.machineCollider.transform.position);
			at.z = 0f;
			return at;
		}

		/// <summary>
		/// A cotton candy made with the mouse: the cone clicked on its stand, then for each sugar its
		/// box clicked (the machine spins the floss up) and, once the floss is spun, the pointer moved
		/// onto the machine and off it three times: each time the cone tilts down through the four
		/// pieces of floss and takes a layer of each.
		/// </summary>
		internal static void MakeCottonCandy(CottonCandy_GM inGame, ConeType inCone, params SugarColor[] inSugars)
		{
			Click(UnityEngine.Object.FindObjectsOfType<Cones>().Single(c => c.myConeType == inCone));
			foreach (SugarColor color in inSugars)
			{
				Click(UnityEngine.Object.FindObjectsOfType<SugarBoxes>().Single(b => b.mySugarColor == color));
				Assert.True(Player.RunUntil(() => inGame.floss.activeSelf, 300));
				for (int dip = 0; dip < 3; dip++)
				{
					Input.SetMouse(Machine(inGame));
					Player.Run(3);
					Input.SetMouse(new Vector3(100f, 100f, 0f));
					Player.Run(3);
				}
			}
		}

		[Fact]
		public void CottonCandyThreeSugarsSpunOntoTheConeAreKeptAsTheCottonCandyEmote()
		{
			CottonCandy_GM game = FromStart<CottonCandy_GM>("90109");
			Player.RunSeconds(1.5f);

			// The pointer on the machine before a sugar is in: the machine is off, the cone stays up.
			Input.SetMouse(Machine(game));
			Player.Run(3);
			Assert.False(game.coneCollider.enabled);

			// The heart cone (style 3), then three sugars, blue, yellow and red, each spun and
			// dipped into.
			MakeCottonCandy(game, ConeType.Heart, SugarColor.Blue, SugarColor.Yellow, SugarColor.Red);
			Assert.Equal(3, game.coneStyle);

			// Blue, yellow, red makes style 1; the candy (cone 3, style 1, the three sugars) is
			// kept as the cotton candy emote, and the game goes back to the town.
			Assert.Equal(3, game.sugarBlob);
			Assert.Equal("37896", UserInfo.Me.PendingPersistentEmoteDefId);
			int[] candy = SharedUtils.GetPersistentEmoteIndicesFromInt(int.Parse(UserInfo.Me.PendingPersistentEmoteData));
			Assert.Equal(new[] { 3, 1, 3, 5, 7 }, candy.Take(5).ToArray());
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelDef.levelType != ELevelType.MINIGAME && !LevelManager.IsLoading, 600));
		}

		[Fact]
		public void DogJumpEachPressAddsEnergyAndASwipeUpLaunchesTheDogThatFar()
		{
			FromStart<DogJumpManager>("90110");
			Transform dog = UnityEngine.Object.FindObjectOfType<DogJumpReset>().dogPrefab;

			// A sideways swipe does not launch; a second press and a swipe up do: 2 presses × 2
			// energy × 5 = 20 units along, landing 0.7 below the start.
			Swipe(new Vector2(100f, 100f), new Vector2(300f, 110f));
			Assert.Equal(Vector3.zero, dog.position);
			Swipe(new Vector2(100f, 100f), new Vector2(110f, 300f));
			// Past the middle of the jump the dog comes down from the arc's top (the start's
			// height, with no launch height) to the landing: 15 units along it is 0.35 below.
			Player.RunSeconds(15f);
			Assert.InRange(dog.position.x, 10.5f, 19.5f);
			Assert.Equal(-0.07f * (dog.position.x - 10f), dog.position.y, 3);
			Player.RunSeconds(6f);
			Assert.Equal(new Vector3(20f, -0.7f, 0f), dog.position);

			QuitToTheWorld();
		}

		/// <summary>The mouse pressed and let go on a thing of the picture, where the game's camera sees it.</summary>
		private static void ClickOn(HiddenImageGameManager inGame, Component inThing)
		{
			Vector3 point = inGame.gameCamera.WorldToScreenPoint(inThing.transform.position);
			Input.SetMouse(point, 0, true);
			Player.Run(2);
			Input.SetMouse(point, 0, false);
			// The touch ends, the input handler casts its ray, the game takes the thing hit.
			Player.Run(3);
		}

		[Fact]
		public void HiddenImageRoundPaysFiveAFindTwoWhenHintedAndABonusForEachHintLeft()
		{
			HiddenImageGameManager game = FromStart<HiddenImageGameManager>("90115");
			HiddenImageUIManager ui = game.uiManager;

			// The title's play, the first level's play; its how-to-play closed, the round's goal,
			// 3, 2, 1, go: two things to find.
			ui.BtnClicked_playGame();
			ui.BtnClicked_playLevel();
			Player.RunSeconds(0.5f);
			ui.BtnClicked_titleScreenInfoClose();
			Assert.True(Player.RunUntil(() => game.gameState == HiddenImageGameManager.EgameState.gameRunning, 1200));
			Assert.Equal("Find 2 things", ui.lbl_roundBeginDescription.text);
			HiddenImageSelectableObject first = game.levelManager.HiddenHISOs[0], second = game.levelManager.HiddenHISOs[1];
			Assert.Equal(first.displayName, ui.lbl_objective.text);

			// Another thing of the picture clicked: its name shows as a wrong click, no gems.
			HiddenImageSelectableObject other = UnityEngine.Object.FindObjectsOfType<HiddenImageSelectableObject>()
				.First(o => o.GetComponent<MeshCollider>() != null && !game.levelManager.HiddenHISOs.Contains(o));
			ClickOn(game, other);
			Assert.True(ui.obj_WrongClick.activeSelf);
			Assert.Equal(other.displayName, ui.lbl_WrongClick.text);
			Player.RunSeconds(1.5f);

			// A hint shows the first: found with it, it pays 2 gems; the next is asked for
			// (Clicks wait a second after the hint button.)
			game.BtnClicked_ShowHint();
			Player.RunSeconds(1.2f);
			ClickOn(game, first);
			Assert.Equal("2", ui.lbl_gems.text);
			Assert.True(Player.RunUntil(() => ui.lbl_objective.text == second.displayName, 600));

			// The second found unaided (5 gems): the round is over and pays 2 + 5 plus 5 for each
			// of the 2 hints left = 17 gems; the next round is the level's second.
			ClickOn(game, second);
			Assert.Equal(HiddenImageGameManager.EgameState.roundOver, game.gameState);
			Assert.True(ui.pop_roundComplete.activeSelf);
			Assert.Equal(17, GemsEarned());
			Assert.Equal(1, game.gameMode);

			// The results' menu button, the close button, exit: back to the town.
			ui.BtnClicked_gotoMenuScreen();
			Assert.True(Player.RunUntil(() => game.gameState == HiddenImageGameManager.EgameState.levelSelect, 600));
			ui.BtnClicked_CloseGame();
			ui.BtnClicked_QuitConfirmationExit();
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelDef.levelType != ELevelType.MINIGAME && !LevelManager.IsLoading, 600));
		}

		[Fact]
		public void CarnivalDartsADartStillWaitingToGoWhenTheRoundEndsIsNotTakenFromThePlayAfter()
		{
			CarnivalDartsGameManager game = FromStart<CarnivalDartsGameManager>("90106");
			CarnivalDartsWeapon weapon = StartDarts(game);
			MGUIGroup results = (MGUIGroup)MiniGameScene.GetField(MiniGameScene.GetField(game, "_uiManager"), "_group_results");

			// Nine darts pop balloons (none of ammo) and go back to the pool at once; the last
			// misses, flies to its end and waits there four seconds to go: the round ends meanwhile
			// and takes it away.
			for (int dart = 0; dart < 10; dart++)
			{
				FireDart(weapon, dart < 9, b => MiniGameScene.GetField(b, "_type").ToString() != "Ammo");
				Player.RunSeconds(1.5f);
			}
			Assert.True(Player.RunUntil(() => results.IsOpen, 1200));

			// The results closed and the next play paid at once: its darts, fired as soon as each
			// is loaded, come from the same pool (the missed one third, within those four
			// seconds). None is taken away in flight, so once all are gone the round ends again.
			results.Close();
			Player.Run(2);
			UnityEngine.Object.FindObjectOfType<MGUICancelConfirmGroup>().BtnClicked_Confirm();
			do
			{
				Assert.True(Player.RunUntil(() => (bool)MiniGameScene.GetField(weapon, "_isLoaded"), 600));
				Input.TapKey(KeyCode.Space);
				Player.Run(2);
			}
			while (weapon.CurrentAmmo > 0 || weapon.IsLoadedOrLoading);
			Assert.True(Player.RunUntil(() => results.IsOpen, 1800));
		}
	}
}
