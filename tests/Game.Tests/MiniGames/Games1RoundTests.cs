using System;
using System.Collections.Generic;
using System.Linq;
using MiniGames;
using MiniGames.ArtStudio;
using MiniGames.Bowling;
using MiniGames.Breakout;
using MiniGames.CarnivalDarts;
using MiniGames.ClawMachine;
using MiniGames.Cookoff;
using MiniGames.HiddenImage;
using MiniGames.HorseRacePVP;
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
	}
}
