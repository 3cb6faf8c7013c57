using System;
using GameServerStandIn;
using UnityEngine;
using Xunit;
using static Game.Tests.Network.ServerStandIn;

namespace Game.Tests.Outside
{
	/// <summary>
	/// The engine's contact messages reach the game's own trigger volumes: the new player's tutorial
	/// through the server stand-in, as the start builds it (its scenes and actor prefabs).
	/// </summary>
	public class ContactMessageTests : IDisposable
	{
		private readonly GameServer _server;

		public ContactMessageTests()
		{
			_server = StartClean();
			AssetBundle.assetResolver = GameStart.Prefabs.Resolve;
			GameStart.Scenes.Register();
			GameStart.Scenes.CreateMain();
			Assert.True(Player.RunUntil(() => AJPWWindowManager.GetWindow<UI_Window_Account_Login>(UIWindowId.Login) is UI_Window_Account_Login login && login.IsOpen, 3000));
		}

		public void Dispose()
		{
			Input.SetAxis("Horizontal", 0f);
			Input.SetAxis("Vertical", 0f);
			AssetBundle.assetResolver = null;
			if (RealServerManager.instance != null)
			{
				RealServerManager.instance.Disconnect();
			}
			_server.Dispose();
		}

		/// <summary>
		/// The tutorial's gate to the hub (the start's trigger volume, closed until the tutorial's
		/// end): the player walks through its spot with the keyboard and stays in the tutorial; once
		/// the gate is open, walking back into it takes them to the hub, which completes the tutorial.
		/// </summary>
		[Fact]
		public void WalkingIntoTheTutorialsGateLeavesForTheHubOnlyOnceItIsOpen()
		{
			Account newbie = _server.CreateAccount("newbie", "secret");
			newbie.Avatars.Add(new GameServerStandIn.Avatar { InvId = newbie.NextInvId++, DefId = "1", Name = "newbie" });
			newbie.PendingFlags = 4;
			NetworkManager.Login("newbie", "secret");
			Assert.True(RunUntil(() => UserInfo.Me.AvatarList.Count > 0));
			RoomXtHandler.RequestRoomJoinTutorial();
			Assert.True(RunUntil(() => TutorialManager.instance != null && Avatar_Local.instance != null && !CoreLoadingManager.IsLoading));
			GameObject gate = TutorialManager.instance.jamaaGate;
			Transform avatar = Avatar_Local.instance.transform;

			Walk("Horizontal", 1f, () => avatar.position.x >= gate.transform.position.x);
			Walk("Vertical", 1f, () => avatar.position.z >= gate.transform.position.z + 3f);
			Assert.Equal("18713", RoomManager.instance.CurrentLevelID);

			gate.SetActive(true);
			Walk("Vertical", -1f, () => RoomManager.instance.CurrentLevelID == "1446");
			Assert.True(RunUntil(() => !CoreLoadingManager.IsLoading && newbie.UserVars.ContainsKey("27872")));
		}

		/// <summary>Holds the keyboard axis until the condition holds.</summary>
		private static void Walk(string inAxis, float inValue, Func<bool> inUntil)
		{
			Input.SetAxis(inAxis, inValue);
			Assert.True(Player.RunUntil(inUntil, 3000));
			Input.SetAxis(inAxis, 0f);
		}
	}
}
