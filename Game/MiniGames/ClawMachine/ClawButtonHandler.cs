/*
 * Animates a physical drop button. It moves 0.1 world units down while pressed and back on
 * release, but only once a Claw3DGameManager instance exists.
 */
using UnityEngine;
using MiniGames.ClawMachine;


namespace MiniGames.ClawMachine
{
    public class ClawButtonHandler : MonoBehaviour
    {
        private bool _buttonDown = false;
        private bool _gameStart = false;
        public Transform button;
        private float buttonDownYPos;
        private Vector3 buttonStartPos;
        private Claw3DGameManager gameManager;

        private void Start()
        {
            buttonStartPos = button.position;
            // The pressed height is fixed from the world-space start position captured here.
            buttonDownYPos = button.position.y - 0.1f;
        }
        /// <summary>
        /// Only records the press state sent by the UI event system; Update applies it to the
        /// model.
        /// </summary>
        private void OnPress(bool isPressed)
        {
            if (isPressed)
            {
                _buttonDown = true;
            }
            else
            {
                _buttonDown = false;
            }
        }
        private void Update()
        {
            if (_gameStart)
            {
                if (_buttonDown)
                {
                    // Positions are in world space and reuse the saved start X and Z.
                    button.position = new Vector3(buttonStartPos.x, buttonDownYPos, buttonStartPos.z);

                }
                else
                {
                    button.position = buttonStartPos;
                }
            }
            else
            {
                // Polled every frame until the manager exists, and the button model stays still
                // until then.
                gameManager = Claw3DGameManager.instance;
                if (gameManager != null)
                {
                    _gameStart = true;
                }
            }
        }
    }
}
