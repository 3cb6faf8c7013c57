using System.Linq;
using Game.Tests.DenShop;
using MiniGames.TreasureHunt;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	public partial class Games5RoundTests
	{
		#region TreasureHunt

		[Fact]
		public void TreasureHuntKeysLiftTheFogChestsAreClaimedInRevealOrderThenTheHuntEnds()
		{
			// The hunt's "start" puts the player's avatar (actor def 22116) on the board: the start's
			// actor prefabs answer the bundle.
			AssetBundle.assetResolver = GameStart.Prefabs.Resolve;
			try
			{
				PlayAHunt();
			}
			finally
			{
				AssetBundle.assetResolver = null;
			}
		}

		private void PlayAHunt()
		{
			DenShopWorld.Chart<TreasureHuntDef, TreasureHuntChartData>("DefID,Name,AllowedAvatars\n5001,TestHunt,\n");
			TreasureHuntsGameManager game = Launch<TreasureHuntsGameManager>("20979", g =>
			{
				FillScene(g);
				g.input = g.gameObject.AddComponent<TreasureHuntsInputHandler>();
				GameObject fog = Prefab("fog");
				Child(fog.transform, "Lock_Box").AddComponent<Animator>();
				g._objFog = new[] { fog };
				foreach (string chest in new[] { "_objTreasureChest", "_objTreasureChestItem", "_objTreasureChestSapphire" })
				{
					GameObject prefab = Prefab(chest);
					Child(prefab.transform, "Treasure_Chest").AddComponent<Animator>();
					SetSceneField(g, chest, prefab);
				}
				g.uiManager = Child<TreasureHunts_UI_Manager>(g, "ui");
				FillScene(g.uiManager);
				g.uiManager.closeButton = Child<UIButton>(g.uiManager, "close");
				g.uiManager.popup_treasureHuntCongratulations.SetActive(false);
				g.uiManager.moreInfo = Child<UI_MoreInfo>(g.uiManager, "moreInfo");
				g.uiManager.moreInfo.label = Child<UILabel>(g.uiManager.moreInfo, "label");
			});

			// The start's managers that put an actor on the board.
			GameObject managers = new GameObject("actorManagers");
			managers.AddComponent<BundleManager>();
			managers.AddComponent<AvatarManager>();
			new GameObject("UI_Actor_Canvas").AddComponent<UI_Actor_Canvas>();
			Player.Run(10);

			// The player picks the hunt: the server deals the keys and hides the gem chests.
			string[] start = null;
			CoreMessageManager.AddListener("Network.mm", m =>
			{
				string[] data = m.GetParam<string[]>("message");
				if (data[2] == "start")
					start = data;
			});
			int gems = UserInfo.Me.Gems;
			game.uiManager.HandleBtnClicked_StartHunt(TreasureHuntChartData.GetDefWithDefID("5001"));
			Assert.True(Player.RunUntil(() => start != null && game.CanTouchTap(), 30));
			Assert.Equal(start[4], game.uiManager.labelKeys.text);

			// Each tap on fog uses a key: the three chests (cells row*5+column) and two empty cells;
			// a tap with no key left does nothing.
			int[] chests = { int.Parse(start[7]), int.Parse(start[9]), int.Parse(start[11]) };
			int[] empties = Enumerable.Range(0, 20).Where(c => !chests.Contains(c)).Take(2).ToArray();
			foreach (int cell in chests.Concat(empties).Concat(new[] { empties[0] + 1 }))
				game.HandleTouchTap(new Vector3(cell % 5, 0f, -(cell / 5)));
			Assert.Equal("0", game.uiManager.labelKeys.text);

			// The chests open one at a time, each claimed from the server; the hunt ends when all
			// are claimed: 25 gems a chest and 5 to 15 an empty cell, paid by the server.
			Assert.True(Player.RunUntil(() => game.uiManager.popup_treasureHuntCongratulations.activeSelf, 600));
			Assert.InRange(UserInfo.Me.Gems - gems, 75 + 10, 75 + 30);
		}

		#endregion
	}
}
