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

		internal static T NewGame<T>(string inMiniGameID, Action<T> inSceneObjects = null) where T : MiniGameBase
		{
			Player.Reset();
			_prefabs = null;
			_filled.Clear();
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

		/// <summary>Fills the null scene references of a component (public or [SerializeField]).</summary>
		internal static void Fill(object inTarget, Dictionary<Type, object> ioShared, int inDepth)
		{
			if (inDepth <= 0 || (inTarget is Component && !_filled.Add(inTarget)))
			{
				return;
			}
			for (Type t = inTarget.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
					{
						continue;
					}
					object value = f.GetValue(inTarget);
					if (f.FieldType.IsArray && !f.FieldType.GetElementType().IsValueType && f.FieldType.GetElementType() != typeof(string) && (value == null || ((Array)value).Length == 0))
					{
						Type e = f.FieldType.GetElementType();
						Array a = Array.CreateInstance(e, 4);
						for (int i = 0; i < 4; i++)
						{
							a.SetValue(Make(e, f.Name + i, ioShared, inDepth, false), i);
						}
						if (a.Length > 0 && a.GetValue(0) != null)
						{
							f.SetValue(inTarget, a);
						}
					}
					else if (value is Component c && IsGameType(value.GetType()) && !(value is MiniGameBase) && !_filled.Contains(value))
					{
						ioShared.TryAdd(value.GetType(), value);
						Fill(c, ioShared, inDepth - 1);
					}
					else if (value != null && !(value is UnityEngine.Object) && IsGameType(value.GetType()) && value.GetType().IsClass && value.GetType().GetCustomAttribute<SerializableAttribute>() != null)
					{
						Fill(value, ioShared, inDepth - 1);
					}
					else if (value == null || (value is UnityEngine.Object o && o == null))
					{
						object made = Make(f.FieldType, f.Name, ioShared, inDepth, true);
						if (made != null)
						{
							f.SetValue(inTarget, made);
						}
					}
				}
			}
		}

		private static bool IsGameType(Type inType)
		{
			return inType.Assembly == typeof(MiniGameBase).Assembly;
		}

		private static object Make(Type inType, string inName, Dictionary<Type, object> ioShared, int inDepth, bool inShare)
		{
			if (inType == typeof(GameObject))
			{
				return new GameObject(inName);
			}
			if (inType == typeof(Transform))
			{
				return new GameObject(inName).transform;
			}
			if (typeof(MiniGameBase).IsAssignableFrom(inType))
			{
				return null;
			}
			if (typeof(Component).IsAssignableFrom(inType) && !inType.IsAbstract && !inType.IsGenericTypeDefinition)
			{
				foreach (KeyValuePair<Type, object> s in ioShared)
				{
					if (inType.IsAssignableFrom(s.Key))
					{
						return s.Value;
					}
				}
				Component c = new GameObject(inName).AddComponent(inType);
				if (IsGameType(inType))
				{
					if (inShare)
					{
						ioShared[inType] = c;
					}
					Fill(c, ioShared, inShare ? Math.Max(inDepth - 1, 1) : inDepth - 1);
				}
				return c;
			}
			if (IsGameType(inType) && inType.IsClass && !inType.IsAbstract && inType.GetCustomAttribute<SerializableAttribute>() != null && inType.GetConstructor(Type.EmptyTypes) != null
				&& !typeof(UnityEngine.Object).IsAssignableFrom(inType))
			{
				object o = Activator.CreateInstance(inType);
				Fill(o, ioShared, inDepth - 1);
				return o;
			}
			return null;
		}

		private static GameObject _prefabs;
		private static readonly HashSet<object> _filled = new HashSet<object>(ReferenceEqualityComparer.Instance);

		/// <summary>
		/// A prefab the game instantiates: kept under an inactive holder (out of the scene), its
		/// references filled like the scene's.
		/// </summary>
		internal static T Prefab<T>(string inName) where T : Component
		{
			if (_prefabs == null)
			{
				_prefabs = new GameObject("prefabs");
				_prefabs.SetActive(false);
			}
			GameObject go = new GameObject(inName);
			go.transform.SetParent(_prefabs.transform, false);
			T c = go.AddComponent<T>();
			Fill(c, new Dictionary<Type, object>(), 1);
			return c;
		}

		/// <summary>A server "mm" message for the running game, as Xt/MinigameHandler passes it on.</summary>
		internal static void ServerSays(params string[] inCmdAndData)
		{
			string[] data = new[] { "mm", "-1" }.Concat(inCmdAndData).ToArray();
			CoreMessageManager.SendMessageOld("Network.mm", "message", data);
		}

		/// <summary>The server's "ms": the match starts with these parameters.</summary>
		internal static void ServerStarts(params string[] inData)
		{
			string[] data = new[] { "ms", "-1" }.Concat(inData).ToArray();
			CoreMessageManager.SendMessageOld("Network.ms", "message", data);
		}

		/// <summary>The opponent leaves, as Xt/MinigameHandler passes "ml" on.</summary>
		internal static void OpponentLeaves()
		{
			CoreMessageManager.SendMessageOld("Network.ml", "message", new[] { "ml", "-1", "them" });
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
