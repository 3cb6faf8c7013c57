/*
 * Level select screen with paged levels. OnEnable subscribes to the page centerer and refreshes
 * every level button and reward icon, and OnDisable unsubscribes. Arrow buttons and manual
 * centering both go through ShowPage. ShowPage centers on a valid page, then enables each arrow
 * based on whichever page is centered, so an out-of-range target only refreshes the arrows.
 */
using UnityEngine;

namespace MiniGames.PillBugs
{
	public class UI_PillBugs_LevelSelect : MiniGameObject
	{
		public const int LevelsPerPage = 6;

		public UIButton pageButtonLeft;
		public UIButton pageButtonRight;

		public UICenterOnChild pageCenterer;
		public GameObject[] rewardIcons;
		public GameObject[] rewardRecievedIcons;
		public GameObject[] pages;
		public UI_PillBugs_Level[] levels;

		PillBugsGameManager gameManager;

		void OnEnable()
		{
			// On the first enable only, the manager is fetched and the arrows are set for page 0,
			// with left off and right on.
			if(!gameManager)
			{
				gameManager = MiniGameBase<PillBugsGameManager, PillBugsGameData>.instance;
				pageButtonLeft.isEnabled = false;
				pageButtonRight.isEnabled = true;
			}

			if(pageCenterer != null)
			{
				pageCenterer.onCenter += OnCenteredCallback;
			}

			UpdateLevels();
		}

		void OnDisable()
		{
			if(pageCenterer != null)
			{
				pageCenterer.onCenter -= OnCenteredCallback;
			}
		}

		void OnCenteredCallback(GameObject centeredObject)
		{
			int targetPage = -1;

			for(int i = 0; i < pages.Length; i++)
			{
				if(centeredObject == pages[i])
				{
					targetPage = i;
					break;
				}
			}

			ShowPage(targetPage);
		}

		/// <summary>
		/// Next page index from the centered page; if no page is centered, the target stays -1 and
		/// only the arrows update.
		/// </summary>
		public void BtnClicked_PageNext()
		{
			GameObject curPage = pageCenterer.centeredObject;
			int targetPage = -1;

			for(int i = 0; i < pages.Length; i++)
			{
				if(curPage == pages[i])
				{
					targetPage = i + 1;
					break;
				}
			}

			ShowPage(targetPage);
		}

		public void BtnClicked_PagePrior()
		{
			GameObject curPage = pageCenterer.centeredObject;
			int targetPage = -1;

			for(int i = 0; i < pages.Length; i++)
			{
				if(curPage == pages[i])
				{
					targetPage = i - 1;
					break;
				}
			}

			ShowPage(targetPage);
		}
		
		void UpdateLevels()
		{
			for(int i = 0; i < levels.Length; i++)
			{
				levels[i].UpdateLevel();

				// Reward slots 0 to 3 are refreshed when the loop reaches level entries 5, 17, 29
				// and 35. Slot 2 needs medium or hard and slot 3 needs hard; otherwise both icons
				// of that slot are hidden.
				if(i == 5)
				{
					updateReward(0, MiniGameUserData.PillBugs.GetPrizeLevelCompleted(0));
				}
				else if(i == 17)
				{
					updateReward(1, MiniGameUserData.PillBugs.GetPrizeLevelCompleted(1));
				}
				else if(i == 29)
				{
					if(gameManager.difficulty == (int) UI_PillBugs_DifficultySelect.EDifficulty.HARD || gameManager.difficulty == (int) UI_PillBugs_DifficultySelect.EDifficulty.MEDIUM )
					{
						updateReward(2, MiniGameUserData.PillBugs.GetPrizeLevelCompleted(2));
					}
					else
					{
						rewardIcons[2].SetActive(false);
						rewardRecievedIcons[2].SetActive(false);
					}
				}
				else if(i == 35)
				{
					if(gameManager.difficulty == (int) UI_PillBugs_DifficultySelect.EDifficulty.HARD)
					{
						updateReward(3, MiniGameUserData.PillBugs.GetPrizeLevelCompleted(3));
					}
					else
					{
						rewardIcons[3].SetActive(false);
						rewardRecievedIcons[3].SetActive(false);
					}
				}
			}
		}

		void updateReward(int inReward, bool inRecieved)
		{
			// Exactly one icon of the pair shows: the pending icon before the prize is claimed,
			// the received icon after.
			rewardIcons[inReward].SetActive(!inRecieved);
			rewardRecievedIcons[inReward].SetActive(inRecieved);
		}

		public void BtnClicked_Close()
		{
			gameManager.OpenUI(PillBugsGameManager.EUI.DIFFICULTY);
		}

		public void ShowPage(int inPage)
		{
			if(inPage >=0 && inPage < pages.Length)
			{
				var page = pages[inPage];

				if(page != pageCenterer.centeredObject)
				{
					pageCenterer.CenterOn(page.transform);
				}
			}

			// Pages must be non-empty, since the first and last entries are read here.
			pageButtonLeft.isEnabled = (pageCenterer.centeredObject != pages[0]);
			pageButtonRight.isEnabled = (pageCenterer.centeredObject != pages[pages.Length-1]);
		}
	}
}
