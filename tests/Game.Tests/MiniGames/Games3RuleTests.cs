using System.Collections.Generic;
using MiniGames.Overflow;
using MiniGames.PhantomBlast;
using MiniGames.UI;
using UnityEngine;
using Xunit;
using static Game.Tests.MiniGames.Games3Scene;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rules of the minigames that run without the game's root: PhantomBlast's paged level select
	/// (the buttons show page and index of the level they stand for), Overflow's pipe path.
	/// </summary>
	public class Games3RuleTests
	{
		private static PhantomBlastUI_LevelButton NewLevelButton(string inName)
		{
			GameObject go = new GameObject(inName);
			PhantomBlastUI_LevelButton button = go.AddComponent<PhantomBlastUI_LevelButton>();
			button.pageText = new GameObject("page").AddComponent<UILabel>();
			button.buttonIndexText = new GameObject("index").AddComponent<UILabel>();
			return button;
		}

		[Fact]
		public void PhantomBlastLevelSelectShowsSevenLevelsOnTwoPagesOfFive()
		{
			Player.Reset();
			PagedLevelSelectScreen screen = new GameObject("levelSelect").AddComponent<PagedLevelSelectScreen>();
			PhantomBlastUI_LevelButton[] buttons = new PhantomBlastUI_LevelButton[5];
			screen.levelButtons = new GameObject[5];
			for (int i = 0; i < 5; i++)
			{
				buttons[i] = NewLevelButton("level" + i);
				screen.levelButtons[i] = buttons[i].gameObject;
			}
			screen.nextPageButton = new GameObject("next");
			screen.previousPageButton = new GameObject("prev");

			screen.Setup(7);
			Assert.Equal(2, screen.PageCount);
			Assert.Equal("1", buttons[0].pageText.text);
			Assert.Equal("5", buttons[4].buttonIndexText.text);
			Assert.True(screen.nextPageButton.activeSelf);
			Assert.False(screen.previousPageButton.activeSelf);

			// Page two holds levels 5 and 6 (shown as 2-1 and 2-2); the other buttons hide.
			screen.NextPage();
			Assert.Equal(1, screen.CurrentPage);
			Assert.Equal("2", buttons[1].pageText.text);
			Assert.Equal("2", buttons[1].buttonIndexText.text);
			Assert.Equal(6, screen.GetLevelForButton(1));
			Assert.True(buttons[1].gameObject.activeSelf);
			Assert.False(buttons[2].gameObject.activeSelf);
			Assert.False(screen.nextPageButton.activeSelf);
			Assert.True(screen.previousPageButton.activeSelf);

			// There is no third page.
			screen.NextPage();
			Assert.Equal(1, screen.CurrentPage);
		}

		private static OverflowTile Tile(OverflowTile.TileType inType, float inAngle)
		{
			OverflowTile tile = new GameObject(inType + "Tile").AddComponent<OverflowTile>();
			tile.type = inType;
			tile.tileGFXContainer = new GameObject("gfx");
			tile.TileEulerAngles = new Vector3(0f, inAngle, 0f);
			return tile;
		}

		[Fact]
		public void OverflowWaterFollowsThePipesAndSucceedsOnlyIntoAGoal()
		{
			Player.Reset();
			// Three rows of two, the start on the top row (row 2), the goal at row 0 column 1:
			// straight down, turn east, turn south into the goal.
			OverflowTile start = Tile(OverflowTile.TileType.Straight, 0f);
			OverflowTile turnEast = Tile(OverflowTile.TileType.Turn, 270f);
			OverflowTile turnSouth = Tile(OverflowTile.TileType.Turn, 90f);
			OverflowTile goal = Tile(OverflowTile.TileType.Empty, 0f);
			OverflowTile[] tiles = { Tile(OverflowTile.TileType.Straight, 90f), goal, turnEast, turnSouth, start, Tile(OverflowTile.TileType.Cross, 0f) };
			OverflowGrid grid = new GameObject("grid").AddComponent<OverflowGrid>();
			grid.width = 2;
			grid.height = 3;
			grid.goalTiles = new[] { goal };
			SetField(grid, "_tiles", tiles);
			SetField(grid, "_startTile", start);

			Assert.Equal(new[] { start, turnEast, turnSouth, goal }, grid.CreateWaterPath());

			// A turn pointing the wrong way blocks the water before the goal.
			turnSouth.TileEulerAngles = new Vector3(0f, 0f, 0f);
			List<OverflowTile> spilled = grid.CreateWaterPath();
			Assert.Equal(new[] { start, turnEast }, spilled);
			Assert.False(grid.IsGoalTile(spilled[spilled.Count - 1]));

			// A straight pipe lying across the flow blocks at once.
			start.TileEulerAngles = new Vector3(0f, 90f, 0f);
			Assert.Empty(grid.CreateWaterPath());
		}
	}
}
