/*
 * Routes the results popup's buttons to the game manager and the UI manager. Every button first
 * runs OnPopupClosed, which unpauses the game and brings back the close and new-game buttons.
 * Green then either finishes the fun-fact step or replays, red quits, and X does nothing more.
 */
using UnityEngine;

namespace MiniGames.FallingPhantoms
{
    public class FallingPhantomsUIActions : MiniGameUIActions
    {
        FallingPhantomsGameManager _game;
        FallingPhantomsUIManager _ui;
        
        void Start()
        {
            _game = FallingPhantomsGameManager.instance;
            
            // _ui is looked up only when a game manager exists; otherwise it stays null.
            if(_game)
            {
                _ui = _game.uiManager;
            }
        }
        
        /// <summary>
        /// Undoes what ShowRoundResults and BtnClicked_TryClose hide, and resumes the game.
        /// </summary>
        void OnPopupClosed()
        {
            _game.UnPause();
            
            _ui.ShowCloseButton();
            _ui.newGameButton.gameObject.SetActive(true);
        }
        
        public override void ButtonGreen (MiniGamePopupType inType)
        {
            OnPopupClosed();
            
            // Only the single-round fun-fact popup moves on to OnFactsDone; every other popup type
            // treats green as replay.
            if(inType == MiniGamePopupType.ResultSingleRoundFunFact)
            {
                _game.OnFactsDone();
            }
            
            else
            {
                _ui.BtnClicked_Replay();
            }
        }
        
        public override void ButtonRed (MiniGamePopupType inType)
        {
            OnPopupClosed();
            
            if(_ui)
            {
                _ui.BtnClicked_QuitConfirmationYes();
            }
        }
        
        public override void ButtonX (MiniGamePopupType inType)
        {
            OnPopupClosed();
        }
    }
}
