using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using MiniGames;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// MatchingCube's seed test: its level made by the start's scene loader without the start.
	/// GemsSent reads the gems a game queued for the server; GetField reads a game's private state.
	/// </summary>
	internal static class Games3Scene
	{
		internal const int ME = 11;
		internal const int OPPONENT = 22;

		/// <summary>The game's level as the start's scene loader makes it (Scenes.CreateLevel).</summary>
		internal static T Level<T>(string inSceneName) where T : MiniGameBase
		{
			SignedIn();
			T game = GameStart.Scenes.CreateLevel(inSceneName).GetComponent<T>();
			Player.RunUntil(() => game.IsManagedStarted, 20);
			Assert.True(game.IsManagedStarted);
			return game;
		}

		private static void SignedIn()
		{
			Player.Reset();
			Avatar_Local.instance = null;
			CoreMessageManager.ClearListeners();
			UserInfo.Clear();
			MinigameXtHandler.Init();
			GameObject managers = new GameObject("managers");
			managers.AddComponent<FakeServerManager>();
			managers.AddComponent<RoomManager>();
			managers.AddComponent<PostPVPManager>();
			managers.AddComponent<PVPGameEventManager>();
			Player.Run(2);
			UserInfo.Me.Load(JsonMapper.ToObject("{\"userName\":\"me\",\"sfsUserId\":" + ME + "}"));
			UserInfo.Create("them", UserNameStatus.Unknown, OPPONENT);
		}

		/// <summary>The gems the game gave, queued for the server's "mg" (no gem serial offline yet).</summary>
		internal static int[] GemsSent()
		{
			return MinigameXtHandler.gemQueue.Select(g => g.amount).ToArray();
		}

		internal static object GetField(object inTarget, string inField)
		{
			FieldInfo f = null;
			for (Type t = inTarget.GetType(); f == null && t != null; t = t.BaseType)
			{
				f = t.GetField(inField, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			}
			Assert.NotNull(f);
			return f.GetValue(inTarget);
		}
	}
}
