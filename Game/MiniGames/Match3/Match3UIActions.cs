/*
 * Routes popup button presses for the match-3 game: every button first unpauses the game and then
 * acts on it, and the green button chooses its action by popup type.
 */
using UnityEngine;

namespace MiniGames.Match3
{
	public class Match3UIActions : MiniGameUIActions
	{
		Match3GameManager _game = null;

		void Start()
		{
			_game = MiniGameBase<Match3GameManager, Match3Data>.instance;
		}

		// also used for button X
		void PopupClosed()
		{
			// unpause the game!
			_game.UnPause();
		}

		public override void ButtonGreen( MiniGamePopupType inType )
		{
			PopupClosed();
			// The retry-menu popup returns to level selection; the X variant and any other popup
			// type restart through RestartLevel, which picks a random level.
			switch(inType) {
                case MiniGamePopupType.AlertChoiceRetryMenu: {
                    _game.GoToLevelSelection();
                    break;
                }
                default:
                case MiniGamePopupType.AlertChoiceRetryMenuX: {
                    _game.RestartLevel();
                    break;
                }
			}
		}

		public override void ButtonBlue( MiniGamePopupType inType )
		{
			PopupClosed();
			_game.GoToLevelSelection();
		}

		public override void ButtonX( MiniGamePopupType inType )
		{
			PopupClosed();
			_game.ExitGame();
		}

	}
}
