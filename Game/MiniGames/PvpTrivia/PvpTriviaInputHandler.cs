using UnityEngine;

namespace MiniGames.PvpTrivia
{
    #region PvpTrivia Input Handler
    
    /// <summary>
    /// Handles the mouse or touch input used by the trivia game.
    /// </summary>
    public class PvpTriviaInputHandler : MonoBehaviour
    {
        /// <summary>
        /// Taken from the singleton in Start, so the manager must exist before this component
        /// starts.
        /// </summary>
        PvpTriviaGameManager    _game       = null;
        bool                    _touchDown  = false;

        /// <summary>
        /// Grab the game manager instance.
        /// </summary>
        private void Start()
        {
			_game = PvpTriviaGameManager.instance;
            _touchDown = false;
        }
    
        /// <summary>
        /// Called every frame.
        /// </summary>
        private void Update()
        {
            // Were we in touch down, but we have moved off of the object?
            if (_touchDown && !Input.GetMouseButtonDown(0) && !Input.GetMouseButton(0))   // False for mobile
            {
                _touchDown = false;
                _game.HandleTouchUp();
            }
            // Are we in a touch state?
            else if (Input.GetMouseButtonDown(0) || Input.GetMouseButton(0))  // True for mobile
            {
                _touchDown = true;
                // Raycasts on every frame the button is held, not only on the first press.
                HandlePvpTriviaTouch(_touchDown, Input.mousePosition);
            }
        }
    
        /// <summary>
        /// Handle the touch.
        /// </summary>
        /// <param name="inTouchDown">When true, we are in touch down mode.</param>
        /// <param name="inTouchPos">Location of the touch.</param>
        private void HandlePvpTriviaTouch(bool inTouchDown, Vector3 inTouchPos)
        {
            Ray ray = _game.gameCamera.ScreenPointToRay(inTouchPos);
            float distance = _game.gameCamera.farClipPlane;
            // Only colliders on the TouchCollision layer are hit. The ray range is limited to the
            // camera's far clip plane.
            int layerMask = LayerMask.GetMask("TouchCollision");
            
            RaycastHit hitInfo;
            if (Physics.Raycast(ray, out hitInfo, distance, layerMask))
            {
                Vector3 hitPosition = Vector3.zero;
                // X is mirrored and Z is flattened before the point is handed to the game.
                hitPosition.x = -hitInfo.point.x;
                hitPosition.y = hitInfo.point.y;
                hitPosition.z = 0.0f;
                _game.HandleTouchDown(hitPosition);
            }
        }
    }
    #endregion
}
