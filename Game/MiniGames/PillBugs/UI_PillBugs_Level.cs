/*
 * One level button on the select screen. UpdateLevel fetches the manager on its first call and
 * shows the stored high score only when it is above zero. Order 0 is always unlocked, and later
 * levels unlock from the saved progress of the previous level plus this session's count. The gold
 * badge shows when exactly three gold bugs were saved. Clicks on a locked button are ignored.
 */
using UnityEngine;

namespace MiniGames.PillBugs
{
	public class UI_PillBugs_Level : MonoBehaviour
	{
		public UIButton levelButton;
		public UISprite spriteBackground;
		public UILabel labelLevel;
		public UILabel labelScore;

		public GameObject groupUnlocked;
		public GameObject groupGoldbug;

		public int levelIndex;
		public int levelOrder;

		private PillBugsGameManager _game;

		public void BtnClicked_Level()
		{
			if(!_unlocked)
			{
				return;
			}

			_game.PlayLevel(levelOrder, levelIndex);
		}

		private bool _unlocked;

		public void UpdateLevel()
		{
			if(!_game)
			{
				_game = MiniGameBase<PillBugsGameManager, PillBugsGameData>.instance;
				// The label is set once, from the level data entry at levelOrder.
				labelLevel.text = _game.pillBugsData.gamedata[levelOrder].level;
			}

			var score = MiniGameUserData.PillBugs.GetHighScore(levelOrder);

			if(score > 0)
			{
				SharedUtils.SetActiveUI(labelScore.gameObject, true);
				labelScore.text = SharedUtils.FormatNumber(score);
			}
			else
			{
				SharedUtils.SetActiveUI(labelScore.gameObject, false);
			}

			if(levelOrder == 0)
			{
				_unlocked = true;
			}
			else
			{
				_unlocked = MiniGameUserData.PillBugs.IsLevelUnLocked(levelOrder - 1, _game.sessionUnlockedLevelCount);
			}

			levelButton.isEnabled = _unlocked;

			SharedUtils.SetActiveUI(groupUnlocked, !_unlocked);
			SharedUtils.SetActiveUI(groupGoldbug, (MiniGameUserData.PillBugs.GetGoldBugCount(levelOrder) == 3));

		}
	}
}
