using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using GameServerStandIn;
using MiniGames;
using MiniGames.Scooped;
using SmartFoxClientAPI;
using UnityEngine;
using Xunit;
using static Game.Tests.Network.ServerStandIn;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Scooped, the PVP ice-cream race, on the server stand-in: the program logged in as the
	/// scooper, a rival on a socket client of its own who invites the scooper.
	/// </summary>
	public class Games5ScoopedTests : IDisposable
	{
		private readonly GameServer _server = Screens.ScreenWorld.BootOnline("scooper");
		private SmartFoxClient _rival;
		private readonly List<string[]> _rivalGot = new List<string[]>();

		public void Dispose()
		{
			Input.Reset();
			Screens.ScreenWorld.Leave();
			if (_rival != null)
				_rival.Disconnect();
			if (RealServerManager.instance != null)
				RealServerManager.instance.Disconnect();
			_server.Dispose();
		}

		private bool Wait(Func<bool> inCondition, int inMillis = 15000)
		{
			return RunUntil(() => { _rival.ProcessEventQueue(); return inCondition(); }, inMillis);
		}

		private void RivalLogsIn()
		{
			Account account = _server.CreateAccount("rival", "secret");
			account.Avatars.Add(new GameServerStandIn.Avatar { InvId = account.NextInvId++, DefId = "1", Name = "rival" });
			string body;
			using (HttpClient http = new HttpClient())
			{
				FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> { { "screen_name", "rival" }, { "password", "secret" } });
				body = http.PostAsync(_server.WebApiUrl + "login", form).Result.Content.ReadAsStringAsync().Result;
			}
			bool loggedIn = false;
			_rival = new SmartFoxClient();
			_rival.OnConnection += (ok, error) => _rival.Login("game", "rival", (string)LitJson.JsonMapper.ToObject(body)["game_auth_token"], 0);
			_rival.OnExtensionResponse += (data, type) =>
			{
				if (type == SmartFoxClient.XtMsgType.Json)
					loggedIn = true;
				else
					_rivalGot.Add((string[])data);
			};
			_rival.Connect(_server.Host, _server.Port);
			Assert.True(Wait(() => loggedIn));
		}

		private bool RivalGot(string inCmd, params string[] inData)
		{
			return Wait(() => _rivalGot.Any(d => d[0] == "mm" && d[2] == inCmd && inData.All(d.Contains)));
		}

		[Fact]
		public void ScoopedByInviteFirstToFillTheFiveSeededConesWinsAndIsPaidTheWinnersGems()
		{
			// The rival invites the scooper, who accepts: the server starts the game for both with
			// the seed the five cones are built from; the how-to-play shows.
			RivalLogsIn();
			int gems = _server.GetAccount("scooper").Gems;
			_rival.SendXtMessage("mp", new[] { "90150", "0", "scooper" }, -1);
			UI_Popup_GameInvite invite = null;
			Assert.True(Wait(() => (invite = AJPWWindowManager.GetWindow("UI_Popup_GameInvite") as UI_Popup_GameInvite) != null && invite.isSetup));
			invite.BtnClicked_Accept();
			ScoopedGameManager game = null;
			FieldInfo conesField = typeof(ScoopedGameManager).GetField("_cones", BindingFlags.Instance | BindingFlags.NonPublic);
			Assert.True(Wait(() => (game = MiniGameBase.baseInstance as ScoopedGameManager) != null && conesField.GetValue(game) != null && game.uiManager.howToPlay.activeSelf));
			var cones = (List<ScoopedSelectionType>[])conesField.GetValue(game);
			Assert.Equal(new[] { 1, 2, 4, 5, 7 }, cones.Select(c => c.Count).ToArray());

			// Both close the how-to-play: the server starts the round.
			game.uiManager.BtnClicked_CloseHowToPlay();
			_rival.SendXtMessage("mm", new[] { "90150", "ready" }, -1);
			Assert.True(RivalGot("start"));
			Player.RunSeconds(2f);

			// A wrong tub empties the cone; then the scooper taps every cone's flavours and toppings
			// in order on the counter and fills the five cones first; the rival sees the right taps.
			ScoopedSelection[] counter = game.GetComponentsInChildren<ScoopedSelection>();
			Action<ScoopedSelectionType> tap = type =>
			{
				Vector3 p = game.gameCamera.WorldToScreenPoint(counter.First(c => c.selectionType == type).transform.position);
				Input.SetMouse(new Vector3(p.x, p.y, 0f), 0, true);
				Player.Step();
				Input.SetMouse(new Vector3(p.x, p.y, 0f), 0, false);
				Player.Step();
			};
			ScoopedSelectionType wrong = (ScoopedSelectionType)(((int)cones[0][0] + 1) % 6);
			tap(wrong);
			Player.RunSeconds(1f);
			foreach (var cone in cones)
				foreach (ScoopedSelectionType type in cone)
				{
					tap(type);
					Player.RunSeconds(0.6f);
				}

			// The rival hears the scooper is done; the winner's gems (chart 27301: 15) are paid.
			Assert.True(RivalGot("sc_click", ((int)cones[4].Last()).ToString()));
			Assert.True(RivalGot("sc_done"));
			Assert.True(Wait(() => _server.GetAccount("scooper").Gems == gems + 15));
			Assert.True((game.player1.playerIndex == 0 ? game.player1 : game.player2).winnerFX.activeSelf);

			// A rematch: the scooper asks from the results, the rival gets the rematch's seed and
			// asks too; the scooper's cones come from the same seed and the round starts again.
			Assert.True(Wait(() => game.uiManager.results.activeSelf));
			game.uiManager.BtnClicked_CloseResults();
			MiniGamePopupUIManager.Instance.popupAlertChoiceRematch.BtnClicked_Green();
			Assert.True(RivalGot("mr"));
			string seed = _rivalGot.Last(d => d[2] == "mr")[3];
			_rivalGot.Clear();
			_rival.SendXtMessage("mm", new[] { "90150", "mr" }, -1);
			Assert.True(RivalGot("start"));
			Assert.True(Wait(() => (bool)typeof(ScoopedGameManager).GetField("_gameStarted", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game)));
			Assert.Equal(seed, typeof(ScoopedGameManager).GetField("_storedRandomSeed", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game).ToString());

			// The scooper leaves: back in the world.
			game.uiManager.BtnClicked_TryClose();
			game.uiManager.BtnClicked_QuitConfirmationYes();
			Assert.True(Wait(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading));
		}
	}
}
