using System.Linq;
using MiniGames;
using MiniGames.MadLibs;
using MiniGames.Marbles;
using MiniGames.Match3;
using MiniGames.MatchingCube;
using UnityEngine;
using Xunit;
using static Game.Tests.MiniGames.Games3Scene;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rounds of the games M–O through the games' own code: the server's messages go to the
	/// game's handlers, the player's input to the game's own input methods, and the rule that
	/// decides the result is checked with the gems sent.
	/// </summary>
	public class Games3RoundTests
	{
		internal static GameObject Prefab(string inName)
		{
			GameObject go = new GameObject(inName);
			go.SetActive(false);
			return go;
		}

		#region MadLibs

		[Fact]
		public void MadLibsPays50WhenTheVoteOfYourQuadrantIsTheServersWord()
		{
			MadLibsGameManager game = NewGame<MadLibsGameManager>("90121");

			// The room's local avatar (kept inactive: only its place counts) stands in the
			// back-right quadrant (choice 3).
			GameObject avatar = new GameObject("localAvatar");
			avatar.SetActive(false);
			Avatar_Local.instance = avatar.AddComponent<Avatar_Local>();
			avatar.transform.position = new Vector3(4f, 0f, -3f);
			Player.Run(2);
			Assert.Equal(3, game.ChoiceDetector.CurrentChoiceIndex);

			// Round 1: four words, 2 s to vote; the vote goes out when the timer runs out, and the
			// server picks word 3: our vote wins 50 gems.
			ServerSays("wordOptions", "2", "story1", "4", "w0", "w1", "w2", "w3");
			Assert.False(game.WaitingForFirstRound);
			Player.RunSeconds(2.5f);
			ServerSays("wordChoice", "3");
			Assert.Equal(new[] { 50 }, GemsSent());

			// Round 2: the avatar walks to the front-left quadrant (0); the server picks word 1.
			avatar.transform.position = new Vector3(-2f, 0f, 2f);
			ServerSays("wordOptions", "2", "story1", "4", "w0", "w1", "w2", "w3");
			Player.RunSeconds(2.5f);
			Assert.Equal(0, game.ChoiceDetector.CurrentChoiceIndex);
			ServerSays("wordChoice", "1");
			Assert.Equal(new[] { 50 }, GemsSent());

			// A malformed option count is ignored (the round stays as it was).
			ServerSays("wordOptions", "2", "story1", "9", "w0");
			ServerSays("wordChoice", "5");
			Assert.Equal(new[] { 50 }, GemsSent());
		}

		#endregion

		#region MatchingCube

		private static CubeHolder NewCubeHolder()
		{
			CubeHolder holder = new GameObject("cubes").AddComponent<CubeHolder>();
			GameObject cube = Prefab("cube");
			cube.AddComponent<MatchingCubeCube>();
			GameObject icon = new GameObject("Icon_Mesh");
			icon.transform.parent = cube.transform;
			icon.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Unlit/Texture"));
			foreach (string outline in new[] { "Outline_Yellow", "Outline_Green" })
			{
				GameObject o = new GameObject(outline);
				o.SetActive(false);
				o.transform.parent = cube.transform;
			}
			holder.cubePrefab = cube;
			holder.cubeExplode = Prefab("explode");
			return holder;
		}

		[Fact]
		public void MatchingCubeMostPairsWinsWhenAll32AreFound()
		{
			MatchingCubeGameManager game = NewGame<MatchingCubeGameManager>("90124", g => g.cubeHolder = NewCubeHolder());
			game.input.enabled = false;
			game.MiniGameInit();

			// The server seats us as player 0 and deals the cube from its seed.
			ServerSays("init", ME.ToString(), "me", "-1", OPPONENT.ToString(), "them", "-1");
			ServerSays("round", "99");

			// We match pairs 0..14 by tapping both cubes; the opponent matches the other 17.
			MatchingCubeCube[] cubes = game.cubeHolder.GetComponentsInChildren<MatchingCubeCube>(true);
			for (int t = 0; t < 15; t++)
			{
				MatchingCubeCube[] pair = cubes.Where(c => c._textureID == t).ToArray();
				game.handleCubeSelect(pair[0].gameObject);
				game.handleCubeSelect(pair[1].gameObject);
			}
			Assert.Equal("15", game.uiManager.labelPlayer1Matches.text);
			Assert.Empty(GemsSent());
			for (int t = 15; t < 32; t++)
			{
				ServerSays("match", t.ToString());
			}

			// 15 against 17: a loss, paid the loser's amount (chart 34160).
			Assert.Equal("17", game.uiManager.labelPlayer2Matches.text);
			Assert.Equal(EWinCondition.FAILURE, game.winCondition);
			Assert.Equal(new[] { 25 }, GemsSent());
		}

		[Fact]
		public void MatchingCubeSeedGivesTheSame32PairsOnBothSides()
		{
			Player.Reset();
			CubeHolder a = NewCubeHolder();
			CubeHolder b = NewCubeHolder();
			a.Init(1234);
			b.Init(1234);
			int[] idsA = a.GetComponentsInChildren<MatchingCubeCube>(true).Select(c => c._textureID).ToArray();
			int[] idsB = b.GetComponentsInChildren<MatchingCubeCube>(true).Select(c => c._textureID).ToArray();
			Assert.Equal(64, idsA.Length);
			Assert.Equal(idsA, idsB);
			Assert.All(Enumerable.Range(0, 32), t => Assert.Equal(2, idsA.Count(id => id == t)));

			// A pair is removed once; asking again finds nothing.
			Assert.Equal(1, a.removeMatch(7));
			Player.Step();
			Assert.Equal(0, a.removeMatch(7));
		}

		#endregion

		#region Marbles

		[Theory]
		[InlineData("0", 16f, EWinCondition.SUCCESS, 100)]
		[InlineData("0", 2f, EWinCondition.SUCCESS, 50)]
		[InlineData("1", 16f, EWinCondition.FAILURE, 25)]
		[InlineData("2", 16f, EWinCondition.TIE, 50)]
		public void MarblesServersGameOverPaysTheChartAmountAQuickWinOnlyTheTie(string inWinner, float inSeconds, EWinCondition inResult, int inGems)
		{
			MarblesGameManager game = NewGame<MarblesGameManager>("90122");
			game.MiniGameInit();
			// We sent the invite and sit in seat 0.
			ServerStarts("room", "0", ME.ToString(), OPPONENT.ToString(), "0", "me", "0", "them");
			Player.RunSeconds(inSeconds);
			ServerSays("gameover", inWinner);
			// A second game over (or the opponent leaving) pays nothing more.
			ServerSays("gameover", inWinner);
			Player.Step();
			Assert.Equal(inResult, game.winCondition);
			Assert.Equal(new[] { inGems }, GemsSent());
		}

		#endregion

		#region Match3

		[Fact]
		public void Match3PaysTheLevelsGemsWhenThePhantomsAreDefeatedAndHeartsHealUpToFull()
		{
			Match3GameManager game = NewGame<Match3GameManager>("90123");
			// The level has started: full health (200), no gems yet; the avatar stands at its spot.
			SetField(game, "_playerHealth", game.playerStartHealth);
			SetField(game, "_avatarAttractPoint", new GameObject("Waist_Accessory_Attach").transform);

			// Two chains reach the top combo: 25 gems each.
			game.AddEarnedGems(25, Vector3.zero);
			game.AddEarnedGems(25, Vector3.zero);

			// The phantoms hit for 150 in one turn; a heart heals 100; two more can't pass full.
			game.PlayerAccumulateDamage(100f);
			game.PlayerAccumulateDamage(50f);
			game.ShowPlayerAttacked();
			Assert.Equal(50f, game.PlayerHealth);
			game.OnHeartCollected();
			Assert.Equal(150f, game.PlayerHealth);
			game.OnHeartCollected();
			game.OnHeartCollected();
			Assert.Equal(200f, game.PlayerHealth);
			Assert.Empty(GemsSent());

			// The last wave falls: the level's gems are paid.
			game.OnPhantomsDefeated();
			Player.RunSeconds(5f);
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.Equal(new[] { 50 }, GemsSent());
		}

		[Fact]
		public void Match3DeathEndsTheLevelWithoutGems()
		{
			Match3GameManager game = NewGame<Match3GameManager>("90123");
			SetField(game, "_playerHealth", game.playerStartHealth);
			SetField(game, "_avatarAttractPoint", new GameObject("Waist_Accessory_Attach").transform);
			game.AddEarnedGems(25, Vector3.zero);
			game.PlayerAccumulateDamage(250f);
			game.ShowPlayerAttacked();
			Player.RunSeconds(5f);
			Assert.Equal(0f, game.PlayerHealth);
			Assert.Equal(EWinCondition.FAILURE, game.winCondition);
			Assert.Empty(GemsSent());
		}

		#endregion
	}
}
