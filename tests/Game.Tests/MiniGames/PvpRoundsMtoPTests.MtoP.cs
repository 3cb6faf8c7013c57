using System.Linq;
using MiniGames;
using MiniGames.MatchingCube;
using MiniGames.PVPHotAirBalloon;
using MiniGames.PVPWoodChop;
using MiniGames.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// MatchingCube, PVPWoodChop and PVPHotAirBalloon by Bob's invite: Alice's taps, keys and
	/// strokes come through the engine, Bob's moves through the server stand-in.
	/// </summary>
	public partial class PvpRoundsMtoPTests
	{
		/// <summary>Alice's finger at a screen point, held or lifted, for a frame.</summary>
		private static void Finger(Vector3 inAt, bool inHeld)
		{
			Input.SetMouse(new Vector3(inAt.x, inAt.y, 0f), 0, inHeld);
			Player.Step();
		}

		/// <summary>The cube a tap where the camera sees a cube's centre reaches: that cube, or one in front of it.</summary>
		private static MatchingCubeCube Reached(MatchingCubeGameManager inGame, MatchingCubeCube inCube)
		{
			RaycastHit hit;
			Ray ray = inGame.gameCamera.ScreenPointToRay(inGame.gameCamera.WorldToScreenPoint(inCube.transform.position));
			return Physics.Raycast(ray, out hit, 100f, LayerMask.GetMask("TouchCollision")) ? hit.transform.GetComponent<MatchingCubeCube>() : null;
		}

		/// <summary>Where the camera sees a cube, if a tap there reaches it (nothing in front).</summary>
		private static Vector3? SeenAt(MatchingCubeGameManager inGame, MatchingCubeCube inCube)
		{
			return Reached(inGame, inCube) == inCube ? inGame.gameCamera.WorldToScreenPoint(inCube.transform.position) : (Vector3?)null;
		}

		[Fact]
		public void MatchingCubeDealsBothTheSame32PairsFromTheSeedTapsOnTwoCubesOfAPictureMatchThemAndMostPairsWin()
		{
			MatchingCubeGameManager game = InvitedByBob<MatchingCubeGameManager>("90124");
			int gems = _server.GetAccount("Alice").Gems;
			string dealtFrom = null;
			CoreMessageManager.AddListener("Network.mm", m =>
			{
				string[] data = m.GetParam<string[]>("message");
				if (data[2] == "round")
					dealtFrom = data[3];
			});

			// Alice closes the how-to-play, Bob is ready: the server deals both the cube from one seed.
			Assert.True(Wait(() => game.uiManager.groupHowToPlayPopup.activeSelf));
			game.uiManager.BtnClicked_CloseInstructions();
			Bob("mm", "90124", "ready", "-1");
			Assert.True(BobGets("mm", d => d[2] == "round"));
			int seed = int.Parse(_bob.Got.Last(d => d[0] == "mm" && d[2] == "round")[3]);
			Assert.True(Wait(() => game.cubeHolder.GetComponentsInChildren<MatchingCubeCube>(true).Length == 64 && game.input.enabled));
			// Her cube was dealt from the seed Bob's "round" brought him.
			Assert.Equal(seed.ToString(), dealtFrom);
			int[] dealt = game.cubeHolder.GetComponentsInChildren<MatchingCubeCube>(true).Select(c => c._textureID).ToArray();
			Assert.All(Enumerable.Range(0, 32), t => Assert.Equal(2, dealt.Count(id => id == t)));

			// Alice taps the two cubes of a picture she sees (a tap on another first only moves the
			// selection) for two pairs. When she sees no pair, Bob matches the picture in front of the
			// other cube of one she sees: the turned cube shows her only a few centres, and matching a
			// picture she sees used up the cube before she saw two pairs on some deals.
			int found = 0;
			for (int turn = 0; turn < 40 && found < 2; turn++)
			{
				MatchingCubeCube[] seen = game.cubeHolder.GetComponentsInChildren<MatchingCubeCube>().Where(c => SeenAt(game, c) != null).ToArray();
				MatchingCubeCube[] pair = seen.GroupBy(c => c._textureID).Where(g => g.Count() == 2).Select(g => g.ToArray()).FirstOrDefault();
				if (pair == null)
				{
					MatchingCubeCube[] all = game.cubeHolder.GetComponentsInChildren<MatchingCubeCube>();
					int t = seen.Select(s => Reached(game, all.First(c => c != s && c._textureID == s._textureID)))
						.Where((f, i) => f._textureID != seen[i]._textureID).Select(f => f._textureID).DefaultIfEmpty(seen[0]._textureID).First();
					Bob("mm", "90124", "match", t.ToString());
					Assert.True(Wait(() => game.cubeHolder.GetComponentsInChildren<MatchingCubeCube>().All(c => c._textureID != t)));
					continue;
				}
				MatchingCubeCube other = seen.FirstOrDefault(c => c._textureID != pair[0]._textureID);
				foreach (MatchingCubeCube cube in new[] { other, pair[0], pair[1] }.Where(c => c != null))
				{
					Vector3 at = SeenAt(game, cube).Value;
					Finger(at, true);
					Finger(at, false);
				}
				Assert.True(BobGets("mm", d => d[2] == "match" && d[3] == pair[0]._textureID.ToString()));
				Assert.True(Wait(() => game.cubeHolder.GetComponentsInChildren<MatchingCubeCube>().All(c => c._textureID != pair[0]._textureID)));
				found++;
			}
			Assert.Equal("2", game.uiManager.labelPlayer1Matches.text);

			// Bob matches the rest: 2 against 30, a loss paid the loser's amount; the end popup shows.
			foreach (int t in game.cubeHolder.GetComponentsInChildren<MatchingCubeCube>(true).Select(c => c._textureID).Distinct().ToArray())
				Bob("mm", "90124", "match", t.ToString());
			Assert.True(Wait(() => game.winCondition == EWinCondition.FAILURE));
			Assert.Equal("30", game.uiManager.labelPlayer2Matches.text);
			Assert.True(Wait(() => game.uiManager.groupEndGamePopup.activeSelf));
			Assert.True(Wait(() => _server.GetAccount("Alice").Gems == gems + 25));
		}

		[Theory]
		[InlineData(5, false)]
		[InlineData(1, true)]
		public void PVPWoodChopMoreChopsIn15SecondsWinAndAnOpponentWhoLeavesLosesEvenAhead(int inMine, bool inBobLeaves)
		{
			// Bob comes into her room first (the game names its opponent from the room's players).
			BobLogsIn();
			Bob("rj", RoomManager.instance.CurrentRoomName);
			Assert.True(Wait(() => UserInfo.GetByUserName("Bob") != null));
			PVPWoodChopGameManager game = InvitedByBob<PVPWoodChopGameManager>("90130");
			int gems = _server.GetAccount("Alice").Gems;

			// The how-to-play closes by itself (10 s); both are ready, the 3 s countdown, 15 s to chop.
			Bob("mm", "90130", "ready");
			Assert.True(Wait(() => _bob.Got.Exists(d => d[0] == "mm" && d[2] == "start"), 30000));
			Assert.True(Wait(() => game.GameplayTimer == 15, 30000));

			// Alice chops with the arrow keys (a branch stuns her for 2 s); Bob's 3 chops come from him.
			for (int i = 0; i < 600 && game.PlayerScore < inMine; i++)
			{
				Input.TapKey(i % 4 < 2 ? KeyCode.LeftArrow : KeyCode.RightArrow);
				Player.Step();
			}
			Assert.Equal(inMine, game.PlayerScore);
			Assert.True(BobGets("mm", d => d[2] == "chop"));
			for (int i = 0; i < 3; i++)
				Bob("mm", "90130", "chop", "1");
			Assert.True(Wait(() => game.OpponentScore == 3));
			if (inBobLeaves)
				Bob("ml");
			Assert.Equal(gems, _server.GetAccount("Alice").Gems);

			// Time is up: more chops, or Bob gone, wins: paid the win and the gems picked up on the way.
			Assert.True(Wait(() => game.winCondition == EWinCondition.SUCCESS, 30000));
			Assert.True(Wait(() => _server.GetAccount("Alice").Gems >= gems + 250));
			Assert.InRange(_server.GetAccount("Alice").Gems - gems, 250, 300);
			// The win text, opened with no time of its own, stays for its default time past the payout.
			Assert.True(game.GetComponentInChildren<MGUIInfoGroup>(true).IsOpen);
		}

		[Fact]
		public void PVPHotAirBalloonTapsFillStrokesCutAndASwipeFloatsTheBalloonTheOpponentsFollowsBobAndHisLeavingIsAWin()
		{
			PVPHotAirBalloonGameManager game = InvitedByBob<PVPHotAirBalloonGameManager>("90128");
			int gems = _server.GetAccount("Alice").Gems;
			// Her balloon is on the left (the local one), Bob's on the right.
			Transform mine = GameObject.Find("PlayerBalloon").transform, theirs = GameObject.Find("OpponentBalloon").transform;
			PVPHotAirBalloonBlowUp blowUp = mine.GetComponent<PVPHotAirBalloonBlowUp>();
			Camera camera = Camera.main;
			Vector3 envelope = camera.WorldToScreenPoint(mine.position + Vector3.up);

			// A tap before the race starts pumps nothing.
			Finger(envelope, true);
			Finger(envelope, false);
			Assert.False(blowUp.enabled);

			// Both are ready: the race starts. Quick taps fill the envelope.
			game.GetComponentInChildren<PVPHotAirBalloonUIManager>().BtnClicked_CloseHowToPlay();
			Bob("mm", "90128", "ready");
			Assert.True(BobGets("mm", d => d[2] == "start"));
			Assert.True(Wait(() => blowUp.enabled));
			for (int i = 0; i < 60 && blowUp.enabled; i++)
			{
				Finger(envelope, true);
				Finger(envelope, false);
			}
			Assert.False(blowUp.enabled);
			Assert.True(BobGets("mm", d => d[2] == "pump"));

			// One sideways stroke across each rope cuts it (Bob is told); a swipe up floats it.
			for (int r = 0; r < 3; r++)
			{
				Vector3 rope = camera.WorldToScreenPoint(mine.Find("Rope" + r).position + Vector3.up * 2f);
				Finger(rope + Vector3.left * 28f, true);
				Finger(rope + Vector3.right * 28f, true);
				Finger(rope + Vector3.right * 28f, false);
			}
			Assert.All(new[] { "Rope0", "Rope1", "Rope2" }, r => Assert.False(mine.Find(r).gameObject.activeSelf));
			Assert.True(BobGets("mm", d => d[2] == "cutrope" && d[3] == "2"));
			Finger(envelope + Vector3.down * 100f, true);
			Finger(envelope + Vector3.up * 300f, true);
			Finger(envelope + Vector3.up * 300f, false);
			Player.Run(30);
			Assert.True(mine.position.y > 1f);
			Assert.True(BobGets("mm", d => d[2] == "swipe"));

			// Bob's balloon follows his moves: pumped full, its ropes cut, pushed up by his swipe.
			Bob("mm", "90128", "pump", "1", "1");
			foreach (string rope in new[] { "0", "1", "2" })
				Bob("mm", "90128", "cutrope", rope);
			Assert.True(Wait(() => !theirs.Find("Rope2").gameObject.activeSelf));
			Bob("mm", "90128", "swipe", "40");
			Assert.True(Wait(() => theirs.position.y > 0f));

			// Bob leaves mid-race: after the result text Alice is paid the win (250), once.
			Bob("ml");
			Assert.True(Wait(() => game.winCondition == EWinCondition.SUCCESS));
			Assert.True(Wait(() => _server.GetAccount("Alice").Gems == gems + 250));
			PostPVPManager.PostPVPResult result = (PostPVPManager.PostPVPResult)MiniGameScene.GetField(PostPVPManager.instance, "_postPVPResult");
			Assert.Equal(PostPVPManager.PostPVPResult.PVPResult.WON_BY_QUIT, result.result);
		}
	}
}
