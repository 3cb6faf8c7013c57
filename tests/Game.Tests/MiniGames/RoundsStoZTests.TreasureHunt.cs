using System.Linq;
using MiniGames;
using MiniGames.TreasureHunt;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	public partial class RoundsStoZTests
	{
		#region TreasureHunt

		[Fact]
		public void TreasureHuntFromTheHudKeysLiftTheFogChestsAreClaimedInRevealOrderThenTheHuntIsDoneForTheDay()
		{
			// The HUD's treasure hunt button opens the hunt's level with today's hunt listed.
			UI_HUD.instance.BtnClicked_TreasureHunts();
			Assert.True(Player.RunUntil(() => MiniGameBase.baseInstance is TreasureHuntsGameManager && MiniGameBase.baseInstance.IsManagedStarted, 600));
			TreasureHuntsGameManager game = (TreasureHuntsGameManager)MiniGameBase.baseInstance;
			TreasureHunts_UI_Manager ui = game.uiManager;
			Assert.True(Player.RunUntil(() => ui.popup_treasureHuntSelectionWindow.activeSelf, 60));
			TreasureHuntSelectionItem hunt = ui.gridSelection.GetComponentInChildren<TreasureHuntSelectionItem>();

			// The player picks the hunt: the server deals the keys and hides the gem chests.
			string[] start = null;
			CoreMessageManager.AddListener("Network.mm", m =>
			{
				string[] data = m.GetParam<string[]>("message");
				if (data[2] == "start")
					start = data;
			});
			int gems = UserInfo.Me.Gems;
			hunt.BtnClicked_GO();
			Assert.True(Player.RunUntil(() => start != null && game.CanTouchTap(), 60));
			Assert.Equal(start[4], ui.labelKeys.text);

			// Each tap on the board's fog uses a key: the three chests (cells row*5+column) and two
			// empty cells; a tap with no key left does nothing.
			int[] chests = { int.Parse(start[7]), int.Parse(start[9]), int.Parse(start[11]) };
			int[] empties = Enumerable.Range(0, 20).Where(c => !chests.Contains(c)).Take(3).ToArray();
			foreach (int cell in chests.Concat(empties))
			{
				Tap(Screen(game.gameCamera, new Vector3(cell % 5, 0f, -(cell / 5))));
				Player.Run(2);
			}
			Assert.Equal("0", ui.labelKeys.text);

			// The chests open one at a time, each claimed from the server; the hunt ends when all
			// are claimed: 25 gems a chest and 5 to 15 an empty cell, paid by the server.
			Assert.True(Player.RunUntil(() => ui.popup_treasureHuntCongratulations.activeSelf, 600));
			Assert.InRange(UserInfo.Me.Gems - gems, 75 + 10, 75 + 30);

			// Today's hunt is done: the list is empty, and the HUD has no hunt left for today.
			ui.BtnClicked_Closed();
			Player.Run(5);
			Assert.Empty(ui.gridSelection.GetComponentsInChildren<TreasureHuntSelectionItem>());
			ui.BtnClicked_CloseTreasureHuntSelectionWindow();
			Assert.True(BackInTheHub());
			Assert.Empty(UI_HUD.instance.GetTreasureHuntsAvailableToday(false));
		}

		#endregion
	}
}
