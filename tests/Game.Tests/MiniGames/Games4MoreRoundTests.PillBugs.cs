using System.Linq;
using MiniGames;
using MiniGames.PillBugs;
using UnityEngine;
using Xunit;
using static Game.Tests.MiniGames.Games3Scene;

namespace Game.Tests.MiniGames
{
	public partial class Games4MoreRoundTests
	{
		/// <summary>A peg prefab: the peg with its model (an animated child the hit copies).</summary>
		private static Peg PegPrefab(string inName, Peg.EPegType inType, Peg.EPegColor inColor)
		{
			Peg peg = Prefab<Peg>(inName);
			peg.pegType = inType;
			peg.pegColor = inColor;
			peg.model = Prefab<Animator>(inName + "Model").gameObject;
			peg.gameObject.AddComponent<CircleCollider2D>();
			return peg;
		}

		/// <summary>An object of the game's scene, under its root (awake once the root is).</summary>
		private static T Under<T>(Component inRoot, string inName, bool inActive = true) where T : Component
		{
			GameObject go = new GameObject(inName);
			go.SetActive(inActive);
			go.transform.SetParent(inRoot.transform, false);
			return go.AddComponent<T>();
		}

		/// <summary>The engine's part: the flying bug touches a collider.</summary>
		private static void BugTouches(PillBug inBug, Collider2D inCollider, string inMessage)
		{
			if (inMessage == "OnTriggerEnter2D")
			{
				inBug.gameObject.SendMessage(inMessage, inCollider);
			}
			else
			{
				inBug.gameObject.SendMessage(inMessage, new Collision2D(inCollider, inBug.GetComponent<Collider2D>(), Vector2.zero));
			}
		}

		[Fact]
		public void PillBugsClearingTheBluePegsWinsAndPaysScorePlusBugsLeftTimesTheChartFactor()
		{
			PillBugsGameManager game = NewGame<PillBugsGameManager>("90136", g =>
			{
				// Level 1-1: one row of four peg cells; 5 pegs on easy make 2 blue pegs (the
				// other two cells become multi pegs); 6 bugs.
				// The board sits above the bug's flight in the frames the test runs: the test tells of its hits.
				PillBugsData.GameData level = new PillBugsData.GameData { level = "1-1", pegs = 5, easy = 6, boardOffset = 5f };
				level.gameboardInfo = new[] { new PillBugsData.GameboardInfo { value = new[] { 2, 2, 2, 2 }, order = new int[4] } };
				g.pillBugsData = ScriptableObject.CreateInstance<PillBugsData_Scriptable>();
				g.pillBugsData.gamedata.Add(level);
				g.gameGrid = new GameObject("grid", typeof(UIGrid)).transform;
				GameObject row = new GameObject("row", typeof(UIGrid));
				row.transform.SetParent(g.gameGrid, false);
				for (int i = 0; i < 4; i++)
				{
					new GameObject("cell" + i).transform.SetParent(row.transform, false);
				}
				g.pegBlue = PegPrefab("pegBlue", Peg.EPegType.PEG, Peg.EPegColor.BLUE);
				g.pegMulti = PegPrefab("pegMulti", Peg.EPegType.MULTI, Peg.EPegColor.NOTAPPLICABLE);
				g.pegFree = PegPrefab("pegFree", Peg.EPegType.FREE, Peg.EPegColor.NOTAPPLICABLE);
				PillBug bug = Prefab<PillBug>("pillBug");
				bug.gameObject.AddComponent<CircleCollider2D>();
				g.pillBugPrefab = bug.gameObject.AddComponent<Rigidbody2D>();
				g.pegPurple = PegPrefab("pegPurple", Peg.EPegType.PEG, Peg.EPegColor.PURPLE);
				Transform held = Prefab<Transform>("antPrefabs");
				g.prefabAntSpawner = Under<PillBugsAntSpawner>(held, "ants");
				g.prefabAntSpawner.prefabAnt = Under<PillBugsAnt>(held, "ant");
				g.prefabAntSpawner.prefabAnt.model = Prefab<Animator>("antModel").gameObject;
				g.prefabButterfly = Prefab<PillBugsButterfly>("butterfly");
				g.prefabSpider = Prefab<PillBugsSpider>("spider");
				g.prefabLeafL = Prefab<ObstacleLeaf>("leafL");
				g.prefabLeafR = Prefab<ObstacleLeaf>("leafR");
				g.prefabFlower = Prefab<ObstacleFlower>("flower");
				// The screens (shown by the game), the launcher and the aimer.
				g.UI_DifficultySelect = Under<UI_PillBugs_DifficultySelect>(g, "difficulty", false);
				g.UI_DifficultySelect.pillBugAnimations = new[] { "walk" };
				g.UI_LevelSelect = Under<UI_PillBugs_LevelSelect>(g, "levelSelect", false);
				g.UI_HUD = Under<UI_PillBugs_HUD>(g, "hud", false);
				g.UI_Results = Under<UI_PillBugs_Results>(g, "results", false);
				g.launcher = Under<PillBugs_Launcher>(g, "launcher");
				g.launcher.animComp = g.launcher.gameObject.AddComponent<Animation>();
				g.aimer = Under<PillBugsAimer>(g, "aimer");
				g.level = Under<Transform>(g, "level").gameObject;
				g.pillBugCamera = new GameObject("camera").AddComponent<Camera>();
				g.boundB = new GameObject("boundB", typeof(BoxCollider2D));
				UICamera.currentCamera = g.pillBugCamera;
			});
			game.MiniGameInit();

			// Easy, level 1-1: the board is laid out, the instructions are closed, then ready, go.
			game.UI_DifficultySelect.BtnClicked_Easy();
			game.PlayLevel(0, 0);
			Assert.True(Player.RunUntil(() => UI_PillBugs_HUD.instance != null && (bool)GetField(UI_PillBugs_HUD.instance, "_instructionsOpen"), 300));
			UI_PillBugs_HUD.instance.CloseInstructions();
			Assert.True(Player.RunUntil(() => game.playLevel, 600));
			Peg[] blue = Object.FindObjectsOfType<Peg>().Where(p => p.pegColor == Peg.EPegColor.BLUE && p.gameObject.activeInHierarchy).ToArray();
			Assert.Equal(2, blue.Length);

			// Space fires a bug; it bounces off both blue pegs (100, then 200 with the
			// multiplier) and falls out at the bottom.
			Input.TapKey(KeyCode.Space);
			Player.Run(2);
			PillBug flying = Assert.Single(game.activePillBugs);
			Assert.Equal(5, game.pillBugs);
			BugTouches(flying, blue[0].GetComponent<Collider2D>(), "OnCollisionEnter2D");
			BugTouches(flying, blue[1].GetComponent<Collider2D>(), "OnCollisionEnter2D");
			Player.Run(4);
			Assert.Equal(300, game.score);
			BugTouches(flying, game.boundB.GetComponent<Collider2D>(), "OnTriggerEnter2D");
			Player.Run(3);

			// No blue peg is left: the level is won; the fun fact's green button shows the
			// results, which pay (5 bugs × 100 + 300) × 0.01 = 8 gems.
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.Empty(GemsSent());
			new GameObject("popupActions").AddComponent<UI_PillbugsPopupActions>();
			Player.Step();
			Object.FindObjectOfType<UI_PillbugsPopupActions>().ButtonGreen(MiniGamePopupType.ResultSingleRoundFunFact);
			Assert.Equal(new[] { 8 }, GemsSent());
			// The next level is unlocked.
			Assert.True(MiniGameUserData.PillBugs.IsLevelUnLocked(0));
		}
	}
}
