using System;
using System.Collections.Generic;
using System.Linq;
using MiniGames;
using MiniGames.ArtStudio;
using MiniGames.BestGuess;
using MiniGames.Bowling;
using MiniGames.Breakout;
using MiniGames.CarnivalDarts;
using MiniGames.ClawMachine;
using MiniGames.Cookoff;
using MiniGames.CottonCandy;
using MiniGames.HiddenImage;
using MiniGames.HorseRacePVP;
using MiniGames.LongShot;
using MiniGames.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of the single-player scoring games and the server-run games A–L that had none,
	/// launched the way the program launches them (SharedUtils.LoadMiniGame), with the objects
	/// of the game's scene filled the way the scene wires them.
	/// </summary>
	public class Games1RoundTests : MiniGameTestBase
	{
		private T Launch<T>(string inMiniGameID, Action<T> inSceneObjects = null, bool inPVP = false) where T : MiniGameBase
		{
			return NewGame<T>(inMiniGameID, g =>
			{
				if (inSceneObjects != null)
					inSceneObjects(g);
				Games3Scene.Fill(g, new Dictionary<Type, object> { { typeof(T), g } }, 4);
			}, inPVP, inLaunch: true);
		}

		#region ArtStudio

		private static Renderer Quad(string inName)
		{
			MeshRenderer quad = new GameObject(inName).AddComponent<MeshRenderer>();
			quad.material = new Material(Shader.Find("Unlit/Texture"));
			return quad;
		}

		private static Camera CanvasCamera(string inName)
		{
			Camera cam = new GameObject(inName).AddComponent<Camera>();
			cam.orthographic = true;
			cam.orthographicSize = 0.5f;
			cam.transform.position = new Vector3(0f, 0f, -10f);
			return cam;
		}

		[Fact]
		public void ArtStudioStrokeUndoesAndRedoesAndTheCanvasIsAutosavedUntilTheGameIsLeft()
		{
			PaintingGameManager game = Launch<PaintingGameManager>("90101", g =>
			{
				// The scene's settings: eight brush sizes, no default colours, an autosave every 5 s.
				SetSceneField(g, "_miniGameData", new PaintingGameData
				{
					brushPointSizes = new List<float> { 2f, 4f, 6f, 8f, 10f, 12f, 14f, 16f },
					defaultColors = new List<PaintingUI.ColorHistoryInfo>(),
					maxFreeMoveBrushCount = 8,
					autoSaveInterval = 5f,
				});
				// The canvas: its quads seen by orthographic cameras, one paint brush.
				ArtCanvas canvas = new GameObject("canvas").AddComponent<ArtCanvas>();
				canvas.canvasSize = new Vector2(64f, 48f);
				canvas.surfaceTarget = Quad("surface");
				canvas.canvasBase = Quad("base");
				canvas.canvasBase2 = Quad("base2");
				canvas.surfaceCamera = CanvasCamera("surfaceCamera");
				canvas.fullCanvasCamera = CanvasCamera("canvasCamera");
				canvas.thumbnailCamera = CanvasCamera("thumbnailCamera");
				canvas.submissionCamera = CanvasCamera("submissionCamera");
				canvas.thumbnailHeight = 24;
				canvas.submissionHeight = 48;
				canvas.strokeContainer = new GameObject("strokes").transform;
				canvas.colorPicker = new GameObject("colorPicker").AddComponent<ColorPickerUI>();
				canvas.colorPicker.onColorPicked = new ColorPickedEvent();
				canvas.colorPicker.colorSelection = new GameObject("swatch").AddComponent<UITexture>();
				canvas.colorPicker.colorSelection.mainTexture = new Texture2D(8, 8);
				canvas.brushes = new List<ArtBrush> { Prefab("brush").AddComponent<ArtBrush>() };
				canvas.onStrokeStarted = new UnityEvent();
				canvas.onStrokeFinished = new StrokeFinishedEvent();
				canvas.onStrokeFinished.AddListener(g.OnStrokeFinished);
				g.artCanvas = canvas;
				g.uiManager = new GameObject("ui").AddComponent<PaintingUI>();
				foreach (System.Reflection.FieldInfo f in typeof(PaintingUI).GetFields())
				{
					if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(g.uiManager) == null)
						f.SetValue(g.uiManager, Activator.CreateInstance(f.FieldType));
				}
			});
			string autoSave = "ArtStudioPainting_Auto_default";
			Assert.True(game.IsBlankCanvas);

			// A stroke across the middle of the canvas: the canvas is painted and unsaved.
			Vector2 middle = new Vector2(Screen.width / 2f, Screen.height / 2f);
			PaintInputInfo touch = new PaintInputInfo { touchId = 0 };
			touch.positions.Add(middle);
			game.artCanvas.OnPaintStart(touch);
			touch.positions[0] = middle + new Vector2(40f, 0f);
			game.artCanvas.OnPaintMove(touch);
			game.artCanvas.OnPaintEnd(touch);
			Assert.False(game.IsBlankCanvas);
			Assert.True(game.HasUnsavedChanages);
			Assert.True(game.uiManager.undoButton.enabled);

			// Undo takes it away; undo again brings it back.
			game.uiManager.BtnClicked_Undo();
			Assert.True(game.IsBlankCanvas);
			Assert.True(game.artCanvas.DidUndo);
			game.uiManager.BtnClicked_Undo();
			Assert.False(game.IsBlankCanvas);

			// Past the autosave interval the painting is saved with its checksum ...
			Assert.Empty(SharedUtils.Load(autoSave) ?? new byte[0]);
			Player.RunSeconds(6f);
			byte[] saved = SharedUtils.Load(autoSave);
			Assert.NotEmpty(saved);
			Assert.Equal(SharedUtils.CalculateCheckSum(saved), CoreLocalSaveManager.instance.GetString(autoSave + "_CheckSum", false));

			// ... and leaving the game the normal way removes it.
			game.ExitGame();
			Assert.Empty(SharedUtils.Load(autoSave) ?? new byte[0]);
		}

		#endregion

		#region BestGuess

		[Fact]
		public void BestGuessRightAnswerPaysTheStreakTimesTenOncePerQuestion()
		{
			// A world game: it comes up in the room once the server's join is in.
			BestGuessGameManager game = NewGame<BestGuessGameManager>("90103", g => Games3Scene.Fill(g, new Dictionary<Type, object> { { typeof(BestGuessGameManager), g } }, 4));
			game.howToPlayClosed();
			ServerSays("start");

			// A question whose answer is true (no answer text), 1 s to choose; the avatar walks
			// into the true side, and the timer's end sends the choice.
			ServerSays("tq", "1", "2568", "");
			game._triggerVolume.toggleObjects(true);
			Assert.True(game._playerAnsweredTrue);
			Player.RunSeconds(1.5f);

			// The server's answer: right, the third in a row: 3 × 10 gems.
			ServerSays("ta", "0", "3", "1", "5", "3");
			Assert.True(game._trueFX.activeSelf);
			Assert.Equal(30, game._earnedGems);
			Assert.Equal(30, GemsEarned());

			// A wrong answer pays nothing and a second answer to the same question is ignored.
			ServerSays("tq", "1", "2568", "2561");
			ServerSays("ta", "0", "0", "0", "5", "3");
			ServerSays("ta", "0", "4", "1", "5", "4");
			Assert.Equal(30, GemsEarned());
		}

		#endregion

		#region Bowling

		[Theory]
		[InlineData(0, EWinCondition.SUCCESS, 50)]
		[InlineData(1, EWinCondition.FAILURE, 15)]
		[InlineData(2, EWinCondition.TIE, 25)]
		public void BowlingServersWinnerDecidesTheRoundAndItsGems(int inWinner, EWinCondition inResult, int inGems)
		{
			// We bowl from seat 0. The how-to-play closes itself after 5 s and the match clock
			// starts then; the three frames take longer than the 15 s of an early end.
			BowlingGameManager game = Launch<BowlingGameManager>("90104", null, true);
			Player.RunSeconds(22f);

			// The server's "gameover" names the winner's seat (2: a tie); a second one pays
			// nothing more.
			ServerSays("gameover", inWinner.ToString());
			ServerSays("gameover", inWinner.ToString());
			Assert.Equal(inResult, game.winCondition);
			Assert.Equal(inGems, GemsEarned());
		}

		#endregion

		#region Breakout

		private static BreakoutBlock Block(GameObject inLevel, BreakoutData.EBoardData inType)
		{
			GameObject go = new GameObject(inType.ToString());
			go.transform.SetParent(inLevel.transform, false);
			BreakoutBlock block = go.AddComponent<BreakoutBlock>();
			block.collidableType = inType;
			block.cracks = new[] { new GameObject("crack") };
			return block;
		}

		[Fact]
		public void BreakoutClearingTheBlocksWinsScoreOver50GemsAndUnlocksTheNextLevel()
		{
			BreakoutGameManager game = Launch<BreakoutGameManager>("90105", g =>
			{
				g.allLevelsData = ScriptableObject.CreateInstance<BreakoutData_Scriptable>();
				g.allLevelsData.levels = new BreakoutData.BreakoutLevelData[3];
			});
			BreakoutGameManager.data.prizeLevels = new[] { 3 };

			// The first level's board: a red block, a two-hit block and a metal one that never
			// breaks; the ball is in play.
			GameObject level = new GameObject("level");
			game.levelManager.CurrentLevel = level;
			BreakoutBlock red = Block(level, BreakoutData.EBoardData.RED);
			BreakoutBlock grey = Block(level, BreakoutData.EBoardData.HITSx2);
			Block(level, BreakoutData.EBoardData.HITSx0);
			game.gameState = BreakoutGameManager.EgameState.gameRunning;

			// The ball hits the red block (200), then the grey one twice: the first hit cracks
			// it, the second breaks it (the second block of this life: 5 × 1).
			game.StartCoroutine(game.HitBlock(red, Vector2.zero));
			Player.Run(2);
			Assert.Equal("200", game.uiManager.lbl_score.text);
			game.StartCoroutine(game.HitBlock(grey, Vector2.zero));
			Player.Run(2);
			Assert.Equal(BreakoutData.EBoardData.HITSx1, grey.collidableType);
			game.StartCoroutine(game.HitBlock(grey, Vector2.zero));
			Player.Run(3);

			// Only metal is left: a win, 205 / 50 = 4 gems, and level 2 is open.
			Assert.Equal(BreakoutGameManager.EgameState.levelOver, game.gameState);
			Assert.Equal(4, GemsEarned());
			Assert.Equal(1, game.LevelsUnlocked);
		}

		[Fact]
		public void BreakoutLosingTheLastBallOnTheLastLifeLosesTheLevelAndStillPaysTheScore()
		{
			BreakoutGameManager game = Launch<BreakoutGameManager>("90105");
			GameObject level = new GameObject("level");
			game.levelManager.CurrentLevel = level;
			new GameObject("ball").AddComponent<BreakoutBall>().transform.SetParent(level.transform, false);
			new GameObject("paddle").AddComponent<BreakoutPaddle>().transform.SetParent(level.transform, false);
			game.gameState = BreakoutGameManager.EgameState.gameRunning;
			game.Lives = 1;
			// The failure panel counts its labels up.
			foreach (UILabel label in new[] { game.uiManager.lbl_levelResultsGems_fail, game.uiManager.lbl_levelResultsPoints_fail })
				label.gameObject.AddComponent<UI_Tick>();

			// A powerup caught (500), then the only ball falls: no lives left, the level is lost
			// and 500 / 50 = 10 gems are paid; nothing new is unlocked.
			game.powerupCaught();
			game.BallFell();
			Assert.Equal(0, game.Lives);
			Assert.Equal(BreakoutGameManager.EgameState.levelOver, game.gameState);
			Assert.Equal(10, GemsEarned());
			Assert.Equal(0, game.LevelsUnlocked);
		}

		#endregion

		#region CarnivalDarts

		[Fact]
		public void CarnivalDartsPaidPlayEndsWhenTheAmmoIsGoneAndPaysScoreOver200()
		{
			CarnivalDartsGameManager game = Launch<CarnivalDartsGameManager>("90106", g =>
			{
				// The dart prefab, and the pool the scene fills with it.
				GameObject dart = Prefab("dart");
				SetSceneField(dart.AddComponent<CarnivalDartsProjectile>(), "_trail", new GameObject("trail"));
				CarnivalDartsWeapon bow = new GameObject("weapon").AddComponent<CarnivalDartsWeapon>();
				SetSceneField(bow, "_projectilePrefab", dart.GetComponent<CarnivalDartsProjectile>());
				SetSceneField(g, "_weapon", bow);
				GameObjectPoolManager pool = new GameObject("pool").AddComponent<GameObjectPoolManager>();
				pool.objectsToPool = new[] { new GameObjectPoolManager.ObjectPool { prefab = dart, poolSize = 2 } };
				SetSceneField(g, "_objectPool", pool);
			});
			int gems = UserInfo.Me.Gems;

			// The play costs 5 gems; once paid, the how-to-play screen opens and its close starts
			// the round.
			MGUICancelConfirmGroup confirm = (MGUICancelConfirmGroup)Games3Scene.GetField(Games3Scene.GetField(game, "_uiManager"), "_group_playConfirmation");
			confirm.BtnClicked_Confirm();
			Player.Run(6);
			Assert.Equal(gems - 5, UserInfo.Me.Gems);
			MGUIGroup howToPlay = (MGUIGroup)Games3Scene.GetField(Games3Scene.GetField(game, "_uiManager"), "_group_HowToPlay");
			Assert.True(howToPlay.IsOpen);
			howToPlay.Close();

			// Three balloons popped (100 each), a letter (1000): 1300 points.
			CarnivalDartsWeapon weapon = (CarnivalDartsWeapon)Games3Scene.GetField(game, "_weapon");
			for (int i = 0; i < 3; i++)
				game.ReportPointsEarned(CarnivalDartsGameManager.data.balloonValue);
			game.ReportPointsEarned(game.GetLetterPointValue());
			Assert.Equal(1300, game.Score);

			// Every dart is fired (space) until the weapon is empty; the round ends and pays
			// 1300 / 200 = 6 gems.
			for (int i = 0; i < 40 && (weapon.CurrentAmmo > 0 || weapon.IsLoadedOrLoading); i++)
			{
				Player.RunSeconds(1.1f);
				Input.TapKey(KeyCode.Space);
				Player.Step();
			}
			Assert.Equal(0, weapon.CurrentAmmo);
			Player.RunSeconds(12f);
			Assert.Equal(6, GemsEarned() + 5);
		}

		[Fact]
		public void CarnivalDartsLetterMissedComesBackButACollectedOneIsNotOfferedAgain()
		{
			CarnivalDartsGameManager game = Launch<CarnivalDartsGameManager>("90106");

			// Letters are handed out in order; a balloon that floats away gives its letter back
			// (to the end of the list).
			Assert.Equal('P', game.GetAvailableLetter());
			game.ReportLetterSpawned('P');
			Assert.Equal('H', game.GetAvailableLetter());
			game.ReportLetterDespawned('P');
			game.ReportLetterSpawned('H');
			game.ReportLetterSpawned('A');
			game.ReportLetterSpawned('N');
			game.ReportLetterSpawned('T');
			game.ReportLetterSpawned('O');
			game.ReportLetterSpawned('M');
			Assert.Equal('P', game.GetAvailableLetter());

			// A popped letter is worth 1000 more for each one collected before it, and its
			// balloon leaving afterwards does not give it back.
			Assert.Equal(1000, game.GetLetterPointValue());
			game.ReportLetterCollected('H');
			game.ReportLetterDespawned('H');
			Assert.Equal(2000, game.GetLetterPointValue());
			game.ReportLetterSpawned('P');
			Assert.Equal('0', game.GetAvailableLetter());
		}

		#endregion

		#region ClawMachine

		[Fact]
		public void ClawMachineServerDecidesEachPaidPlayAndAWonPrizeGoesToTheInventory()
		{
			Claw3DGameManager game = Launch<Claw3DGameManager>("27649", g =>
			{
				// The crane over the prizes: the claw drops a unit below its start and holds a moment.
				g.clawDropDistY = -1f;
				g.clawDropSpeed = 10f;
				g.clawDropDelay = 0.1f;
				g.clawHoldDelay = 0.2f;
				g.crane = new GameObject("crane").transform;
				g.craneClaw = new GameObject("claw").transform;
				g.craneClaw.SetParent(g.crane, false);
				g.clawLeft = new GameObject("clawLeft").AddComponent<TweenRotation>();
				g.clawRight = new GameObject("clawRight").AddComponent<TweenRotation>();
				g.clawBaseRigidBody = new GameObject("clawBase").AddComponent<Rigidbody>();
				g.buttonBlink = Quad("button").gameObject.AddComponent<ClawButtonBlink>();
				g.resultsObj = new GameObject("results", typeof(TweenScale));
				g.randomPrizeObjects = new[] { Prefab("prize") };
				g.prizeTypes = new GameObject[0];
			});
			int gems = UserInfo.Me.Gems;

			// Play after play (25 gems each), the server's answer decides it: a loss brings the
			// pay menu back; a win gives the machine's prize (offline: the chair, the one den item
			// that is not a floor or a wall, or one of the shipped clothes).
			bool won = false;
			for (int play = 1; play <= 30 && !won; play++)
			{
				Assert.True(game.menuPopUp.activeSelf);
				game.MenuYes();
				Assert.True(Player.RunUntil(() => UserInfo.Me.Gems == gems - 25 * play, 60));
				Player.Run(2);
				game.DropCrane();
				Player.Step();
				game.OpenClawFinished();
				Assert.True(Player.RunUntil(() => game.resultsObj.activeSelf, 600));
				won = game.resultsLabelWin.activeSelf;
				game.ShowResultsTextFinished();
				Assert.Equal(won ? EWinCondition.SUCCESS : EWinCondition.FAILURE, game.winCondition);
				Assert.True(Player.RunUntil(() => game.menuPopUp.activeSelf, 60));
			}
			Assert.True(won);
			Assert.True(UserInfo.Me.User.denAccessories.Exists(d => d.def.defID == "9501") || UserInfo.Me.User.avatarAccessories.Count == 1);
		}

		#endregion

		#region Cookoff

		/// <summary>The start's managers that put an actor in the game (from its actor prefabs).</summary>
		private static void ActorManagers()
		{
			AssetBundle.assetResolver = GameStart.Prefabs.Resolve;
			GameObject managers = new GameObject("actorManagers");
			managers.AddComponent<BundleManager>();
			managers.AddComponent<AvatarManager>();
			new GameObject("UI_Actor_Canvas").AddComponent<UI_Actor_Canvas>();
		}

		private static CookoffOrder CandyBarOrder(BasicItemType inType)
		{
			CookoffBasicItemOrder order = Games3Scene.Prefab<CookoffBasicItemOrder>(inType + "Order");
			SetSceneField(order, "_itemType", inType);
			return order;
		}

		/// <summary>A candy bar from the shelf is dragged onto the customer and let go there.</summary>
		private static void Serve(CookoffGameManager inGame, CookoffCustomer inCustomer, BasicItemType inType)
		{
			GameObject bar = new GameObject(inType.ToString(), typeof(BoxCollider));
			SetSceneField(bar.AddComponent<CookoffBasicItem>(), "_itemType", inType);
			Player.Step();
			inGame.ItemProduced(bar);
			PointerEventData drag = new PointerEventData(EventSystem.current) { pointerDrag = bar, position = new Vector2(100f, 100f) };
			CookoffBasicItem item = bar.GetComponent<CookoffBasicItem>();
			item.OnBeginDrag(drag);
			item.OnDrag(drag);
			inCustomer.OnDrop(drag);
			item.OnEndDrag(drag);
		}

		[Fact]
		public void CookoffOrdersServedEarlyTipTenLateFiveAndThreeQuartersOfTheTipsMakeTwoStars()
		{
			try
			{
				CookoffGameManager game = Launch<CookoffGameManager>("90108", g =>
				{
					CookoffStageData stage = ScriptableObject.CreateInstance<CookoffStageData>();
					ActorManagers();
					new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
					new GameObject("events").AddComponent<CookoffEventManager>();
					// The first Juice Hut stage: two customers at two counter places, each wanting a
					// candy bar within 10 s.
					SetSceneField(stage, "_userVarDefID", "40108");
					stage.CustomerPositions.AddRange(new[] { Vector3.zero, Vector3.right });
					stage.TipPositions.AddRange(new[] { Vector3.zero, Vector3.right });
					for (int i = 0; i < 2; i++)
					{
						CustomerData customer = new CustomerData { SlotIndex = i };
						SetSceneField(customer, "_waitDuration", 10f);
						customer.OrderList.Add(i == 0 ? CookoffOrderItem.CandyBarAOrder : CookoffOrderItem.CandyBarBOrder);
						stage.Customers.Add(customer);
					}
					CookoffLevelData hut = new CookoffLevelData();
					hut.StageConfigurations.Add(stage);
					SetSceneField(g, "_levelObjects", new[] { new CookoffLevelData(), hut });
					CookoffOrder[] orders = new CookoffOrder[Enum.GetValues(typeof(CookoffOrderItem)).Length];
					orders[EnumListAttribute.EnumValueToIndex(CookoffOrderItem.CandyBarAOrder)] = CandyBarOrder(BasicItemType.CandyBarA);
					orders[EnumListAttribute.EnumValueToIndex(CookoffOrderItem.CandyBarBOrder)] = CandyBarOrder(BasicItemType.CandyBarB);
					SetSceneField(g, "_cookoffOrderPrefabs", orders);
					CookoffCustomer customerPrefab = Games3Scene.Prefab<CookoffCustomer>("customer");
					customerPrefab.gameObject.AddComponent<CookoffTutorialProcessor>();
					((GameObject)Games3Scene.GetField(customerPrefab, "_orderGroup")).transform.SetParent(new GameObject("bubble").transform, false);
					SetSceneField(g, "_customerPrefab", customerPrefab);
					SetSceneField(g, "_smallTipPrefab", Games3Scene.Prefab<CookoffTip>("smallTip"));
					SetSceneField(g, "_largeTipPrefab", Games3Scene.Prefab<CookoffTip>("largeTip"));
				});

				// The stage's results popup: its title names the stage, its gem count ticks up.
				game.UIManager.lbl_levelComplete_header.localizationDefID = "2552";
				game.UIManager.lbl_levelComplete_gemsThisRound.gameObject.AddComponent<UI_Tick>();

				// The Juice Hut's first stage is chosen; the goal popup's play starts it.
				game.SelectLevel(CookoffLevel.JuiceHut);
				game.SelectStage(0);
				game.UIManager.btnClicked_yourGoalPop_play();
				CookoffCustomer[] customers = null;
				Assert.True(Player.RunUntil(() => (customers = UnityEngine.Object.FindObjectsOfType<CookoffCustomer>().Where(c => c.gameObject.activeInHierarchy).ToArray()).Length == 2, 60));
				Player.RunSeconds(0.5f);
				CookoffCustomer first = customers.Single(c => c.transform.position.x < 0.5f);
				CookoffCustomer second = customers.Single(c => c != first);

				// The first is served at once: a tip of 10; the second after 7 of its 10 s: 5.
				Serve(game, first, BasicItemType.CandyBarA);
				Player.RunSeconds(7f);
				Serve(game, second, BasicItemType.CandyBarB);
				Player.RunSeconds(2f);
				CookoffTip[] tips = UnityEngine.Object.FindObjectsOfType<CookoffTip>().Where(t => t.gameObject.activeInHierarchy).ToArray();
				Assert.Equal(new[] { 5, 10 }, tips.Select(t => t.TipAmount).OrderBy(t => t).ToArray());
				foreach (CookoffTip tip in tips)
					tip.OnPointerClick(new PointerEventData(EventSystem.current));

				// Both have left: 15 of the 20 possible is 75 %, two stars; the tips are paid as gems.
				Player.RunSeconds(6f);
				Assert.Equal(2, game._rankCache["40108"]);
				Assert.Equal(15, GemsEarned());
			}
			finally
			{
				AssetBundle.assetResolver = null;
			}
		}

		#endregion

		#region CottonCandy

		[Fact]
		public void CottonCandyThreeSugarsSpunOntoTheConeAreSavedAsThePersistentEmote()
		{
			Floss[] layers = new Floss[4];
			CottonCandy_GM game = Launch<CottonCandy_GM>("90109", g =>
			{
				g.mainCam = new GameObject("cam").AddComponent<Camera>();
				g.mainCam.gameObject.AddComponent<Animator>();
				g.machineMat = new Material(Shader.Find("Unlit/Texture"));
				g.machineCenterMat = new Material(Shader.Find("Unlit/Texture"));
				g.flossMaterial = new Material(Shader.Find("Unlit/Texture"));
				g.cone = new GameObject("cone", typeof(Animator));
				g.coneCollider = g.cone.AddComponent<BoxCollider>();
				g.cone.tag = "Player";
				g.cones = new GameObject[6];
				for (int i = 0; i < 6; i++)
					g.cones[i] = Prefab("cone" + i);
				g.sugar = Prefab("sugar");
				g.sugar2 = Prefab("sugar2");
				g.sugar3 = Prefab("sugar3");
				foreach (GameObject blob in new[] { g.sugar, g.sugar2, g.sugar3 })
					blob.AddComponent<Animator>();
				g.sugarBoxes = new[] { new GameObject("box", typeof(BoxCollider)) };
				g.boxColliders = new BoxCollider[0];
				// The spun floss: four pieces, each with a top, middle and bottom layer that the
				// cone winds off in turn.
				g.floss = new GameObject("floss");
				List<GameObject> models = new List<GameObject>();
				for (int i = 0; i < layers.Length; i++)
				{
					layers[i] = new GameObject("piece" + i).AddComponent<Floss>();
					layers[i].transform.SetParent(g.floss.transform, false);
					layers[i].cc = g;
					layers[i].topFloss = new GameObject("top");
					layers[i].midFloss = new GameObject("mid");
					layers[i].bottomFloss = new GameObject("bottom");
					models.AddRange(new[] { layers[i].topFloss, layers[i].midFloss, layers[i].bottomFloss });
				}
				g.flossModels = models.ToArray();
			});

			// The heart cone is picked (style 3).
			Cones heart = new GameObject("heart").AddComponent<Cones>();
			heart.cc = game;
			heart.myConeType = ConeType.Heart;
			heart.gameObject.SendMessage("OnMouseDown");
			Assert.True(game.cones[3].activeSelf);

			// Three sugars, blue, yellow and red: each is spun (the machine's animation event), then
			// the cone passes through every piece of floss: in and out of its three layers.
			game.machineCenter.AddComponent<FlossSwitcher>().cc = game;
			foreach (SugarColor color in new[] { SugarColor.Blue, SugarColor.Yellow, SugarColor.Red })
			{
				SugarBoxes box = new GameObject(color.ToString()).AddComponent<SugarBoxes>();
				box.cc = game;
				box.mySugarColor = color;
				box.gameObject.SendMessage("OnMouseDown");
				game.machineCenter.SendMessage("ChangeFloss");
				Assert.True(game.floss.activeSelf);
				foreach (Floss piece in layers)
				{
					for (int pass = 0; pass < 3; pass++)
					{
						piece.gameObject.SendMessage("OnTriggerEnter", game.coneCollider);
						piece.gameObject.SendMessage("OnTriggerExit", game.coneCollider);
					}
				}
				Player.Step();
			}

			// Blue, yellow, red makes style 1; the candy (cone 3, style 1, the three sugars) is
			// saved as the cotton candy emote, and the game goes back to the town.
			Assert.Equal(3, game.sugarBlob);
			Assert.Equal("37896", UserInfo.Me.PendingPersistentEmoteDefId);
			int[] candy = SharedUtils.GetPersistentEmoteIndicesFromInt(int.Parse(UserInfo.Me.PendingPersistentEmoteData));
			Assert.Equal(new[] { 3, 1, 3, 5, 7 }, candy.Take(5).ToArray());
			Assert.True(Player.RunUntil(() => RoomManager.instance.CurrentLevelDef.levelType != ELevelType.MINIGAME && !LevelManager.IsLoading, 300));
		}

		#endregion

		#region HiddenImage

		private static HiddenImageSelectableObject HiddenObject(string inNameID)
		{
			// The level places each object under a wrapper that shrinks away when it is found.
			GameObject wrapper = new GameObject("wrapper");
			GameObject go = new GameObject(inNameID);
			go.transform.SetParent(wrapper.transform, false);
			HiddenImageSelectableObject o = go.AddComponent<HiddenImageSelectableObject>();
			o.displayNameID = inNameID;
			return o;
		}

		[Fact]
		public void HiddenImageRoundPaysFiveAFindTwoWhenHintedAndABonusForEachHintLeft()
		{
			HiddenImageGameManager game = Launch<HiddenImageGameManager>("90115", g =>
			{
				g.hintMask = Prefab("hintMask").AddComponent<HiddenImageHintMask>();
				g.hintMask.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
			});

			// The round's results panel counts its gem labels up.
			foreach (UILabel label in new[] { game.uiManager.lbl_xxxItemsFoundGems, game.uiManager.lbl_xHintsLeftGems, game.uiManager.lbl_totalGemsEarned })
				label.gameObject.AddComponent<UI_Tick>();

			// Round 1 of the first level: two objects to find, the clock not used.
			HiddenImageSelectableObject first = HiddenObject("2568");
			HiddenImageSelectableObject second = HiddenObject("2561");
			SetSceneField(game.levelManager, "_hiddenHISOs", new List<HiddenImageSelectableObject> { first, second });
			game.gameMode = 0;
			game.gameState = HiddenImageGameManager.EgameState.gameRunning;

			// A hint shows the first object: found with it, it pays 2 gems.
			game.BtnClicked_ShowHint();
			Assert.True(first.inHintMode);
			game.HitObject = first;
			Player.Step();
			Assert.Equal("2", game.uiManager.lbl_gems.text);

			// The second is found unaided (5 gems): the round is over and pays 2 + 5 plus 5 for
			// each of the 2 hints left = 17 gems.
			game.HitObject = second;
			Player.Step();
			Assert.Equal(HiddenImageGameManager.EgameState.roundOver, game.gameState);
			Assert.Equal(17, GemsEarned());
			Assert.Equal(1, game.gameMode);
		}

		#endregion

		#region HorseRacePVP

		[Theory]
		[InlineData(0.05f, EWinCondition.TIE, 125)]
		[InlineData(0.5f, EWinCondition.FAILURE, 100)]
		[InlineData(-1f, EWinCondition.SUCCESS, 250)]
		public void HorseRacePVPFirstOverTheLineWinsAndWithinATenthItIsATie(float inOpponentAhead, EWinCondition inResult, int inGems)
		{
			HorseRacePVPGameManager game = Launch<HorseRacePVPGameManager>("90117", null, true);

			// The two racers on the track (the boosts not all used: no perfect-round bonus).
			HorseRacePVPPlayer me = Prefab("me").AddComponent<HorseRacePVPPlayer>();
			HorseRacePVPPlayer them = Prefab("them").AddComponent<HorseRacePVPPlayer>();
			me._boostsAvailable = 3;
			SetSceneField(game, "_player", me);
			SetSceneField(game, "_opponent", them);
			SetSceneField(game, "_state", HorseRacePVPGameManager.GameState.RACING);

			// The opponent crosses the line inOpponentAhead seconds before us (or not at all).
			if (inOpponentAhead >= 0f)
			{
				game.OnPlayerFinished(them);
				Player.RunSeconds(inOpponentAhead);
			}
			game.OnPlayerFinished(me);
			Player.RunSeconds(2f);

			Assert.Equal(inResult, game.winCondition);
			Assert.Equal(inGems, GemsEarned());
		}

		#endregion

		#region LongShot

		[Fact]
		public void LongShotLaunchPaysTheDistanceRoundedUpPlusPickupsWhenTheArmadilloStops()
		{
			LongShotGameManager game = Launch<LongShotGameManager>("90120", g =>
			{
				// The armadillo (its model holds a walking and a ball form); the ground, the
				// backdrop and the camera are not part of the round.
				GameObject model = Prefab("armadillo");
				model.AddComponent<Animator>();
				new GameObject("Armadillo").transform.SetParent(model.transform, false);
				new GameObject("Armadillo_Ball").transform.SetParent(model.transform, false);
				g.player = new GameObject("player", typeof(Rigidbody2D), typeof(CircleCollider2D)).AddComponent<LongShotPlayer>();
				g.player.armadilloAsset = model;
				g.terrainSpawner = Prefab("terrain").AddComponent<LongShotTerrainSpawner>();
				g.bgParallax = Prefab("parallax").AddComponent<LongShotParallax>();
				g.gameCamera = Prefab("camera").AddComponent<LongShotCameraFollow>();
			});

			// The first press launches; the armadillo flies past x 120.2 (121 m or more, rounded up)
			// and picks up 5 gems.
			game.ScreenPressed(true);
			Assert.True(game.gameStart);
			game.player.transform.position = new Vector3(120.2f, 0f, 0f);
			game.AddGems(5);
			Player.Run(2);
			Assert.InRange(game.distance, 121f, 129f);

			// It stops: a failure round; the fun-fact page's green button pays
			// ceil(12.1..12.9) + 5 = 18 gems.
			game.GameOver(EWinCondition.FAILURE);
			LongShotUIEventHandler ui = new GameObject("ui").AddComponent<LongShotUIEventHandler>();
			Player.Step();
			ui.ButtonGreen(MiniGamePopupType.ResultSingleRoundFunFact);
			Assert.Equal(18, GemsEarned());
		}

		#endregion
	}
}
