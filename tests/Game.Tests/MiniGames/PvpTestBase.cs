using System;
using GameServerStandIn;
using MiniGames;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Two players on the server stand-in: the program as the start runs it --online, logged in
	/// through the login menu and in the hub, and Bob, a second player on a bare socket client
	/// (SecondClient) once BobLogsIn. FromStart launches a game from the hub as offline.
	/// </summary>
	public abstract class PvpTestBase : MiniGameTestBase
	{
		protected readonly string _me;
		protected readonly GameServer _server;
		internal SecondClient _bob;

		protected PvpTestBase(string inMe = "Alice")
		{
			_me = inMe;
			_server = Screens.ScreenWorld.BootOnline(inMe);
		}

		public override void Dispose()
		{
			Input.Reset();
			Screens.ScreenWorld.Leave();
			if (_bob != null) _bob.Disconnect();
			if (RealServerManager.instance != null) RealServerManager.instance.Disconnect();
			_server.Dispose();
		}

		/// <summary>Booted online by the constructor.</summary>
		internal override void Boot()
		{
		}

		internal override bool RunUntil(Func<bool> inCondition)
		{
			return Wait(inCondition, 30000);
		}

		/// <summary>Runs frames (and Bob's socket) until the condition holds.</summary>
		protected bool Wait(Func<bool> inCondition, int inMillis = 15000)
		{
			return Network.ServerStandIn.RunUntil(() => { if (_bob != null) _bob.ProcessEventQueue(); return inCondition(); }, inMillis);
		}

		/// <summary>Bob's account with its avatar, and Bob logged in on his own socket.</summary>
		protected void BobLogsIn(string inName = "Bob")
		{
			_server.CreateAccount(inName, "secret").Avatars.Add(new GameServerStandIn.Avatar { InvId = 1, DefId = "1", Name = inName });
			_bob = new SecondClient(_server, inName, "secret");
		}

		protected void Bob(string inCmd, params string[] inParams)
		{
			_bob.Send(inCmd, inParams);
		}

		protected bool BobGets(string inCmd, Func<string[], bool> inCheck)
		{
			return Wait(() => _bob.Got.Exists(d => d[0] == inCmd && inCheck(d)));
		}

		/// <summary>Bob invites the player to the game; the player accepts on its popup and the game's level comes.</summary>
		protected T InvitedByBob<T>(string inGameId, int inMillis = 8000) where T : MiniGameBase
		{
			if (_bob == null) BobLogsIn();
			Bob("mp", inGameId, "0", _me);
			UI_Popup_GameInvite invite = null;
			Assert.True(Wait(() => (invite = AJPWWindowManager.GetWindow("UI_Popup_GameInvite") as UI_Popup_GameInvite) != null && invite.isSetup));
			invite.BtnClicked_Accept();
			Assert.True(Wait(() => MiniGameBase.baseInstance is T && !CoreLoadingManager.IsLoading, inMillis));
			return (T)MiniGameBase.baseInstance;
		}
	}
}
