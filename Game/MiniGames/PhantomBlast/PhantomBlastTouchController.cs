/*
 * Turns a mouse or touch drag into a virtual joystick axis measured in UI units. GetTouchAxis
 * starts a drag on a press that is not over an NGUI widget, records where it began and shows the
 * touch grid there. While the button is held, it returns the offset from that point. Releasing the
 * button ends the drag. Update hides the grid whenever the game's input manager is set to tilt
 * control.
 */
using UnityEngine;

namespace MiniGames.PhantomBlast
{
    public class PhantomBlastTouchController : MonoBehaviour
    {
        public Camera uiCamera;
        public UIRoot uiRoot;
        public GameObject touchGrid;

        public float touchGridSize = 100f;
        
        private bool touching = false;
        private Vector2 _startTouchPos;

        private void Update()
        {
            if (PhantomBlastGameManager.instance != null && touchGrid != null
                && PhantomBlastGameManager.instance.inputManager.controlType == PhantomBlastInput.ControlType.Tilt)
            {
                touchGrid.SetActive(false);
            }
        }

        public Vector2 GetTouchAxis(bool checkOverUI = true)
        {
            Vector2 axis = Vector2.zero;
            
            // On the frame of the press the axis is still zero; a value is only returned on later
            // calls while the button stays down.
            if (touching)
            {
                if (Input.GetMouseButton(0))
                {
                    Vector2 currentTouchPos = GetTouchPos();
                    axis = currentTouchPos- _startTouchPos;
                    // Each axis is scaled by touchGridSize and clamped to [-1, 1]. For example,
                    // with a size of 100, a 50-unit drag gives 0.5 and a 250-unit drag gives 1.
                    axis.x = Mathf.Clamp((axis.x / touchGridSize), -1f, 1f);
                    axis.y = Mathf.Clamp((axis.y / touchGridSize), -1f, 1f);
                }
                else
                {
                    ForceTouchingOff();
                }
            }
            else
            {
                bool isTouchDown = Input.GetMouseButtonDown(0);
                // NGUI reports the fall-through object when nothing in the UI is under the
                // pointer, so any other hovered object counts as a press on the UI.
                bool hitOverUI = checkOverUI && (UICamera.hoveredObject != UICamera.fallThrough);
                if (isTouchDown && !hitOverUI)
                {
                    touching = true;
                    _startTouchPos = GetTouchPos();
                    if (touchGrid)
                    {
                        touchGrid.SetActive(true);
                        touchGrid.transform.localPosition = _startTouchPos;
                    }
                }
            }
            
            return axis;
        }

        private Vector2 GetTouchPos()
        {
            Vector2 mPos = Input.mousePosition;

            // Converts pixels to UIRoot virtual units, with the origin at the screen centre.
            // Example: manualHeight 720 on a 1440-pixel-high screen gives a ratio of 0.5, so pixel
            // y 1440 maps to 360.
            float ratio = (float) uiRoot.manualHeight / (float) Screen.height;
            float dynamicWidth = uiCamera.aspect * uiRoot.manualHeight;

            mPos.x = mPos.x * ratio - dynamicWidth * 0.5f;
            mPos.y = mPos.y * ratio - uiRoot.manualHeight * 0.5f;
            
            return mPos;
        }

        /// <summary>
        /// Public so that other code can cancel an active drag; the next press then starts a new
        /// one.
        /// </summary>
        public void ForceTouchingOff()
        {
            touching = false;
            if (touchGrid)
            {
                touchGrid.SetActive(false);
            }
        }
    }
}
