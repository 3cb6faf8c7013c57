/*
 * Forwards press events to the LongShot game manager. Presses are ignored until Update has found
 * the manager instance, and after that Update stops looking.
 */
using UnityEngine;


namespace MiniGames.LongShot
{
    public class LongShotTouchHandler : MonoBehaviour
    {
        private LongShotGameManager gameManager;
        public bool _gameStart;

       private void OnPress(bool isPressed)
       {
           if (_gameStart)
           {
               gameManager.ScreenPressed(isPressed);
           }
       }
       
        private void Update()
        {
            if (!_gameStart)
            {
                // Polls each frame because the instance may be null when this object first
                // updates.
                gameManager = LongShotGameManager.instance;
                if (gameManager != null)
                {
                    _gameStart = true;
                }
            }
        }
    }
}
