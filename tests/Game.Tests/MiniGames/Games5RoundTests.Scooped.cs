using System;
using System.Linq;
using System.Reflection;
using Game.Tests.DenShop;
using MiniGames;
using MiniGames.Scooped;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Scooped (PVP), played through the game's own code logged in offline: the objects of its scene
	/// that the round touches and the server's pairing and start messages.
	/// </summary>
	public class Games5ScoopedTests : MiniGameTestBase
	{
		private T Launch<T>(string inMiniGameID, Action<T> inSceneObjects, bool inPVP = false) where T : MiniGameBase
		{
			T game = NewGame(inMiniGameID, inSceneObjects, inPVP, inLaunch: true);
			Assert.Equal(ELevelType.MINIGAME, RoomManager.instance.CurrentLevelDef.levelType);
			return game;
		}

		private static C Child<C>(Component inParent, string inName) where C : Component
		{
			GameObject go = new GameObject(inName);
			go.transform.SetParent(inParent.transform, false);
			return go.AddComponent<C>();
		}

		private static GameObject Child(Component inParent, string inName)
		{
			GameObject go = new GameObject(inName);
			go.transform.SetParent(inParent.transform, false);
			return go;
		}

		private static GameObject Prefab(string inName, params Type[] inComponents)
		{
			GameObject go = new GameObject(inName, inComponents);
			go.SetActive(false);
			return go;
		}

		#region Scooped

		private static IceCreamCone Cone(Component inParent, string inName)
		{
			IceCreamCone cone = Child<IceCreamCone>(inParent, inName);
			cone.maxScoops = 7;
			cone.coneSuccessFX = Child(cone, "success");
			IceCreamScoop scoop = Prefab("scoop").AddComponent<IceCreamScoop>();
			scoop.iceCream = new IceCreamScoop.Scoop { scoop = Child(scoop, "iceCream") };
			scoop.iceCreamFail = new IceCreamScoop.Scoop { scoop = Child(scoop, "iceCreamFail") };
			scoop.toppings = Enumerable.Range(0, 3).Select(i => Child(scoop, "topping" + i)).ToArray();
			scoop.toppingsNoScoop = Enumerable.Range(0, 3).Select(i => Child(scoop, "toppingNoScoop" + i)).ToArray();
			scoop.toppingsFail = Enumerable.Range(0, 3).Select(i => Child(scoop, "toppingFail" + i)).ToArray();
			scoop.flavors = Enumerable.Range(0, 6).Select(i => new Material((Shader)null)).ToArray();
			scoop.fx = Enumerable.Range(0, 6).Select(i => Child(scoop, "fx" + i)).ToArray();
			cone.scoopPrefab = scoop;
			return cone;
		}

		[Fact]
		public void ScoopedFirstToFillTheFiveSeededConesWinsAndIsPaidTheWinnersGems()
		{
			ScoopedSelection[] counter = null;
			ScoopedGameManager game = Launch<ScoopedGameManager>("90150", g =>
			{
				g.gameCamera = Child<Camera>(g, "camera");
				g.gameCamera.transform.position = new Vector3(0f, 10f, 0f);
				g.gameCamera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
				g.keyCone = Cone(g, "keyCone");
				int n = 0;
				foreach (ScoopedGameManager.Player player in new[] { g.player1, g.player2 })
				{
					n++;
					player.position = Child(g, "seat" + n).transform;
					player.cone = Cone(g, "cone" + n);
					player.headTrackingBase = Child(g, "look" + n).transform;
					player.headTracker = Child<FollowTarget>(g, "head" + n);
					player.winnerFX = Child(g, "winner" + n);
					player.finishedCones = Enumerable.Range(0, 5).Select(i => Child<DisplayCone>(g, "done" + n + i)).ToArray();
					foreach (DisplayCone done in player.finishedCones)
						done.scoops = new DisplayScoop[0];
				}
				// The counter: a tub or a topping for each selection, on the game's touch layer.
				counter = Enumerable.Range(0, 9).Select(i =>
				{
					ScoopedSelection tub = Child<ScoopedSelection>(g, "tub" + i);
					tub.selectionType = (ScoopedSelectionType)i;
					tub.gameObject.layer = LayerMask.NameToLayer("MiniGame");
					tub.transform.position = new Vector3(i * 1.5f - 6f, 0f, 0f);
					tub.gameObject.AddComponent<BoxCollider>();
					return tub;
				}).ToArray();
			}, inPVP: true);
			int gems = UserInfo.Me.Gems;

			// The server pairs the player with a rival and gives the seed the five cones are built
			// from (sent again with "mr": offline the rivals' avatars, which the game waits for
			// before it builds the cones from the pairing's seed, cannot load yet), then starts.
			UserInfo me = UserInfo.Me.User;
			CoreMessageManager.SendMessageOld("Network.ms", "message", new[] { "ms", "-1", "90150", me.sfsUserId.ToString(), "999", me.CurrentAvInfo.invId.ToString(), me.UserName, "1", "rival", "4242" });
			ServerSays("mr", "4242");
			ServerSays("start");
			Player.RunSeconds(2f);
			var cones = (System.Collections.Generic.List<ScoopedSelectionType>[])typeof(ScoopedGameManager).GetField("_cones", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(game);
			Assert.Equal(new[] { 1, 2, 4, 5, 7 }, cones.Select(c => c.Count).ToArray());

			// A wrong tub empties the cone; then the player taps every cone's flavours and toppings
			// in order and fills the five cones first.
			Action<ScoopedSelectionType> tap = type =>
			{
				Vector3 p = game.gameCamera.WorldToScreenPoint(counter[(int)type].transform.position);
				Input.SetMouse(p, 0, true);
				Player.Step();
				Input.SetMouse(p, 0, false);
				Player.Step();
			};
			tap((ScoopedSelectionType)(((int)cones[0][0] + 1) % 6));
			Player.RunSeconds(1f);
			foreach (var cone in cones)
				foreach (ScoopedSelectionType type in cone)
				{
					tap(type);
					Player.RunSeconds(0.6f);
				}

			// The winner's gems (chart 27301: 15) come from the server.
			Assert.True(DenShopWorld.Wait(() => UserInfo.Me.Gems == gems + 15, 400));
			Assert.True(game.player1.winnerFX.activeSelf);
		}

		#endregion
	}
}
