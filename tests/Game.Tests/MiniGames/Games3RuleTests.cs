using MiniGames.PhantomBlast;
using MiniGames.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests.MiniGames
{
	/// <summary>
	/// Rules of the minigames P–Z that run without the game's root: PhantomBlast's paged level
	/// select (the buttons show page and index of the level they stand for).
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
	}
}
