using System;
using System.Collections.Generic;
using System.Linq;
using MiniGames;
using MiniGames.BestDressed;
using Game.Tests.Screens;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// A round of the best dressed contest, run by the server: the player is seated with the
	/// server's AI players, dresses up, votes, and is paid by the rank of the votes the server
	/// counted.
	/// </summary>
	public class BestDressedTests : MiniGameTestBase
	{
		[Fact]
		public void BestDressedServerCountsTheVotesAndThePlayerIsPaidByTheRankOfTheirVotes()
		{
			// The program as the start runs it (its windows and the avatar viewer), in the hub, for a
			// new player with no clothes: the contest dresses its AI players from its own clothing.
			Boot();
			Assert.Empty(UserInfo.Me.avatarAccessories);
			int gems = UserInfo.Me.Gems;

			// The games list's launch: the join, then the contest's level from the start's scenes.
			BestDressedGameManager game = FromStart<BestDressedGameManager>("90102");

			string[] results = null;
			CoreMessageManager.AddListener("Network.mm", m =>
			{
				string[] data = m.GetParam<string[]>("message");
				if (data.Length > 2 && data[2] == "sr")
					results = data;
			});

			// The server seats the player, fills the other seats and gives the round's theme;
			// once it starts the player dresses up and says so.
			Assert.True(Player.RunUntil(() => game.customizerActive, 900));
			Assert.True(Player.RunUntil(() => game.avatarCustomizer != null, 300));

			// The wardrobe: the player turns its pages to the plain hat and wears it, then a scarf
			// from the first page, each by its item's press: both are worn. The scarf's press again
			// takes off the scarf alone; a third press wears it again.
			UI_Window_AvatarClothing wardrobe = game.avatarCustomizer.windowClothing;
			UI_PageSystem pages = wardrobe.GetComponentInChildren<UI_PageSystem>();
			Player.Run(30);
			for (int i = 0; i < 5 && Item(wardrobe, "Hat") == null; i++)
				Press(pages.btnPageR);
			UI_AvatarAccessoryItem hatItem = Item(wardrobe, "Hat");
			ClothingInfo hat = hatItem.AccessoryInfo;
			Press(hatItem.gameObject);
			while (pages.btnPageL.activeInHierarchy)
				Press(pages.btnPageL);
			UI_AvatarAccessoryItem scarfItem = Item(wardrobe, "Focused Scarf");
			ClothingInfo scarf = scarfItem.AccessoryInfo;
			Press(scarfItem.gameObject);
			ActorInfo worn = UI_AvatarViewer.instance.spawnedAvatar.info;
			Assert.True(worn.IsEquipped(hat.invId) && worn.IsEquipped(scarf.invId));
			Assert.Equal(2, UI_AvatarViewer.instance.spawnedPlayer.AttachedAccessories.Count);
			Press(scarfItem.gameObject);
			Assert.True(worn.IsEquipped(hat.invId));
			Assert.False(worn.IsEquipped(scarf.invId));
			Press(scarfItem.gameObject);
			game.uiManager.confirmDressedYourBest();
			// On the stage the player's avatar wears both.
			Player.Run(30);
			Assert.Equal(new[] { hat.invId, scarf.invId }, game.bestDressedAvatar.overrideAccessories.Select(c => c.invId).OrderBy(id => id));

			// The vote: the player votes for seat 4; the AI players' votes go with it.
			Player.Run(30);
			game.voteForPlayer4();
			Assert.True(Player.RunUntil(() => results != null, 120));
			// Nothing thrown, and the nine AI players wear the contest's clothing.
			Assert.DoesNotContain(ScreenWorld.Logs, l => l.Contains("Exception"));
			Assert.True(UnityEngine.Object.FindObjectsOfType<ActorBase>().Count(a => a.Mesh != null && a.Mesh.GetAllAttachedAccessoryInfos().Count > 0) >= 9);

			// The server's count: the player (seat 0) and the AI players in seats 1-9. The
			// player voted, so they are paid by the rank of their votes: 200 for the most,
			// then 150, 125, 100, 75, 50 and 25 gems, ties sharing the higher rank.
			int mine = int.Parse(results[5]);
			Assert.Equal("1", results[6]);
			List<int> votes = new List<int> { mine };
			for (int seat = 1; seat < 10; seat++)
				votes.Add(int.Parse(results[8 + 2 * seat]));
			Assert.Equal(10, votes.Sum());
			int rank = votes.Count(v => v > mine);
			int[] gemsByRank = { 200, 150, 125, 100, 75, 50, 25 };
			Player.RunSeconds(15f);
			Assert.Equal(gemsByRank[Math.Min(rank, 6)], UserInfo.Me.Gems - gems);
		}

		/// <summary>The wardrobe's item of that name on the page shown, or null.</summary>
		private static UI_AvatarAccessoryItem Item(UI_Window_AvatarClothing inWardrobe, string inName)
		{
			return inWardrobe.GetComponentsInChildren<UI_AvatarAccessoryItem>().FirstOrDefault(i => i.name == inName);
		}

		/// <summary>The player's press of a button or an item (the UI camera's click).</summary>
		private static void Press(GameObject inButton)
		{
			UICamera.Click(inButton);
			Player.Run(10);
		}
	}
}
