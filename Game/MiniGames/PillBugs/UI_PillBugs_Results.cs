/*
 * Round results. Results computes the score as a per-bug value from balance data times remaining
 * bugs, plus the round score, then converts it to gems by a balance factor and grants them. A
 * failed round opens the retry popup. A won round saves unlock progress, high score, bug and gold
 * counts, and reports the three-gold-bug total. It then shows the results popup, first waiting for
 * the gift popup when the level earns an unclaimed prize. Enabling the screen clears the HUD's
 * fireworks flag.
 */
using System.Collections;
using UnityEngine;
using FENSANOR.NGUI;

namespace MiniGames.PillBugs
{
	public class UI_PillBugs_Results : MiniGameObject
	{
		PillBugsGameManager _gameManager;

		void OnEnable()
		{
			UI_PillBugs_HUD.instance.playFireworks = false;
		}

		public void Results()
		{
			_gameManager = MiniGameBase<PillBugsGameManager, PillBugsGameData>.instance;
			var balance = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("17985");
			int score = balance.Int; // how much each extra bug used is worth
			// For example, a value of 100 with 3 bugs left and round score 500 gives 800.
			score *= _gameManager.pillBugs;
			score = score + _gameManager.score;

			var gemBalance = ChartDataObject<MiniGameBalanceDef, MiniGameBalanceChartData>.GetDefWithDefID("17975");
			// Gems round to the nearest int; for example, 800 times 0.05 gives 40.
			var gems = Mathf.RoundToInt(score * gemBalance.Float);
			_gameManager.GiveGems(gems);

			if(_gameManager.winCondition == EWinCondition.FAILURE)
			{
				MiniGamePopupUIManager.PopupAlertChoiceRetryMenu(null, null);
			}
			else if(_gameManager.winCondition == EWinCondition.SUCCESS)
			{
				// Clearing level order n records n+1 unlocked levels; the session count only ever
				// grows.
				var unlockedCount = _gameManager.levelOrder + 1;
				_gameManager.sessionUnlockedLevelCount = Mathf.Max(_gameManager.sessionUnlockedLevelCount, unlockedCount);

				MiniGameUserData.PillBugs.SetLevelUnLockedCount(unlockedCount);
				bool isHighScore = score > MiniGameUserData.PillBugs.GetHighScore(_gameManager.levelOrder);
				MiniGameUserData.PillBugs.SetHighScore(_gameManager.levelOrder, score);
				MiniGameUserData.PillBugs.IncrementBugsHitCount(_gameManager.pegsHit);
				int GoldTracker = MiniGameUserData.PillBugs.CountThreeGoldBugLevels();
				//if hit 3 gold pegs, check if it's the first time they got 3 gold pegs
				if(MiniGameUserData.PillBugs.GetGoldBugCount(_gameManager.levelOrder) < 3 && _gameManager.goldPegsHit >= 3)
				{
					// The saved gold count is updated only after the achievement is sent, so a
					// level reaching three for the first time is added by hand.
					GoldTracker++;
				}
				MiniGameBase<PillBugsGameManager, PillBugsGameData>.instance.SendAchievementUpdate(GoldTracker, false);
				MiniGameUserData.PillBugs.SetGoldBugCount(_gameManager.levelOrder, _gameManager.goldPegsHit);


				int levelReward = -1;

				// Only the first matching unclaimed prize is chosen. The prize levels and
				// difficulty gates match the reward icons on the level select screen.
				if(!MiniGameUserData.PillBugs.GetPrizeLevelCompleted(0) && _gameManager.levelOrder == 5)
				{
					levelReward = 0;
				}
				else if(!MiniGameUserData.PillBugs.GetPrizeLevelCompleted(1) && _gameManager.levelOrder == 17)
				{
					levelReward = 1;
				}
				else if(!MiniGameUserData.PillBugs.GetPrizeLevelCompleted(2) && _gameManager.levelOrder == 29 && 
						(_gameManager.difficulty == (int) UI_PillBugs_DifficultySelect.EDifficulty.HARD || _gameManager.difficulty == (int) UI_PillBugs_DifficultySelect.EDifficulty.MEDIUM))
				{
					levelReward = 2;
				}
				else if(!MiniGameUserData.PillBugs.GetPrizeLevelCompleted(3) && _gameManager.levelOrder == 35 && _gameManager.difficulty == (int) UI_PillBugs_DifficultySelect.EDifficulty.HARD)
				{
					levelReward = 3;
				}

				if(levelReward >= 0)
				{
					// The high-score flag compares against the stored best read before
					// SetHighScore above wrote it.
					StartCoroutine(WaitForGiftPopup(levelReward, gems, score, isHighScore, string.Format(LocalizationChartData.GetString("27081"), _gameManager.levelName)));
				}
				else
				{
					StartCoroutine(ShowRoundResultsPopupDelayed(0.5f, gems, score, isHighScore, string.Format(LocalizationChartData.GetString("27081"), _gameManager.levelName)));
				}
			}
		}

		bool _giftPopupOpen;

		void OnGiftPopupClosed(AJPWWindow window)
		{
			window.OnCloseEvent.RemoveListener(OnGiftPopupClosed);
			_giftPopupOpen = false;
		}

		IEnumerator WaitForGiftPopup(int inLevelRewardIndex, int inGems, int inScore, bool inIsHighScore, string inTitle)
		{
			yield return new WaitForSeconds(0.5f);

			// The prize is marked claimed before the gift window is looked up.
			MiniGameUserData.PillBugs.SetPrizeLevelCompleted(inLevelRewardIndex);

			float timer = 0.0f;
			UI_Popup_Gift giftPopup = null;

			// Polls each frame for roughly five seconds for the gift window; if it never appears,
			// the results popup still follows.
			while(giftPopup == null && timer <= 5.0f)
			{
				timer += Time.deltaTime;

				giftPopup = AJPWWindowManager.GetWindow("UI_Popup_Gift") as UI_Popup_Gift;

				if(giftPopup)
				{
					_giftPopupOpen = true;
					// The listener clears the open flag and removes itself, which ends the
					// WaitWhile below.
					giftPopup.OnCloseEvent.AddListener(OnGiftPopupClosed);
				}
				else
				{
					yield return null;
				}
			}

			if(giftPopup != null)
			{
				yield return new WaitWhile(() => { return _giftPopupOpen; });
			}

			StartCoroutine(ShowRoundResultsPopupDelayed(0.5f, inGems, inScore, inIsHighScore, inTitle));
		}

		IEnumerator ShowRoundResultsPopupDelayed(float inDelay, int inGems, int inScore, bool inIsHighScore, string inTitle)
		{
			yield return new WaitForSeconds(inDelay);

			MiniGamePopupUIManager.PopupResultMultiLevel(inGems, inScore, inIsHighScore, inTitle, false);
		}
	}
}
