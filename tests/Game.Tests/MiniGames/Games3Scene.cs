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
	/// What a minigame's scene holds for a round of the games M–P: the managers the game waits
	/// for, the signed-in player, and the game's root with its scene references filled the way
	/// the scene wires them (one object of each of the game's own components, a blank object for
	/// every other reference). Scenes are not part of the program, so a test builds this much.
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

		internal static T NewGame<T>(string inMiniGameID, Action<T> inSceneObjects = null) where T : MiniGameBase
		{
			SignedIn();
			GameObject root = new GameObject(typeof(T).Name);
			root.SetActive(false);
			T game = root.AddComponent<T>();
			game.miniGameID = inMiniGameID;
			if (inSceneObjects != null)
			{
				inSceneObjects(game);
			}
			Fill(game, new Dictionary<Type, object> { { typeof(T), game } }, 3);
			root.SetActive(true);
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

		/// <summary>
		/// Fills the null scene references of a component with the start's scene filler (the objects
		/// go under it); inShared is not used any more.
		/// </summary>
		internal static void Fill(object inTarget, Dictionary<Type, object> inShared, int inDepth)
		{
			GameStart.Scenes.FillScene((Component)inTarget, ((Component)inTarget).gameObject, inDepth);
		}

		/// <summary>A prefab the game instantiates (the start's ScenePrefab).</summary>
		internal static T Prefab<T>(string inName) where T : Component
		{
			return GameStart.Scenes.ScenePrefab<T>(inName);
		}

		/// <summary>The gems the game gave, queued for the server's "mg" (no gem serial offline yet).</summary>
		internal static int[] GemsSent()
		{
			return MinigameXtHandler.gemQueue.Select(g => g.amount).ToArray();
		}

		internal static void SetField(object inTarget, string inField, object inValue)
		{
			FieldInfo f = null;
			for (Type t = inTarget.GetType(); f == null && t != null; t = t.BaseType)
			{
				f = t.GetField(inField, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			}
			Assert.NotNull(f);
			f.SetValue(inTarget, inValue);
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
