/*
 * Moves the Breakout paddle horizontally using the keyboard axis on non-mobile platforms, or a
 * single touch or mouse drag. For drags, the offset between paddle and pointer is captured at
 * press time, so the paddle follows without jumping to the finger. Every position is clamped to
 * plus or minus MaxLeftRightPaddle. The paddle and camera must be assigned before Update runs.
 */
using FENSANOR.NGUI;
using UnityEngine;

namespace MiniGames.Breakout
{
    public class BreakoutInputHandler : MonoBehaviour
    {
        public float MaxLeftRightPaddle { get; set; }



        public BreakoutPaddle paddle { get; set; }

        public Camera gameCamera;

        Vector3 _t0, _t0start;
        Vector3 _startPos, _currentPos;

        bool _holding;

        [SerializeField] private float _paddleKeyboardMoveSpeed = 10.0f;

        /// <summary>
        /// Clears any drag left over from before the handler was disabled.
        /// </summary>
        void OnEnable()
        {
            _holding = false;
        }

        /// <summary>
        /// The keyboard takes priority only when there is no touch and no mouse button held.
        /// Otherwise touch wins over the mouse. When there is no input at all, movement stops.
        /// </summary>
        void Update()
        {
            // Keyboard Input
            if (!CorePlatformUtils.IsMobile && (Input.GetAxisRaw("Horizontal") != 0 && Input.touchCount == 0) && !Input.GetMouseButton(0))
            {
                _holding = true;
            }
            // either touch or mouse (mouse is treated as one touch, see below).
            else if (Input.touchCount != 0 || Input.GetMouseButton(0))
            {
                if (Input.touchCount != 0)
                {
                    _holding = true;
                    _t0 = Input.GetTouch(0).position;
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        startClick();
                    }
                    else if (Input.GetTouch(0).phase == TouchPhase.Ended)
                    {
                        endClick();
                    }
                }
                else if (Input.GetMouseButton(0))
                {
                    _holding = true;
                    _t0 = Input.mousePosition;
                    if (Input.GetMouseButtonDown(0))
                    {
                        startClick();
                    }
                }
            }
            else
            {
                _holding = false;
            }

            if (_holding)
            {
                movePaddle();
            }
        }

        void endClick()
        {
            _holding = false;
        }

        /// <summary>
        /// Stores the paddle's screen position and the world offset from the pointer to the paddle.
        /// Example: a paddle at x 2 with the pointer at x 1.5 gives an offset of 0.5, so the paddle
        /// stays 0.5 to the right while dragging.
        /// </summary>
        void startClick()
        {
            _holding = true;
            _startPos = gameCamera.WorldToScreenPoint(paddle.transform.position);
            _t0start = paddle.transform.position - gameCamera.ScreenToWorldPoint(new Vector3(_t0.x, _startPos.y, _startPos.z));
        }
        void movePaddle()
        {
            if (!CorePlatformUtils.IsMobile)
            {
                if ((Input.GetAxisRaw("Horizontal") != 0 && Input.touchCount == 0) && !Input.GetMouseButton(0))
                {
                    _currentPos = paddle.transform.position;
                    // Scales the step by deltaTime, so the speed is in units per second and does not
                    // depend on the frame rate.
                    paddle.transform.position = new Vector3(Mathf.Clamp(_currentPos.x + Input.GetAxisRaw("Horizontal") * _paddleKeyboardMoveSpeed * Time.deltaTime, -MaxLeftRightPaddle, MaxLeftRightPaddle), _currentPos.y, _currentPos.z);
                    return;
                }
            }
            _currentPos = gameCamera.ScreenToWorldPoint(new Vector3(_t0.x, _startPos.y, _startPos.z)) + _t0start;
            // start position if paddle goes off screen
            if ((_currentPos.x < -MaxLeftRightPaddle) || (_currentPos.x > MaxLeftRightPaddle))
            {
                startClick();
            }
            paddle.transform.position = new Vector3(Mathf.Clamp(_currentPos.x, -MaxLeftRightPaddle, MaxLeftRightPaddle), _currentPos.y, _currentPos.z);
        }

    }

}
