using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Game.Tests.Network;
using GameServerStandIn;
using GameStart;
using SmartFoxClientAPI;
using MiniGames;
using MiniGames.PVPHotAirBalloon;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// A PVP game between two players on the server stand-in: Alice (the program) and Bob (a bare
	/// client). The game's level comes from the start (Scenes.CreateLevel: the game, its popups and
	/// its scene objects).
	/// </summary>
	public class PvpOnlineTests : IDisposable
	{
		readonly GameServer _server = ServerStandIn.StartClean();
		SmartFoxClient _bob;
		readonly List<string[]> _bobGot = new List<string[]>();

		public void Dispose()
		{
			if (_bob != null) _bob.Disconnect();
			if (RealServerManager.instance != null) RealServerManager.instance.Disconnect();
			_server.Dispose();
			AssetBundle.assetResolver = null;
		}

		private bool Wait(Func<bool> inCondition)
		{
			return ServerStandIn.RunUntil(() => { if (_bob != null) _bob.ProcessEventQueue(); return inCondition(); });
		}

		/// <summary>The program as the start runs it, logged in as Alice and in the hub; Bob on his own socket.</summary>
		private void InTheHubWithBob()
		{
			foreach (string name in new[] { "Alice", "Bob" })
				_server.CreateAccount(name, "secret").Avatars.Add(new Avatar { InvId = 1, DefId = "1", Name = name });
			AssetBundle.assetResolver = Prefabs.Resolve;
			Scenes.Register();
			Scenes.CreateMain();
			UI_Window_Account_Login login = null;
			Assert.True(Player.RunUntil(() => (login = AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login)) != null && login.IsOpen, 3000));
			login.Close();
			NetworkManager.Login("Alice", "secret");
			Assert.True(Wait(() => UserInfo.Me.AvatarList.Count > 0));
			GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1446"));
			Assert.True(Wait(() => RoomManager.instance.CurrentLevelID == "1446" && !CoreLoadingManager.IsLoading));

			string body;
			using (HttpClient http = new HttpClient())
			{
				FormUrlEncodedContent form = new FormUrlEncodedContent(new Dictionary<string, string> { { "screen_name", "Bob" }, { "password", "secret" } });
				body = http.PostAsync(_server.WebApiUrl + "login", form).Result.Content.ReadAsStringAsync().Result;
			}
			_bob = new SmartFoxClient();
			bool loggedIn = false;
			_bob.OnConnection += (ok, error) => _bob.Login("game", "Bob", (string)LitJson.JsonMapper.ToObject(body)["game_auth_token"], 0);
			_bob.OnExtensionResponse += (data, type) =>
			{
				if (type == SmartFoxClient.XtMsgType.Json) loggedIn = true;
				else _bobGot.Add((string[])data);
			};
			_bob.Connect(_server.Host, _server.Port);
			Assert.True(Wait(() => loggedIn));
		}

		private void Bob(string inCmd, params string[] inParams)
		{
			_bob.SendXtMessage(inCmd, inParams, -1);
		}

		private bool BobGets(string inCmd, Func<string[], bool> inCheck)
		{
			return Wait(() => _bobGot.Exists(d => d[0] == inCmd && inCheck(d)));
		}

		[Fact]
		public void AnAcceptedInviteStartsTheGameForBothAndTheOpponentLeavingIsAWinPaid()
		{
			InTheHubWithBob();
			int gems = _server.GetAccount("Alice").Gems;

			// Bob invites Alice to a balloon match: the invite comes up; she accepts.
			Bob("mp", "90128", "0", "Alice");
			UI_Popup_GameInvite invite = null;
			Assert.True(Wait(() => (invite = AJPWWindowManager.GetWindow("UI_Popup_GameInvite") as UI_Popup_GameInvite) != null && invite.isSetup));
			invite.BtnClicked_Accept();

			// Both get the start; Alice's program loads the game's level and the game seats them
			// (Bob invited: seat 0).
			Assert.True(BobGets("ms", d => d.Contains("90128") && d.Contains("Alice")));
			Assert.True(Wait(() => MiniGameBase.baseInstance is PVPHotAirBalloonGameManager && !CoreLoadingManager.IsLoading
				&& ((PVPHotAirBalloonGameManager)MiniGameBase.baseInstance).player2.playerId == UserInfo.Me.User.sfsUserId));
			PVPHotAirBalloonGameManager game = (PVPHotAirBalloonGameManager)MiniGameBase.baseInstance;
			Assert.Equal(ELevelType.MINIGAME, RoomManager.instance.CurrentLevelDef.levelType);

			// Bob leaves: Alice wins by his quit, and the server pays her the winner's gems.
			Bob("ml");
			Assert.True(Wait(() => _server.GetAccount("Alice").Gems == gems + 250));
			Assert.Equal(EWinCondition.SUCCESS, game.winCondition);
			Assert.True(game.GameHasEnded);
		}

		[Fact]
		public void AnotherPlayerJoiningTheHostedGameStartsItForBoth()
		{
			InTheHubWithBob();

			// Alice hosts a balloon match; Bob taps her bubble and joins it ("mcp"): no invite to
			// take, the game starts for both with the host in seat 0.
			Bob("mcp", "90128", "0", "Alice");
			Assert.True(BobGets("ms", d => d.Contains("90128") && d.Contains("Bob")));
			Assert.True(Wait(() => MiniGameBase.baseInstance is PVPHotAirBalloonGameManager && !CoreLoadingManager.IsLoading
				&& ((PVPHotAirBalloonGameManager)MiniGameBase.baseInstance).player1.playerId == UserInfo.Me.User.sfsUserId));
			Assert.Equal(ELevelType.MINIGAME, RoomManager.instance.CurrentLevelDef.levelType);
		}

		[Fact]
		public void BackFromALostGameThePostPvpPopupsRematchInvitesTheOpponentAgain()
		{
			InTheHubWithBob();
			UserInfo.Create("Bob", UserNameStatus.Moderated, 99);
			PostPVPManager.instance.SetPostPVPResult("90128", "Bob", PostPVPManager.PostPVPResult.PVPResult.LOST);

			// Back in the world: the popup offers the rematch (Alice and Bob aren't buddies: a
			// buddy request too); the rematch alone invites Bob to the same game.
			GCR.instance.StartCoroutine(RoomManager.instance.LoadLevel("1446"));
			UI_Popup_PostPVP popup = null;
			Assert.True(Wait(() => (popup = AJPWWindowManager.GetWindow(UIWindowId.PostPVP) as UI_Popup_PostPVP) != null && popup.IsOpen));
			popup.BtnClicked_ToggleAddBuddy();
			popup.BtnClicked_Submit();
			Assert.True(BobGets("mp", d => d.Contains("90128") && d.Contains("Alice")));
			Assert.False(MinigameXtHandler.canSendPvpInvite());
		}
	}
}
