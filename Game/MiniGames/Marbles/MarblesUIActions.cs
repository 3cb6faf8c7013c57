/*
 * Handles the marbles popup buttons. Both buttons unpause the game through the cached manager, and
 * the green button then exits the game.
 */
using UnityEngine;

namespace MiniGames.Marbles
{
    public class MarblesUIActions : MiniGameUIActions
    {
        private MarblesGameManager _game;
        
        private void Start()
        {
            _game = MarblesGameManager.instance;
        }

        private void PopupClosed()
        {
            _game.UnPause();
        }

        public override void ButtonGreen(MiniGamePopupType inType)
        {
            // Unpausing runs before ExitGame, so the game leaves the paused state before it exits.
            PopupClosed();
            _game.ExitGame();
        }

        public override void ButtonRed(MiniGamePopupType inType)
        {
            PopupClosed();
        }
    }
}
