/*
 * Turns mouse button state into board input every frame. While the button is held, a raycast from
 * the game camera against the touch and UI layers passes the hit point, with x negated, to
 * HandleTouchDown, so the marker follows a drag. On the first frame after release, HandleTouchUp
 * runs once.
 */
using UnityEngine;

namespace MiniGames.FourGem
{
    /// <summary>
    /// Input handler class to handle any touch/click events and pass it down to the gamemanager.
    /// </summary>
    public class FourGemInputHandler : MonoBehaviour
    {
        // Private
        private FourGemGameManager _game;
        /// <summary>
        /// True while a press is hitting the board; only then does release call HandleTouchUp.
        /// </summary>
        private bool _touchDown;

        /////////////////////
        // Unity Functions //
        /////////////////////

        private void Start()
        {
            _game = FourGemGameManager.instance;
            _touchDown = false;
        }

        private void Update()
        {
            // The release check comes first, so the frame after the button is let go ends the
            // touch before any new press is read.
            if (_touchDown && !Input.GetMouseButtonDown(0) && !Input.GetMouseButton(0))
            {
                _touchDown = false;
                _game.HandleTouchUp();
            }
            else if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))
            {
                _touchDown = true;
                HandleFourGemTouch(_touchDown, Input.mousePosition);
            }
        }

        private void HandleFourGemTouch(bool inTouchDown, Vector3 inTouchPos)
        {
            Ray ray = _game.gameCamera.ScreenPointToRay(inTouchPos);
            float length = _game.gameCamera.farClipPlane;
            int pegCollisionLayerMask = LayerMask.GetMask(new string[]
            {
                "TouchCollision",
                "MiniGameUI"
            });
            RaycastHit hit;

            // While chat choices are open, or when the ray misses, _touchDown is cleared, so the
            // release sends nothing.
            if (!_game.uiManager.ChatChoicesOpen && Physics.Raycast(ray, out hit, length, pegCollisionLayerMask))
            {
                Vector3 tappedPosition = new Vector3();

                // Negating x matches the negated _bugX values the manager uses for columns.
                tappedPosition.x = -hit.point.x;
                tappedPosition.y = hit.point.y;
                tappedPosition.z = 0;

                _game.HandleTouchDown(tappedPosition);
            }
            else
            {
                _touchDown = false;
            }
        }
    }
}
