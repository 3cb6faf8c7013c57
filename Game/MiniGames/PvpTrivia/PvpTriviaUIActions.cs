/*
 * Popup action handler for the trivia game. Its start method, the close callback assigned in the
 * editor and the green and red button overrides all do nothing.
 */
using UnityEngine;

namespace MiniGames.PvpTrivia
{
    public class PvpTriviaUIActions : MiniGameUIActions
    {
        private void Start()
        {

        }
    
        void PopupClosed() // callback assigned in editor
        {
            
        }

        public override void ButtonGreen(MiniGamePopupType inType)
        {
        }
	
        public override void ButtonRed(MiniGamePopupType inType)
        {
        }
    }

}
