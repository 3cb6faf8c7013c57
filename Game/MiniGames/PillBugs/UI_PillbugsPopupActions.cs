/*
 * Handles popup button presses for this game, and every button unpauses first. Green plays the
 * next level, opens results or replays, depending on the popup type. Blue opens level select. Red
 * exits only from the horizontal fun-fact results popup.
 */
using UnityEngine;

namespace MiniGames.PillBugs
{
	public class UI_PillbugsPopupActions : MiniGameUIActions
	{
		PillBugsGameManager _game;

		void Start()
		{
			_game = MiniGameBase<PillBugsGameManager, PillBugsGameData>.instance;
			MiniGamePopupUIManager.UseMiniGameUICamera(true);
		}

		public override void ButtonGreen(MiniGamePopupType inType)
		{
			_game.UnPause();

			if(inType == MiniGamePopupType.ResultMultiLevelNoQuit)
			{
				_game.PlayNextLevel();
			}
			else if(inType == MiniGamePopupType.ResultSingleRoundFunFact)
			{
				_game.OpenUI(PillBugsGameManager.EUI.RESULTS);
			}
			else
			{
				_game.Replay();
			}
		}

		public override void ButtonBlue(MiniGamePopupType inType)
		{
			_game.UnPause();
			_game.OpenUI(PillBugsGameManager.EUI.LEVEL_SELECT);
		}

		public override void ButtonRed(MiniGamePopupType inType)
		{
			_game.UnPause();

			if(inType == MiniGamePopupType.ResultMultiLevelFunFactHoriz)
			{
				_game.ExitGame();
			}
		}

		public override void ButtonX(MiniGamePopupType inType)
		{
			_game.UnPause();
		}
	}
}
