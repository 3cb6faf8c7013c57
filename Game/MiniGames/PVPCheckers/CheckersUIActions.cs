/*
 * Handles the shared minigame popup buttons for checkers: both buttons unpause the game through
 * CheckerManager, and the green one also exits.
 */
using UnityEngine;

namespace MiniGames.PVPCheckers
{
	public class CheckersUIActions : MiniGameUIActions
	{
		private CheckerManager _game = null;

		private void Start()
		{
			_game = CheckerManager.instance;
		}

		private void PopupClosed()
		{
			_game.UnPause();
		}
		
		public override void ButtonGreen(MiniGamePopupType inType)
		{
			PopupClosed();
			
			_game.ExitGame();
		}

		public override void ButtonRed(MiniGamePopupType inType)
		{
			PopupClosed();
		}
	}
}
