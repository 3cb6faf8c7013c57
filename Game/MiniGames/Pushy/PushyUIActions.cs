/*
 * Handles the Pushy popup buttons: on start popups use the mini-game UI camera, both buttons
 * unpause the game, and green then also exits it.
 */
using UnityEngine;
using UnityEngine.UI;


namespace MiniGames.Pushy
{
    public class PushyUIActions : MiniGameUIActions
    {
		private PushyGameManager _game;

		#region BASE METHODS

		void Start()
		{
			_game = MiniGameBase<PushyGameManager, PushyGameData>.instance;

			MiniGamePopupUIManager.UseMiniGameUICamera(true);
		}
		#endregion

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
