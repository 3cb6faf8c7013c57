using UnityEngine;

namespace MiniGames.UI
{
	/// <summary>
	/// A level select screen that shows the levels a page at a time on a fixed row of buttons.
	/// Each button holds a component implementing IPagedLevelSelectButtonHelper, which is told the
	/// level it stands for and the page size; buttons past the last level are hidden.
	/// </summary>
	public class PagedLevelSelectScreen : MonoBehaviour
	{
		public GameObject[] levelButtons;

		public GameObject nextPageButton;

		public GameObject previousPageButton;

		private int _levelCount;

		private int _page;

		public int LevelsPerPage
		{
			get { return levelButtons != null ? levelButtons.Length : 0; }
		}

		public int PageCount
		{
			get { return LevelsPerPage > 0 ? (_levelCount + LevelsPerPage - 1) / LevelsPerPage : 0; }
		}

		public int CurrentPage
		{
			get { return _page; }
		}

		public void Setup(int inLevelCount)
		{
			_levelCount = inLevelCount;
			ShowPage(_page);
		}

		public void NextPage()
		{
			ShowPage(_page + 1);
		}

		public void PreviousPage()
		{
			ShowPage(_page - 1);
		}

		/// <summary>
		/// The zero-based level the button at inButtonIndex stands for on the current page.
		/// </summary>
		public int GetLevelForButton(int inButtonIndex)
		{
			return _page * LevelsPerPage + inButtonIndex;
		}

		public void ShowPage(int inPage)
		{
			int perPage = LevelsPerPage;
			if (perPage == 0)
			{
				return;
			}
			_page = Mathf.Clamp(inPage, 0, Mathf.Max(0, PageCount - 1));

			for (int i = 0; i < perPage; i++)
			{
				GameObject button = levelButtons[i];
				if (button == null)
				{
					continue;
				}
				int level = GetLevelForButton(i);
				bool shown = level < _levelCount;
				button.SetActive(shown);
				if (shown)
				{
					IPagedLevelSelectButtonHelper helper = button.GetComponent<IPagedLevelSelectButtonHelper>();
					if (helper != null)
					{
						helper.SetButtonLevel(level, perPage);
					}
				}
			}

			if (nextPageButton)
			{
				nextPageButton.SetActive(_page < PageCount - 1);
			}
			if (previousPageButton)
			{
				previousPageButton.SetActive(_page > 0);
			}
		}
	}
}
