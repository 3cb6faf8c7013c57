/*
 * Handles the game's popup buttons: both unpause the cached game instance, and the green button
 * then exits the game.
 */
using UnityEngine;

namespace MiniGames.Scooped
{
	public class ScoopedUIActions : MiniGameUIActions
	{
		ScoopedGameManager _game;

		void Start ()
		{
			_game = ScoopedGameManager.instance;
		}

		void PopupClosed()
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
