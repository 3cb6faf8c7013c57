/*
 * Routes Phantom Runner popup buttons: each first unpauses the game and shows the close button,
 * then green replays or clears the fun-fact flag, and red confirms quitting.
 */
using MiniGames.PhantomRunner;
using UnityEngine.UI;

namespace MiniGames.PhantomRunner {
    public class PhantomRunUIActions : MiniGameUIActions {
		private PhantomRunGameManager _game;
		private PhantomRunUIManager _ui;

		private void Start () {
			_game = PhantomRunGameManager.instance;

			// The handlers below use both fields without checks, so a game instance must exist
			// when Start runs.
			if (_game) {
				_ui = _game.uiManager;
			}
		}

		private void PopupClosed () {
			_game.UnPause ();
			_ui.ShowCloseButton ();
		}

		public override void ButtonGreen (MiniGamePopupType inType) {
			PopupClosed ();

			if (inType == MiniGamePopupType.ResultSingleRoundFunFact) {
				_game.FactUIOpen = false;
			} else {
				_ui.BtnClicked_Replay ();
			}
		}

		public override void ButtonRed (MiniGamePopupType inType) {
			PopupClosed ();
			_ui.BtnClicked_QuitConfirmYes ();
		}

		public override void ButtonBlue (MiniGamePopupType inType) {
			PopupClosed ();
		}

		public override void ButtonX (MiniGamePopupType inType) {
			PopupClosed ();
		}
	}
}
